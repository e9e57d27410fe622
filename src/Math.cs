namespace MW2 {

    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The game's geometry and economy helpers: ellipse ranges (map y is squeezed by the aspect
    /// ratio, so ranges are ellipses), triangles and polygons of zones, levels from experience and
    /// gem prices.
    /// </summary>
    public static class Math {

        /// <summary>
        /// Gold bought for one gem in the gold exchange.
        /// </summary>
        private const int GOLD_PER_GEM = 10;

        /// <summary>
        /// A segment from a to b.
        /// </summary>
        public struct Line2D {

            public readonly Vector2 a;
            public readonly Vector2 b;

            public Line2D(Vector2 a, Vector2 b) {

                this.a = a;
                this.b = b;

            }

            /// <summary>
            /// 0 gives a, 1 gives b; values outside 0..1 extend the line.
            /// </summary>
            public Vector2 GetPoint(float t) {

                return this.a + (this.b - this.a) * t;

            }

        }

        /// <summary>
        /// An axis-aligned ellipse given by its centre and its radii on x and y.
        /// </summary>
        public struct Ellipse {

            public readonly Vector2 center;
            public readonly Vector2 radius;

            public Ellipse(Vector2 center, Vector2 radius) {

                this.center = center;
                this.radius = radius;

            }

            public bool Contains(Vector2 point) {

                return IsInEllipse(point, this.center, this.radius.x, this.radius.y);

            }

            /// <summary>
            /// True when any part of the segment lies inside or on the ellipse. Scaling by the
            /// radii turns the ellipse into the unit circle, where the nearest point of the
            /// segment to the centre decides.
            /// </summary>
            public bool HasLine2DIntersection(Line2D line) {

                var a = this.ToUnit(line.a);
                var b = this.ToUnit(line.b);
                var ab = b - a;
                var lengthSqr = ab.sqrMagnitude;
                var t = lengthSqr > 0f ? Mathf.Clamp01(-Vector2.Dot(a, ab) / lengthSqr) : 0f;
                var nearest = a + ab * t;
                return nearest.sqrMagnitude <= 1f;

            }

            private Vector2 ToUnit(Vector2 point) {

                return new Vector2((point.x - this.center.x) / this.radius.x, (point.y - this.center.y) / this.radius.y);

            }

        }

        /// <summary>
        /// A closed polygon through the points in order.
        /// </summary>
        public class Polygon {

            private readonly List<Vector2> points;

            public Polygon(List<Vector2> points) {

                this.points = points;

            }

            /// <summary>
            /// The bounding box; false for fewer than three points, which enclose nothing.
            /// </summary>
            public bool GetBound(out Vector2 center, out Vector2 size) {

                center = Vector2.zero;
                size = Vector2.zero;
                if (this.points.Count < 3) return false;

                var min = this.points[0];
                var max = this.points[0];
                for (int i = 1; i < this.points.Count; ++i) {

                    var point = this.points[i];
                    min = new Vector2(Mathf.Min(min.x, point.x), Mathf.Min(min.y, point.y));
                    max = new Vector2(Mathf.Max(max.x, point.x), Mathf.Max(max.y, point.y));

                }

                center = (min + max) / 2f;
                size = max - min;
                return true;

            }

            /// <summary>
            /// Even-odd rule: a ray to the right crosses the border an odd number of times from
            /// inside.
            /// </summary>
            public bool TestPoint(Vector2 point) {

                var inside = false;
                for (int i = 0, j = this.points.Count - 1; i < this.points.Count; j = i++) {

                    var pi = this.points[i];
                    var pj = this.points[j];
                    if ((pi.y > point.y) != (pj.y > point.y) &&
                        point.x < (pj.x - pi.x) * (point.y - pi.y) / (pj.y - pi.y) + pi.x) {

                        inside = !inside;

                    }

                }

                return inside;

            }

        }

        public static bool IsInEllipse(Vector2 point, Vector2 center, float radiusX, float radiusY) {

            var x = (point.x - center.x) / radiusX;
            var y = (point.y - center.y) / radiusY;
            return x * x + y * y <= 1f;

        }

        /// <summary>
        /// Offset form with squared radii: (x, y) is the offset from the centre.
        /// </summary>
        public static bool IsInEllipse(float x, float y, float radiusXSqr, float radiusYSqr) {

            return x * x / radiusXSqr + y * y / radiusYSqr <= 1f;

        }

        /// <summary>
        /// True when p is inside triangle abc or on its border, whatever the winding.
        /// </summary>
        public static bool IsPointInsideTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c) {

            var d1 = Cross(p, a, b);
            var d2 = Cross(p, b, c);
            var d3 = Cross(p, c, a);
            var hasNegative = d1 < 0f || d2 < 0f || d3 < 0f;
            var hasPositive = d1 > 0f || d2 > 0f || d3 > 0f;
            return !(hasNegative && hasPositive);

        }

        private static float Cross(Vector2 p, Vector2 a, Vector2 b) {

            return (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);

        }

        /// <summary>
        /// Slot index of count slots spread over degrees of the ellipse, starting at startAngle
        /// (degrees, counter-clockwise from +x).
        /// </summary>
        public static Vector2 ArrangeByEllipse(Vector2 center, int index, int count, float degrees, float radiusX, float radiusY, float startAngle) {

            var angle = (startAngle + degrees * index / count) * Mathf.Deg2Rad;
            return new Vector2(center.x + Mathf.Cos(angle) * radiusX, center.y + Mathf.Sin(angle) * radiusY);

        }

        public static int GetLevelFromExperience(this int experience) {

            return GetLevelFromExperience(experience, out _, out _);

        }

        /// <summary>
        /// Levels are the award steps: level 1 starts at 0 experience and each award's experience
        /// opens the next level. levelExperience is the experience gained within the level and
        /// levelMaxExperience the span of the level; past the last award the level counts as full.
        /// With awards at 100 and 300, 150 experience is level 2 with 50 of 200.
        /// </summary>
        public static int GetLevelFromExperience(int experience, out int levelExperience, out int levelMaxExperience) {

            var steps = new List<int>();
            foreach (var item in Managers.AwardsManager.GetAllAwardItems()) {

                var step = item.experience.Get();
                if (step > 0 && steps.Contains(step) == false) steps.Add(step);

            }
            steps.Sort();

            var level = 1;
            var from = 0;
            while (level - 1 < steps.Count && steps[level - 1] <= experience) {

                from = steps[level - 1];
                ++level;

            }

            levelExperience = experience - from;
            levelMaxExperience = level - 1 < steps.Count ? steps[level - 1] - from : Mathf.Max(levelExperience, 1);
            return level;

        }

        /// <summary>
        /// Gems to skip the remaining time; the chest settings give the seconds one gem buys,
        /// and any started gem is paid in full.
        /// </summary>
        public static int SecondsToGems(float seconds) {

            return Mathf.CeilToInt(seconds / Managers.CraftManager.GetCovertSecondsToGemsRate());

        }

        public static int GoldToGems(int gold) {

            return Mathf.CeilToInt((float)gold / GOLD_PER_GEM);

        }

    }

}
