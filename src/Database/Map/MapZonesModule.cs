/*
 * Stores map zones as polygons plus precomputed coverage grids, and turns a position into a speed
 * multiplier and a set of zone flags. GetSlowdownCoefficient walks zoneCoverages and resolves each
 * entry's zone through its index into list. It samples that entry's grid at the position and folds
 * each covered zone into the result. Add, Remove and Contains only touch list, so the index values
 * stored in zoneCoverages must be kept in step with it. Removing a zone shifts the position of
 * every later one.
 */
using System;
using System.Collections.Generic;
using MW2.Managers;
using UnityEngine;

namespace MW2.Database.Map {
    public class MapZonesModule : MapModuleBase {
        public List<ZoneInfo> list = new List<ZoneInfo>();

        /// <summary>
        /// Each entry belongs to one zone; a zone with no entry here never affects the result of
        /// GetSlowdownCoefficient.
        /// </summary>
        public List<ZoneCoverageDetails> zoneCoverages = new List<ZoneCoverageDetails>();

        public void Remove(ZoneInfo info) {
            this.list.Remove(info);
        }

        public void Add(ZoneInfo info) {
            this.list.Add(info);
        }

        public bool Contains(ZoneInfo info) {
            return this.list.Contains(info);
        }

        /// <summary>
        /// Starts at 1 and multiplies in one factor for each covered zone that has the Slowdown
        /// flag, blending from 1 toward slowdownValue by coverage. Example: a zone with
        /// slowdownValue 0.5 at coverage 1 gives 0.5. A second zone with 0.5 at coverage 0.5 gives
        /// Lerp(1, 0.5, 0.5) = 0.75, so the result is 0.375. zoneType collects the flags of every
        /// zone with positive coverage, slowdown or not. With no covered zone it stays None and the
        /// result is 1.
        /// </summary>
        public float GetSlowdownCoefficient(Vector2 position, out ZoneType zoneType) {
            int index;
            const float baseValue = 1f;
            var result = baseValue;
            zoneType = ZoneType.None;
            for (index = 0; index < this.zoneCoverages.Count; index++) {
                var coverageDetails = this.zoneCoverages[index];
                // An index outside list throws here.
                var info = this.list[coverageDetails.index];
                var coverage = coverageDetails.GetCoverage(position);
                if (coverage <= 0f)
                    continue;
                // Flags are gathered before the slowdown check, so zones without the Slowdown flag
                // still report their type.
                zoneType = ((zoneType) | (info.zoneType));
                if (((info.zoneType) & (ZoneType.Slowdown)) == 0) continue;
                result *= Mathf.Lerp(baseValue, info.slowdownValue, coverage);
            }
            return result;
        }

        [Serializable]
        public class ZoneInfo {
            /// <summary>
            /// zoneType is combined with | and &amp; in GetSlowdownCoefficient, so it holds several
            /// ZoneType flags at once; a new zone starts as BlindZone only.
            /// </summary>
            [BitMask(typeof(ZoneType))]
            public ZoneType zoneType = ZoneType.BlindZone;
            /// <summary>
            /// Multiplier at full coverage; 1 leaves speed unchanged, and partial coverage
            /// interpolates between 1 and this value.
            /// </summary>
            public float    slowdownValue = 1f;
            public Vector2[]     points;
            
            /// <summary>
            /// Splits the polygon into a fan of triangles that all share points[0] (for points A,
            /// B, C, D: ABC and ACD). Returns true on the first triangle that contains the point.
            /// Fewer than three points is never inside.
            /// </summary>
            public bool IsPointInside(Vector2 point) {
                if (this.points.Length < 3) {
                    return false;
                }
                for (var i = 1; i < this.points.Length - 1; i++) {
                    if (Math.IsPointInsideTriangle(point, this.points[0], this.points[i], this.points[i + 1])) {
                        return true;
                    }
                }
                return false;
            }
            
        }

        [Serializable]
        public class ZoneCoverageDetails {
            /// <summary>
            /// Position in MapZonesModule.list of the zone this grid belongs to.
            /// </summary>
            public int                        index;
            public List<ColumnCoverageDetails> columns = new List<ColumnCoverageDetails>();
            /// <summary>
            /// center and size describe an axis-aligned box; the columns grid spans it, with
            /// columns along x and cells along y.
            /// </summary>
            public Vector2             center;
            public Vector2             size;

            /// <summary>
            /// Inclusive on the edges: a point exactly half the size away from the center counts as
            /// inside.
            /// </summary>
            public bool Contains(Vector2 position) {
                return Mathf.Abs(position.x - this.center.x) <= this.size.x / 2 && Mathf.Abs(position.y - this.center.y) <= this.size.y / 2;
            }

            /// <summary>
            /// Maps the position to a 0..1 fraction across the box, picks a column by x and a cell
            /// by y, and returns that cell's stored value. Example: size (10, 10), center (0, 0)
            /// and position (-2, 3) give fromCorner (3, 8) and fractions (0.3, 0.8). Outside the
            /// box, or with no columns or cells, the coverage is 0.
            /// </summary>
            public float GetCoverage(Vector2 position) {
                var halfSize = this.size / 2f;
                var offset = position - this.center;
                if (Mathf.Abs(offset.x) > halfSize.x || Mathf.Abs(offset.y) > halfSize.y) {
                    return 0f;
                }
                var fromCorner = offset + halfSize;
                var normalized = new Vector2(fromCorner.x / this.size.x, fromCorner.y / this.size.y);
                // Rounds up, so with 5 columns a fraction of 0.3 selects column ceil(4 * 0.3) = 2.
                // An empty column list returns 0.
                var columnIndex = Mathf.CeilToInt((this.columns.Count-1) * normalized.x);
                if (this.columns.Count == 0 || columnIndex < 0) {
                    return 0f;
                }
                var column = this.columns[columnIndex];
                // Cells are picked by y with the same round-up rule as columns, so with 3 cells a
                // fraction of 0.8 gives ceil(2 * 0.8) = 2.
                var cellIndex = Mathf.CeilToInt((column.coverage.Count-1) * normalized.y);
                if (column.coverage.Count == 0 || cellIndex < 0) {
                    return 0f;
                }
                return column.coverage[cellIndex];
            }

            [Serializable]
            public class ColumnCoverageDetails {
                public List<float> coverage = new List<float>();
            }
        }
    }
}
