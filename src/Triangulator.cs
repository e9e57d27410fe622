using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple polygon (its outline in order, either winding) into triangles by cutting off
/// ears; the result holds three outline indices per triangle.
/// </summary>
public class Triangulator
{
	private readonly Vector2[] points;

	public Triangulator(Vector2[] points)
	{
		this.points = points;
	}

	public int[] Triangulate()
	{
		var indices = new List<int>();
		int n = this.points.Length;
		if (n < 3) return indices.ToArray();

		// Work on a counter-clockwise list of the outline's indices.
		var v = new List<int>(n);
		if (this.Area() > 0f)
		{
			for (int i = 0; i < n; ++i) v.Add(i);
		}
		else
		{
			for (int i = n - 1; i >= 0; --i) v.Add(i);
		}

		// A pass over every vertex that finds no ear means the outline is not simple: stop there.
		int guard = 2 * v.Count;
		for (int i = v.Count - 1; v.Count > 2;)
		{
			if (guard-- <= 0) break;

			int u = i % v.Count;
			int w = (u + 1) % v.Count;
			int next = (w + 1) % v.Count;
			i = w;

			if (this.IsEar(u, w, next, v) == false) continue;

			indices.Add(v[u]);
			indices.Add(v[w]);
			indices.Add(v[next]);
			v.RemoveAt(w);
			guard = 2 * v.Count;
		}

		return indices.ToArray();
	}

	private float Area()
	{
		float area = 0f;
		for (int p = this.points.Length - 1, q = 0; q < this.points.Length; p = q++)
		{
			area += this.points[p].x * this.points[q].y - this.points[q].x * this.points[p].y;
		}
		return area * 0.5f;
	}

	private bool IsEar(int u, int w, int next, List<int> v)
	{
		Vector2 a = this.points[v[u]];
		Vector2 b = this.points[v[w]];
		Vector2 c = this.points[v[next]];
		// The corner must turn left (convex in a counter-clockwise outline).
		if ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) <= Mathf.Epsilon) return false;

		for (int p = 0; p < v.Count; ++p)
		{
			if (p == u || p == w || p == next) continue;
			if (IsInside(a, b, c, this.points[v[p]]) == true) return false;
		}
		return true;
	}

	private static bool IsInside(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
	{
		float ab = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
		float bc = (c.x - b.x) * (p.y - b.y) - (c.y - b.y) * (p.x - b.x);
		float ca = (a.x - c.x) * (p.y - c.y) - (a.y - c.y) * (p.x - c.x);
		return ab >= 0f && bc >= 0f && ca >= 0f;
	}
}
