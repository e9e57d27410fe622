namespace MW2.Gameplay.Modules.Routes {

    using System;
    using System.Collections.Generic;
    using MW2.Database.Map;
    using UnityEngine;

    /// <summary>
    /// The path of a route: a smooth curve through the map's control points, laid out as parallel
    /// lanes (sub-splines) that units of one row walk side by side. Lane 0 is the centre line and
    /// gives the route's length; the others alternate right and left of it, spaced by the units'
    /// column padding and by each control point's width. Each control point also carries zone flags
    /// and a slowdown coefficient, which hold along the curve up to halfway to the next point.
    /// </summary>
    public class Spline {

        /// <summary>
        /// Tower coverage of a route is stored per tower for ranges of 0, step, 2 step ... count
        /// step, sampled about every sample length along the route.
        /// </summary>
        public const int towerCoverageRangesCount = 20;
        public const float towerCoverageRangeStep = 50f;
        public const float towerCoverageSplineSampleApproximateLength = 10f;

        /// <summary>
        /// Lanes of a route, and curve nodes sampled between two control points.
        /// </summary>
        private const int ROUTE_SUB_SPLINES_COUNT = 8;
        private const int BETWEEN_NODE_COUNT = 10;
        /// <summary>
        /// Lane spacing without a battle (map tools), the default ground column padding.
        /// </summary>
        private const float DEFAULT_COLUMNS_PADDING = 30f;
        private const int ORIENTATIONS_COUNT = 8;

        /// <summary>
        /// Lane spread at a control point: 1 keeps the column padding, 0.5 halves it.
        /// </summary>
        [Serializable]
        public class Offset {

            public float width = 1f;

        }

        /// <summary>
        /// One lane: its sampled points and length.
        /// </summary>
        public class SubSpline {

            public Vector2[] points;
            public float length;

            /// <summary>
            /// Distance along the lane at each point, and where each point lies between the
            /// control points.
            /// </summary>
            internal float[] distances;
            internal float[] controlPositions;
            internal int cachedIndex;

        }

        public SubSpline[] subSplines = new SubSpline[0];
        public float length;
        /// <summary>
        /// Length weighted by the zones' slowdown, so slow stretches count longer.
        /// </summary>
        public float aiLength;
        /// <summary>
        /// By tower point index: the route length covered by the tower for each range step.
        /// </summary>
        public Dictionary<int, float[]> towerCoverages;

        private readonly int subSplinesCount;
        private readonly Module.Route route;
        private Vector2[] points = new Vector2[0];
        private Offset[] offsets;
        private ZoneType[] zoneFlags;
        private float[] slowdownCoefficients;

        public Spline(int subSplinesCount) {

            this.subSplinesCount = Mathf.Max(1, subSplinesCount);

        }

        /// <summary>
        /// index is the route's own; the spline does not need it.
        /// </summary>
        public Spline(Module.Route route, int index, Vector2[] points, Offset[] offsets, ZoneType[] zoneFlags, float[] slowdownCoefficients) : this(ROUTE_SUB_SPLINES_COUNT) {

            this.route = route;
            this.SetPoints(points, offsets, zoneFlags, slowdownCoefficients);
            this.Recalculate();

        }

        public void SetPoints(Vector2[] points) {

            this.SetPoints(points, null, null, null);

        }

        /// <summary>
        /// Missing per-point data means width 1, no zone and no slowdown. Recalculate applies it.
        /// </summary>
        public void SetPoints(Vector2[] points, Offset[] offsets, ZoneType[] zoneFlags, float[] slowdownCoefficients) {

            this.points = points ?? new Vector2[0];
            this.offsets = offsets;
            this.zoneFlags = zoneFlags;
            this.slowdownCoefficients = slowdownCoefficients;

        }

        public void Recalculate() {

            var center = Interpolate.NewCatmullRom(this.points, out _, BETWEEN_NODE_COUNT, false, out var segmentEnds);
            var count = center.Count;

            // Where every node lies between the control points: 2.5 is halfway from point 2 to 3.
            var controlPositions = new float[count];
            for (int i = 0, s = 0; i < count; ++i) {

                while (s < segmentEnds.Length - 1 && i >= segmentEnds[s]) ++s;
                var start = s == 0 ? 0 : segmentEnds[s - 1];
                var end = segmentEnds.Length > 0 ? segmentEnds[s] : 0;
                controlPositions[i] = s + (end > start ? (float)(i - start) / (end - start) : 0f);

            }

            var padding = this.GetColumnsPadding();
            this.subSplines = new SubSpline[this.subSplinesCount];
            for (int lane = 0; lane < this.subSplinesCount; ++lane) {

                // 0 is the centre, then 1 right, 2 left, 3 right, ...
                var side = lane == 0 ? 0 : ((lane & 1) == 1 ? (lane + 1) / 2 : -(lane / 2));
                var lanePoints = new Vector2[count];
                for (int i = 0; i < count; ++i) {

                    var point = Mathf.FloorToInt(controlPositions[i]);
                    var width = Mathf.Lerp(this.GetWidth(point), this.GetWidth(point + 1), controlPositions[i] - point);
                    lanePoints[i] = center[i] + GetNormal(center, i) * (side * padding * width);

                }

                this.subSplines[lane] = CreateSubSpline(lanePoints, controlPositions);

            }

            this.length = this.subSplines[0].length;

            var centerLane = this.subSplines[0];
            this.aiLength = 0f;
            for (int i = 0; i < count - 1; ++i) {

                // As the tower coverage scan does: only points flagged as slowdown zones weigh.
                var point = this.GetNearestPoint(centerLane, i, 0.5f);
                var slowdown = (this.GetZone(point) & ZoneType.Slowdown) == ZoneType.Slowdown ? this.GetSlowdown(point) : 0f;
                this.aiLength += (centerLane.distances[i + 1] - centerLane.distances[i]) * (slowdown > 0f ? slowdown : 1f);

            }

        }

        /// <summary>
        /// Share of the lane walked at the distance; the direction does not change it.
        /// </summary>
        public float GetProgress(int subSplineIndex, float distance, bool direction) {

            var lane = this.subSplines[subSplineIndex];
            return lane.length > 0f ? distance / lane.length : 0f;

        }

        public Vector2 InterpolateByDistance(float distance, float progress, int subSplineIndex, bool direction, bool useCache = false) {

            return this.Evaluate(distance, progress, subSplineIndex, direction, useCache, out _, out _, out _);

        }

        public Vector2 InterpolateByDistance(float distance, float progress, int subSplineIndex, bool direction, out ZoneType zone, out float slowdownCoefficient, bool useCache = false) {

            var position = this.Evaluate(distance, progress, subSplineIndex, direction, useCache, out _, out _, out var nearestPoint);
            zone = this.GetZone(nearestPoint);
            slowdownCoefficient = this.GetSlowdown(nearestPoint);
            return position;

        }

        /// <summary>
        /// The point on the lane at the distance from the start of the walk (the far end when
        /// direction is false); lanes other than the centre one are placed by progress, the share
        /// of the walk done (GetProgress). alpha fades the walker in and out near both
        /// ends, orientation is one of eight headings (0 right, counted anticlockwise) and
        /// shiftAngle the heading in degrees. useCache lets a walker moving on step by step start
        /// the search where the last one ended.
        /// </summary>
        public Vector2 InterpolateByDistance(float distance, float progress, int subSplineIndex, bool direction, out float alpha, out int orientation, out ZoneType zone, out float shiftAngle, bool useCache = false) {

            var position = this.Evaluate(distance, progress, subSplineIndex, direction, useCache, out var heading, out var laneDistance, out var nearestPoint);
            var lane = this.subSplines[subSplineIndex];

            var fade = this.GetAlphaFadeThreshold();
            alpha = fade > 0f ? Mathf.Clamp01(Mathf.Min(laneDistance, lane.length - laneDistance) / fade) : 1f;

            shiftAngle = (float)global::System.Math.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;
            orientation = Mathf.RoundToInt(Mathf.Repeat(shiftAngle, 360f) / (360f / ORIENTATIONS_COUNT)) % ORIENTATIONS_COUNT;
            zone = this.GetZone(nearestPoint);
            return position;

        }

        /// <summary>
        /// Route length inside the tower's reach for the range, between the stored range steps.
        /// 0 when the route passes no closer than the first step or has no coverage for the tower.
        /// </summary>
        public float GetTowerCoverageDistance(int pointIndex, float range) {

            if (this.towerCoverages == null || this.towerCoverages.TryGetValue(pointIndex, out var ranges) == false || ranges == null || ranges.Length == 0) return 0f;

            var position = Mathf.Clamp(range / towerCoverageRangeStep, 0f, ranges.Length - 1);
            var from = Mathf.FloorToInt(position);
            var to = Mathf.Min(from + 1, ranges.Length - 1);
            return Mathf.Lerp(ranges[from], ranges[to], position - from);

        }

        private Vector2 Evaluate(float distance, float progress, int subSplineIndex, bool direction, bool useCache, out Vector2 heading, out float laneDistance, out int nearestPoint) {

            var lane = this.subSplines[subSplineIndex];
            var points = lane.points;
            heading = Vector2.right;
            laneDistance = 0f;
            nearestPoint = 0;
            if (points.Length == 0) return Vector2.zero;
            if (points.Length == 1) return points[0];

            // The centre lane is walked by distance; the others by the same share of their own
            // length, so a row stays abreast on curves.
            laneDistance = Mathf.Clamp(subSplineIndex == 0 ? distance : progress * lane.length, 0f, lane.length);
            var d = direction == true ? laneDistance : lane.length - laneDistance;

            var i = this.FindInterval(lane, d, useCache);
            var span = lane.distances[i + 1] - lane.distances[i];
            var t = span > 0f ? (d - lane.distances[i]) / span : 0f;

            heading = points[i + 1] - points[i];
            if (direction == false) heading = -heading;
            nearestPoint = this.GetNearestPoint(lane, i, t);
            return Vector2.Lerp(points[i], points[i + 1], t);

        }

        /// <summary>
        /// Index of the lane segment that holds the distance.
        /// </summary>
        private int FindInterval(SubSpline lane, float d, bool useCache) {

            var distances = lane.distances;
            var last = distances.Length - 2;
            int i;
            if (useCache == true) {

                i = Mathf.Clamp(lane.cachedIndex, 0, last);
                while (i < last && distances[i + 1] < d) ++i;
                while (i > 0 && distances[i] > d) --i;
                lane.cachedIndex = i;

            } else {

                var low = 0;
                var high = last;
                while (low < high) {

                    var middle = (low + high + 1) / 2;
                    if (distances[middle] <= d) low = middle; else high = middle - 1;

                }
                i = low;

            }

            return i;

        }

        /// <summary>
        /// The control point closer to the place t along the lane segment i.
        /// </summary>
        private int GetNearestPoint(SubSpline lane, int i, float t) {

            var positions = lane.controlPositions;
            return Mathf.RoundToInt(Mathf.Lerp(positions[i], positions[Mathf.Min(i + 1, positions.Length - 1)], t));

        }

        private static SubSpline CreateSubSpline(Vector2[] points, float[] controlPositions) {

            var distances = new float[points.Length];
            for (int i = 1; i < points.Length; ++i) {

                distances[i] = distances[i - 1] + Vector2.Distance(points[i - 1], points[i]);

            }

            return new SubSpline {
                points = points,
                distances = distances,
                controlPositions = controlPositions,
                length = points.Length > 0 ? distances[points.Length - 1] : 0f
            };

        }

        /// <summary>
        /// Unit normal at node i, from the neighbouring nodes; zero for a single node.
        /// </summary>
        private static Vector2 GetNormal(List<Vector2> nodes, int i) {

            var prev = nodes[Mathf.Max(i - 1, 0)];
            var next = nodes[Mathf.Min(i + 1, nodes.Count - 1)];
            var tangent = (next - prev).normalized;
            return new Vector2(tangent.y, -tangent.x);

        }

        private float GetWidth(int point) {

            if (this.offsets == null || point >= this.offsets.Length || this.offsets[point] == null) return 1f;
            return this.offsets[point].width;

        }

        private ZoneType GetZone(int point) {

            if (this.zoneFlags == null || point >= this.zoneFlags.Length) return ZoneType.None;
            return this.zoneFlags[point];

        }

        private float GetSlowdown(int point) {

            if (this.slowdownCoefficients == null || point >= this.slowdownCoefficients.Length) return 1f;
            return this.slowdownCoefficients[point];

        }

        private float GetColumnsPadding() {

            var battle = Battle.current;
            if (battle == null || battle.parameters == null) return DEFAULT_COLUMNS_PADDING;

            var units = battle.parameters.units;
            return this.route != null && this.route.isFlying == true ? units.flyColumnsPadding : units.columnsPadding;

        }

        private float GetAlphaFadeThreshold() {

            var battle = Battle.current;
            return battle == null || battle.parameters == null ? 0f : battle.parameters.units.alphaFadeThreshold;

        }

    }

}
