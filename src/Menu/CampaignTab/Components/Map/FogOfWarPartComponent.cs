/*
 * Builds a flat mesh from an outline. The 2D points are triangulated, and the 3D points become the
 * vertices. The object is moved to the bounds centre and the vertices are re-expressed relative to
 * that centre, so the shape stays where it was. UVs are stretched over the bounds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class FogOfWarPartComponent : UIMeshRenderer
	{
		public void SetPoints(List<Vector2> points2d, List<Vector3> points3d)
		{
			// The triangle indices refer to points2d, yet they are applied to the points3d
			// vertices. Both lists must hold the same corners in the same order.
			var triangulator = new Triangulator(points2d.ToArray());

			var indices = triangulator.Triangulate();

			var mesh = new Mesh();

			var verticles = points3d.ToArray();

			mesh.vertices = verticles;
			mesh.SetIndices(indices, MeshTopology.Triangles, 0);

			mesh.RecalculateBounds();

			var width = mesh.bounds.size.x;
			var height = mesh.bounds.size.y;

			var position = mesh.bounds.center;
			this.transform.localPosition = position;

			var uvs = new Vector2[mesh.vertices.Length];
			var normals = new Vector3[mesh.vertices.Length];

			for (int i = 0; i < points3d.Count; i++) {

				var point = points3d[i];

				point = new Vector3(point.x - position.x, point.y - position.y, 0f);

				verticles[i] = point;

				// U and V come from the original coordinates, not the recentred ones. With bounds
				// min x 10 and width 20, a point at x 20 gets u = 0.5.
				var uv = new Vector2((points3d[i].x - mesh.bounds.min.x) / width, (points3d[i].y - mesh.bounds.min.y) / height);

				uvs[i] = uv;

				normals[i] = Vector3.back;

			}

			mesh.uv = uvs;
			mesh.normals = normals;

			mesh.vertices = verticles;

			// The previous mesh is cleared before it is replaced by the new one.
			this.mesh.Clear(false);

			this.mesh = mesh;
		}
	}
}
