namespace MW2 {

    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Curve sampling for paths through control points.
    /// </summary>
    public static class Interpolate {

        /// <summary>
        /// Samples a Catmull-Rom curve through every control point with slices nodes per segment.
        /// segmentsLength gets the sampled length of each segment and segmentIndices the node
        /// index where each segment ends, which is where the next one begins (the first begins at
        /// node 0). A loop adds the closing segment from the last point back to the first. Fewer
        /// than two points give the points themselves.
        /// </summary>
        public static List<Vector2> NewCatmullRom(Vector2[] points, out float[] segmentsLength, int slices, bool loop, out int[] segmentIndices) {

            var nodes = new List<Vector2>();
            var count = points.Length;
            var segments = count < 2 ? 0 : (loop ? count : count - 1);
            segmentsLength = new float[segments];
            segmentIndices = new int[segments];
            if (segments == 0) {

                nodes.AddRange(points);
                return nodes;

            }

            if (slices < 1) slices = 1;
            nodes.Add(points[0]);
            for (int s = 0; s < segments; ++s) {

                var p0 = GetPoint(points, s - 1, loop);
                var p1 = points[s];
                var p2 = GetPoint(points, s + 1, loop);
                var p3 = GetPoint(points, s + 2, loop);
                var length = 0f;
                for (int i = 1; i <= slices; ++i) {

                    var node = CatmullRom(p0, p1, p2, p3, (float)i / slices);
                    length += Vector2.Distance(nodes[nodes.Count - 1], node);
                    nodes.Add(node);

                }

                segmentsLength[s] = length;
                segmentIndices[s] = nodes.Count - 1;

            }

            return nodes;

        }

        /// <summary>
        /// Open curves repeat their end points, so the curve starts and ends exactly on them.
        /// </summary>
        private static Vector2 GetPoint(Vector2[] points, int index, bool loop) {

            var count = points.Length;
            if (loop == true) return points[((index % count) + count) % count];
            return points[Mathf.Clamp(index, 0, count - 1)];

        }

        private static Vector2 CatmullRom(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t) {

            var t2 = t * t;
            var t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);

        }

    }

}
