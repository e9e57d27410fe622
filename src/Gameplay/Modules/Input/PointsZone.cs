namespace MW2.Gameplay.Modules.Input
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The area a gamepad cursor may move in: the convex hull of the given building positions,
    /// widened by radius on every side.
    /// </summary>
    public class PointsZone
    {
        private readonly List<Vector2> hull;
        private readonly float radius;

        public PointsZone(List<Vector2> points, float radius)
        {
            this.radius = radius;
            this.hull = BuildHull(points);
        }

        /// <summary>
        /// Returns the point itself when it lies in the zone, otherwise the nearest point of the
        /// zone. The part of a move along the edge is kept that way, so the direction of the move
        /// needs no handling of its own. An empty zone lets every point through.
        /// </summary>
        public Vector2 FilterPoint(Vector2 point, Vector2 direction)
        {
            var count = this.hull.Count;
            if (count == 0) return point;
            if (count >= 3 && this.IsInsideHull(point)) return point;

            var nearest = this.hull[0];
            var bestSqr = float.PositiveInfinity;
            for (var i = 0; i < count; i++)
            {
                var candidate = ClosestOnSegment(this.hull[i], this.hull[(i + 1) % count], point);
                var sqr = (point - candidate).sqrMagnitude;
                if (sqr >= bestSqr) continue;
                bestSqr = sqr;
                nearest = candidate;
            }

            var distance = Mathf.Sqrt(bestSqr);
            if (distance <= this.radius) return point;
            return nearest + (point - nearest) * (this.radius / distance);
        }

        private bool IsInsideHull(Vector2 point)
        {
            // The hull is counter-clockwise, so an inner point is never right of an edge.
            for (var i = 0; i < this.hull.Count; i++)
            {
                if (Cross(this.hull[i], this.hull[(i + 1) % this.hull.Count], point) < 0f) return false;
            }
            return true;
        }

        private static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 point)
        {
            var ab = b - a;
            var lengthSqr = ab.sqrMagnitude;
            if (lengthSqr <= 0f) return a;
            var t = Mathf.Clamp01(((point.x - a.x) * ab.x + (point.y - a.y) * ab.y) / lengthSqr);
            return a + ab * t;
        }

        private static float Cross(Vector2 o, Vector2 a, Vector2 b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }

        /// <summary>
        /// Monotone chain: lower hull left to right, then upper hull right to left, which gives a
        /// counter-clockwise hull. Collinear positions give their two ends, coinciding ones a single point.
        /// </summary>
        private static List<Vector2> BuildHull(List<Vector2> points)
        {
            var sorted = new List<Vector2>(points);
            sorted.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
            var hull = new List<Vector2>();
            if (sorted.Count < 3)
            {
                hull.AddRange(sorted);
                return hull;
            }

            for (var pass = 0; pass < 2; pass++)
            {
                var start = hull.Count;
                for (var k = 0; k < sorted.Count; k++)
                {
                    var p = sorted[pass == 0 ? k : sorted.Count - 1 - k];
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0f)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                // The last point of each chain starts the other one.
                hull.RemoveAt(hull.Count - 1);
            }
            // Positions that all coincide leave no chain at all.
            if (hull.Count == 0) hull.Add(sorted[0]);
            return hull;
        }
    }
}
