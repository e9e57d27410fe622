/*
 * Approximates a Catmull-Rom curve through control points with a chain of straight node-to-node
 * pieces, and samples positions along it by distance. SetPoints copies the points and, when there
 * are at least two, calls Recalculate. Recalculate gets the nodes, per-segment lengths and segment
 * indices from Interpolate.NewCatmullRom, then RecalculateLength caches each piece's length and
 * the total. The two cut methods drop one end control point by trimming those arrays in place
 * instead of rebuilding the curve. Interpolate and InterpolateByDistance walk the cached nodes,
 * and Invalidate maps them to editor screen coordinates.
 */
using ME;
using MW2;
using MW2.UI.EditorTools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Gameplay.Modules.Environment
{
  public class SkillsSpline
  {
    private const int BETWEEN_NODE_COUNT = 10;
    public float length;
    public Vector2[] points;
    public float[] segmentsLength;
    /// <summary>
    /// The cut methods treat entry i as the index in nodes of the node that closes segment i.
    /// </summary>
    private int[] segmentIndices;
    private List<Vector2> nodes;
    /// <summary>
    /// Entry i holds the distance from node i to node i + 1, so the last entry stays 0.
    /// </summary>
    private float[] nodesLength;
    private readonly List<Vector2> screenPoints = new List<Vector2>();
    private List<Vector2>.Enumerator enumerator;
    private bool loop;

    public void SetPoints(Vector2[] points, bool loop)
    {
      // The array is copied, so later changes to the caller's array do not reach the spline. With
      // one point or none, nothing is computed and nodes keep whatever value they had.
      this.points = points.ToArray<Vector2>();
      this.loop = loop;
      if (this.points.Length <= 1)
        return;
      this.Recalculate();
    }

    public void CutOneHeadPoint()
    {
      // The spline is never cut below two control points here.
      if (this.points.Length <= 2)
        return;
      int segmentsIdx = this.segmentIndices[0];
      List<Vector2> pointList = ((IEnumerable<Vector2>) this.points).ToList<Vector2>();
      pointList.RemoveAt(0);
      this.points = pointList.ToArray();
      List<float> lengthList = ((IEnumerable<float>) this.segmentsLength).ToList<float>();
      lengthList.RemoveAt(0);
      this.segmentsLength = lengthList.ToArray();
      // With segmentIndices [10, 20, 30], nodes 11 onward are kept. The inserted point then takes
      // index 0, where node 10 was, and the loop below shifts the remaining indices to [10, 20].
      this.nodes = this.nodes.GetRange(segmentsIdx + 1, this.nodes.Count - segmentsIdx - 1);
      // The kept range starts just after the new first control point's node, which is inserted so
      // the path begins exactly on it.
      this.nodes.Insert(0, pointList[0]);
      List<int> indexList = ((IEnumerable<int>) this.segmentIndices).ToList<int>();
      indexList.RemoveAt(0);
      this.segmentIndices = indexList.ToArray();
      this.RecalculateLength();
      int firstIndex = segmentsIdx;
      for (int index = 0; index < this.segmentIndices.Length; ++index)
        this.segmentIndices[index] -= firstIndex;
    }

    public void CutOneTailPoint()
    {
      if (this.points.Length <= 2)
        return;
      // This is the node closing the second-to-last segment, which sits on the new last control
      // point. With [10, 20, 30], nodes 0 to 19 are kept and the exact point is appended at index
      // 20, which matches the remaining indices [10, 20] without any shift.
      int tailIndex = this.segmentIndices[this.segmentIndices.Length - 2];
      List<Vector2> pointList = ((IEnumerable<Vector2>) this.points).ToList<Vector2>();
      pointList.RemoveAt(pointList.Count - 1);
      this.points = pointList.ToArray();
      List<float> lengthList = ((IEnumerable<float>) this.segmentsLength).ToList<float>();
      lengthList.RemoveAt(lengthList.Count - 1);
      this.segmentsLength = lengthList.ToArray();
      this.nodes = this.nodes.GetRange(0, tailIndex);
      this.nodes.Add(this.points[this.points.Length - 1]);
      List<int> indexList = ((IEnumerable<int>) this.segmentIndices).ToList<int>();
      indexList.RemoveAt(indexList.Count - 1);
      this.segmentIndices = indexList.ToArray();
      this.RecalculateLength();
    }

    private void RecalculateLength()
    {
      this.length = 0.0f;
      this.nodesLength = new float[this.nodes.Count];
      for (int index = 1; index < this.nodes.Count; ++index)
        this.length += this.nodesLength[index - 1] = Vector3.Distance(this.nodes[index], this.nodes[index - 1]);
    }

    public void Recalculate()
    {
      this.nodes = MW2.Interpolate.NewCatmullRom(this.points, out this.segmentsLength, BETWEEN_NODE_COUNT, this.loop, out this.segmentIndices);
      this.RecalculateLength();
    }

    public List<Vector2> GetNodes() => this.nodes;

    /// <summary>
    /// Turns a distance into a fraction of the total length, the reverse of Interpolate.
    /// </summary>
    public float GetProgress(float currentDistance) => currentDistance / this.length;

    public Vector2 Interpolate(float progress)
    {
      // Builds the nodes lazily on first use, which needs points to have been set.
      if (this.nodes == null)
        this.Recalculate();
      return this.InterpolateByDistance(progress * this.length);
    }

    public Vector2 InterpolateByDistance(float currentDistance)
    {
      if (this.nodes == null)
        this.Recalculate();
      // Walks the nodes, summing piece lengths until the running total reaches the requested
      // distance, then lerps within that piece. With piece lengths 2 and 3 and a distance of 4,
      // the second piece is chosen and t = (4 - 2) / 3 ≈ 0.67.
      this.enumerator = this.nodes.GetEnumerator();
      this.enumerator.MoveNext();
      Vector2 from = this.enumerator.Current;
      float distance = 0.0f;
      float previousDistance = 0.0f;
      int index = 0;
      Vector2 result = Vector2.zero;
      while (this.enumerator.MoveNext())
      {
        Vector2 to = this.enumerator.Current;
        distance += this.nodesLength[index];
        // A distance at or below zero stops on the first piece with t at or below zero, which Lerp
        // clamps to the first node. A distance beyond the total length never matches and leaves
        // the result at Vector2.zero.
        if (distance >= currentDistance)
        {
          float segmentLength = distance - previousDistance;
          float offset = currentDistance - previousDistance;
          float t = offset / segmentLength;
          result = Vector2.Lerp(from, to, t);
          break;
        }
        previousDistance = distance;
        from = to;
        ++index;
      }
      return result;
    }

    public void Draw()
    {
    }

    public void Invalidate(MW2.UI.EditorTools.EditorHUD.EditorHUDScreen editorScreen)
    {
      if (this.nodes == null)
        return;
      int count = this.nodes.Count;
      // screenPoints is resized only when the node count changes, so repeated calls reuse the list
      // and just overwrite the positions.
      if (this.screenPoints.Count != count)
      {
        this.screenPoints.Clear();
        if (count > 0)
          this.screenPoints.AddRange(Enumerable.Repeat(Vector2.zero, count));
      }
      for (int index = 0; index < count; ++index)
        this.screenPoints[index] = WindowSystem.ConvertPointWindowToGLScreen(this.nodes[index], editorScreen).XY();
    }
  }
}
