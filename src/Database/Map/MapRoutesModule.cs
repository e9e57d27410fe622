/*
 * Stores routes between map points as lists of spline control points and fills in data derived
 * from them. Setup adds a straight default route for every pair of points that has none. ScanZones
 * stamps zone flags and slowdown factors onto the control points and rebuilds the zone module's
 * coverage grids. ScanTowerCoverages turns each route into a Spline and measures, for every point
 * and every range step, how much route length lies inside an elliptical range around that point.
 * SetTowersCoverage stores those results. Routes refer to points by their index in the points
 * list, so the two lists must be kept in step.
 */
using MW2.Database.Managers;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Routes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;


namespace MW2.Database.Map
{
	public class MapRoutesModule : MapModuleBase
	{
		/// <summary>
		/// The distance from each end at which CreateRouteInfo places the inner control points.
		/// </summary>
		public static readonly float defaultInOutLength = 100f;

		public static int scanTowerCoveragesMapIndex = 0;
		public static int scanTowerCoveragesMapCount = 1;

		public ResourceAuto pointsModuleResource;

		public List<SplineRouteInfo> list = new List<SplineRouteInfo>();

		[Header("Editor-only offset")]
		public Vector2 offset;

		public MapRoutesModule() : base()
		{
		}

		/// <summary>
		/// Drops every route that starts or ends at pointIndex. Indices in the remaining routes are
		/// not renumbered, so routes to points after the removed one still use the old numbering.
		/// </summary>
		public void Remove(int pointIndex)
		{
			list.RemoveAll(route => route.pointToId == pointIndex || route.pointFromId == pointIndex);
		}

		/// <summary>
		/// Walks every ordered pair of distinct points and skips a pair when a route already joins
		/// them in either direction. The first visit of a pair, with the lower index first,
		/// therefore adds the route, and the reverse visit finds it. For example, three points and
		/// an empty list give routes 0→1, 0→2 and 1→2. With forced set, routes with no control
		/// points do not count as existing, so a new route is added beside each of them and the
		/// empty one is kept.
		/// </summary>
		public void Setup(List<MapPointsModule.PointInfo> points, bool forced)
		{
			List<SplineRouteInfo> routes = this.list;
			List<SplineRouteInfo.SplinePointInfo> splines = new List<SplineRouteInfo.SplinePointInfo>();

			for (int index1 = 0; index1 < points.Count; index1++)
			{
				MapPointsModule.PointInfo info1 = points[index1];

				for (int index2 = 0; index2 < points.Count; index2++)
				{
					MapPointsModule.PointInfo info2 = points[index2];

					// A reference comparison: the same object listed twice is skipped, but two
					// objects at the same position are not.
					if (info1 == info2)
					{
						continue;
					}

					// IndexOf returns the first occurrence, which equals the loop index unless the
					// same object appears more than once.
					int fromId = points.IndexOf(info1);
					int toId = points.IndexOf(info2);

					if (routes.Any((SplineRouteInfo item) => {
							return (item.pointFromId == toId && item.pointToId == fromId || item.pointFromId == fromId && item.pointToId == toId) && (!forced || item.points.Count > 0);
						}))
					{
						continue;
					}

					splines.Clear();

					SplineRouteInfo routeInfo = CreateRouteInfo(info1.position, info2.position);
					routeInfo.pointFromId = fromId;
					routeInfo.pointToId = toId;
					routes.Add(routeInfo);
				}
			}

			this.list = routes;
		}

		/// <summary>
		/// Builds a route of four control points, or five with makePointsBetween: the start, a
		/// point defaultInOutLength along the line, an optional midpoint, a point
		/// defaultInOutLength short of the end, and the end. For example, (0,0) to (500,0) gives
		/// (0,0), (100,0), optionally (250,0), (400,0), (500,0). If the ends are closer than 200,
		/// the inner points cross: at distance 150, lineStart lies at 100 and lineEnd at 50.
		/// </summary>
		public static SplineRouteInfo CreateRouteInfo(Vector2 from, Vector2 to, bool makePointsBetween = false, bool isFlying = false)
		{
			SplineRouteInfo.SplinePointInfo start = new SplineRouteInfo.SplinePointInfo();
			start.position = from;
			start.offset = new Spline.Offset();

			SplineRouteInfo.SplinePointInfo end = new SplineRouteInfo.SplinePointInfo();
			end.position = to;
			end.offset = new Spline.Offset();

			// The Vector2 positions widen to Vector3 with z = 0, so the ray stays in the map
			// plane. Equal start and end positions give a zero direction and place every point at
			// the start.
			Ray ray = new Ray(start.position, (end.position - start.position).normalized);

			SplineRouteInfo.SplinePointInfo lineStart = new SplineRouteInfo.SplinePointInfo();
			lineStart.position = ray.GetPoint(defaultInOutLength);
			lineStart.offset = new Spline.Offset();

			SplineRouteInfo.SplinePointInfo lineEnd = new SplineRouteInfo.SplinePointInfo();
			lineEnd.position = ray.GetPoint(Vector3.Distance(end.position, start.position) - defaultInOutLength);
			lineEnd.offset = new Spline.Offset();

			List<SplineRouteInfo.SplinePointInfo> splines = new List<SplineRouteInfo.SplinePointInfo>();
			splines.Add(start);
			splines.Add(lineStart);
			
			SplineRouteInfo.SplinePointInfo arcInfo;

			if (makePointsBetween)
			{
				arcInfo = new SplineRouteInfo.SplinePointInfo();
				arcInfo.position = (lineStart.position + lineEnd.position) / 2;
				arcInfo.offset = new Spline.Offset();
				
				splines.Add(arcInfo);
			}
			
			splines.Add(lineEnd);
			splines.Add(end);

			SplineRouteInfo routeInfo = new SplineRouteInfo();
			routeInfo.points = splines;

			return routeInfo;
		}

		public MapPointsModule pointsModule
		{
			get
			{
				return this.pointsModuleResource.GetDirectRef<MapPointsModule>();
			}

			set
			{
				this.pointsModuleResource.resourceObject = value;
			}
		}

		[Serializable]
		public class SplineRouteInfo
		{
			public bool isDone;
			public int pointFromId;
			public int pointToId;

			public List<SplinePointInfo> points = new List<SplinePointInfo>();
			public List<CoverageByTower> towersCoverage = new List<CoverageByTower>();

			public SplineRouteInfo()
			{
			}

			/// <summary>
			/// Stores each point's range array with its leading non-positive entries cut off,
			/// keeping everything from the first positive entry on. For example, [0, 0, 3, 5] is
			/// stored as [3, 5]. An array with no positive entry is stored as null.
			/// </summary>
			public void SetTowersCoverage(Dictionary<int, float[]> coverage)
			{
				this.towersCoverage = new List<CoverageByTower>();
				
				foreach (KeyValuePair<int, float[]> pair in coverage)
				{
					CoverageByTower byTower = new CoverageByTower();
					byTower.pointIndex = pair.Key;

					int firstValueIndex = -1;
					for (int i = 0; i < pair.Value.Length; i++)
					{
						if (pair.Value[i] <= 0f)
						{
							continue;
						}

						firstValueIndex = i;
						break;
					}

					if (firstValueIndex == -1)
					{
						byTower.distances = null;
						this.towersCoverage.Add(byTower);
						continue;
					}
					
					byTower.distances = new float[pair.Value.Length - firstValueIndex];
					
					Array.Copy(pair.Value, firstValueIndex, byTower.distances, 0, pair.Value.Length - firstValueIndex);
					
					this.towersCoverage.Add(byTower);
				}
			}

			/// <summary>
			/// Reverses SetTowersCoverage by padding the stored tail with leading zeros back to
			/// towerCoverageRangesCount + 1 entries. For example, with three ranges, [3, 5] becomes
			/// [0, 0, 3, 5], and null becomes all zeros. The round trip holds only while the range
			/// count is no smaller than when the data was stored.
			/// </summary>
			public Dictionary<int, float[]> GetTowersCoverage()
			{
				Dictionary<int, float[]> results = new Dictionary<int, float[]>();
				int totalRanges = Spline.towerCoverageRangesCount + 1;
				
				for (int towerIndex = 0; towerIndex < this.towersCoverage.Count; towerIndex++)
				{
					CoverageByTower coverage = this.towersCoverage[towerIndex];
					
					float[] distances = new float[totalRanges];
					if (coverage.distances != null && coverage.distances.Length > 0)
					{
						Array.Copy(coverage.distances, 0, distances, totalRanges - coverage.distances.Length,
							coverage.distances.Length);
					}
					
					results[coverage.pointIndex] = distances;
				}

				return results;
			}

			[Serializable]
			public class SplinePointInfo
			{
				public Vector2 position;
				public Spline.Offset offset;
				public ZoneType zoneFlags;
				public float slowdownCoefficient;
			}
			
			[Serializable]
			public class CoverageByTower
			{
				public int pointIndex;
				public float[] distances;
			}
		}

		/// <summary>
		/// Copies the route's control points into four parallel arrays, passes them to a new Spline
		/// and recalculates it before returning.
		/// </summary>
		private static Spline CreateSplineFromSplinePointInfos(
			List<SplineRouteInfo.SplinePointInfo> splinePointInfos)
		{
			Vector2[] controlPoints = new Vector2[splinePointInfos.Count];
			Spline.Offset[] offsets = new Spline.Offset[splinePointInfos.Count];
			ZoneType[] zoneTypes = new ZoneType[splinePointInfos.Count];
			float[] slowdownCoefficients = new float[splinePointInfos.Count];

			for (int i = 0; i < splinePointInfos.Count; i++)
			{
				SplineRouteInfo.SplinePointInfo splineInfo = splinePointInfos[i];
				controlPoints[i] = splineInfo.position;
				offsets[i] = splineInfo.offset;
				zoneTypes[i] = splineInfo.zoneFlags;
				slowdownCoefficients[i] = splineInfo.slowdownCoefficient;
			}

			Spline spline = new Spline(8);
			spline.SetPoints(controlPoints, offsets, zoneTypes, slowdownCoefficients);
			spline.Recalculate();

			return spline;
		}

		/// <summary>
		/// An ellipse test: range is the semi-axis along x, and range * aspect, held in maxX
		/// despite its name, is the semi-axis along y. For example, with range 100 and aspect 0.5,
		/// an offset of (0, 40) gives 0 + 1600/2500 = 0.64 ≤ 1, so it is inside.
		/// </summary>
		private static bool IsPointInRange(float range, float aspect, Vector2 point1, Vector2 point2)
		{
			float maxX = range * aspect;
			Vector2 delta = point2 - point1; 
			
			float sqRange = range * range;
			float sqMaxX = maxX * maxX;

			return delta.x * delta.x / sqRange + delta.y * delta.y / sqMaxX <= 1f;
		}

		/// <summary>
		/// Resets every control point to no zone and a factor of 1 first, so repeated scans do not
		/// pile up. Flags from overlapping zones are OR'ed, and their slowdown values multiply:
		/// zones of 0.5 and 0.8 leave 0.4. Zones without a bound get no coverage entry, and
		/// details.index keeps the original zone index for the ones that do. It always returns
		/// true.
		/// </summary>
		public bool ScanZones(MapZonesModule zoneModule)
		{
			List<MapZonesModule.ZoneInfo> zones = zoneModule.list;

			for (int split = 0; split < this.list.Count; split++)
			{
				SplineRouteInfo route = this.list[split];
				for (int i = 0; i < route.points.Count; i++)
				{
					SplineRouteInfo.SplinePointInfo splinePoint = route.points[i];
					splinePoint.zoneFlags = ZoneType.None;
					splinePoint.slowdownCoefficient = 1f;
				}
			}

			zoneModule.zoneCoverages = new List<MapZonesModule.ZoneCoverageDetails>();

			for (int zoneIndex = 0; zoneIndex < zones.Count; zoneIndex++)
			{
				MapZonesModule.ZoneInfo zone = zones[zoneIndex];
				
				MapZonesModule.ZoneCoverageDetails details = this.CreateZoneCoverageDetails(zone);
				if (details != null)
				{
					details.index = zoneIndex;
					
					zoneModule.zoneCoverages.Add(details);
				}

				for (int split = 0; split < this.list.Count; split++)
				{
					SplineRouteInfo route = this.list[split];
					
					for (int pointIndex = 0; pointIndex < route.points.Count; pointIndex++)
					{
						SplineRouteInfo.SplinePointInfo splinePoint = route.points[pointIndex];

						// Only control points are tested, not the curve between them, so a route
						// that crosses a zone between two control points picks up nothing.
						if (!zone.IsPointInside(splinePoint.position))
						{
							continue;
						}

						splinePoint.zoneFlags |= zone.zoneType;
						splinePoint.slowdownCoefficient *= zone.slowdownValue;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Splits the zone's bounding box into blocks of about 40 units, with counts floored, and
		/// samples each block on a 16 × 16 grid. A block's coverage is the fraction of its samples
		/// inside the polygon. For example, a 100 × 80 box gives 2 × 2 blocks of 50 × 40 each,
		/// sampled 32 × 32 in total. A box under 40 units on either axis yields no columns. Samples
		/// sit at the lower-left corner of each sub-cell.
		/// </summary>
		public MapZonesModule.ZoneCoverageDetails CreateZoneCoverageDetails(MapZonesModule.ZoneInfo zone)
		{
			Math.Polygon polygon = new Math.Polygon(zone.points.ToList());

			Vector2 center;
			Vector2 size;
			if (!polygon.GetBound(out center, out size))
			{
				return null;
			}

			MapZonesModule.ZoneCoverageDetails details = new MapZonesModule.ZoneCoverageDetails();
			details.center = center;
			details.size = size;

			int blockWidth = Mathf.FloorToInt(size.x / 40f);
			int blockHeight = Mathf.FloorToInt(size.y / 40f);

			int totalBlocksX = blockWidth * 16;
			int totalBlocksY = blockHeight * 16;

			float stepX = size.x / totalBlocksX;
			float stepY = size.y / totalBlocksY;
			
			Vector2 startPoint = center - size / 2;

			float[,] samples = new float[totalBlocksX, totalBlocksY];
			
			for (int x = 0; x < totalBlocksX; x++)
			{
				float posX = startPoint.x + x * stepX;
				
				for (int y = 0; y < totalBlocksY; y++)
				{
					float posY = startPoint.y + y * stepY;

					bool isInside = polygon.TestPoint(new Vector2(posX, posY));
					if (isInside)
					{
						samples[x, y] = 1;
					}
				}
			}
			
			for (int x = 0; x < blockWidth; x++)
			{
				MapZonesModule.ZoneCoverageDetails.ColumnCoverageDetails column = new MapZonesModule.ZoneCoverageDetails.ColumnCoverageDetails();
				
				for (int y = 0; y < blockHeight; y++)
				{
					float insideCoefficient = 0f;
					
					for (int rateX = 0; rateX < 16; rateX++)
					{
						int subSampleX = x * 16 + rateX;
						for (int rateY = 0; rateY < 16; rateY++)
						{
							int subSampleY = y * 16 + rateY;
							
							insideCoefficient += samples[subSampleX, subSampleY];
						}
					}

					// Divides by the 16 × 16 = 256 samples per block, giving a value from 0 to 1.
					insideCoefficient /= 256f;
					
					column.coverage.Add(insideCoefficient);
				}
				
				details.columns.Add(column);
			}
			
			return details;
		}

		/// <summary>
		/// Needs pointsModule to be set, and reads the aspect ratio from the database's default
		/// battle parameters. For each route, each point and each range step from 1 to
		/// towerCoverageRangesCount, it takes evenly spaced samples along every sub-spline and adds
		/// up the weight of those within range. The best sub-spline's total becomes that step's
		/// value. Slot 0 of each array is left at 0. It returns true, and any exception propagates
		/// to the caller.
		/// </summary>
		public bool ScanTowerCoverages()
		{
			try
			{
				DatabaseMap map = DatabaseManager.GetSource(db => db);
				
				float aspect = map.battleParametersDefault.world.aspectRatio;

				for (int splineIndex = 0; splineIndex < this.list.Count; splineIndex++)
				{
					SplineRouteInfo route = this.list[splineIndex];

					Dictionary<int, float[]> coverages = new Dictionary<int, float[]>(this.pointsModule.list.Count);

					Spline spline = CreateSplineFromSplinePointInfos(route.points);

					float splineLength = spline.length;

					for (int pointIndex = 0; pointIndex < this.pointsModule.list.Count; pointIndex++)
					{
						MapPointsModule.PointInfo point = this.pointsModule.list[pointIndex];

						float[] ranges = new float[Spline.towerCoverageRangesCount + 1];

						// Each sample weighs the whole spline length divided by the sample count,
						// even though samples are spread over each sub-spline's own length. For
						// example, a length of 1000 with a sample length of 50 gives 20 samples of
						// weight 50.
						int approximateSampleCount = Mathf.CeilToInt(splineLength / Spline.towerCoverageSplineSampleApproximateLength);
						float sampleLengthStep = splineLength / approximateSampleCount;

						for (int rangeIndex = 1; rangeIndex <= Spline.towerCoverageRangesCount; rangeIndex++)
						{
							float currentRange = rangeIndex * Spline.towerCoverageRangeStep;

							float maxValue = 0;

							for (int subSplineIndex = 0; subSplineIndex < spline.subSplines.Length; subSplineIndex++)
							{
								float current = 0f;
								float max = spline.subSplines[subSplineIndex].length;

								for (int sampleIndex = 0; sampleIndex < approximateSampleCount; sampleIndex++)
								{
									// Samples in blind zones count nothing, and slowdown
									// samples are weighted by the slowdown coefficient.
									float length = sampleLengthStep;

									// Adding 0.5 places each sample at the middle of its slice
									// rather than at its start.
									float ratio = (sampleIndex + 0.5f) / approximateSampleCount;
									float distance = max * ratio;
									Vector2 estimatedPosition = spline.InterpolateByDistance(distance, ratio, subSplineIndex, true, out ZoneType zone, out float slowDownCoefficient, false);

									// Blind-zone samples count nothing, and slowdown samples are
									// weighted by the slowdown coefficient.
									if ((zone & ZoneType.BlindZone) == ZoneType.BlindZone)
									{
										continue;
									}

									if ((zone & ZoneType.Slowdown) == ZoneType.Slowdown && slowDownCoefficient > 0)
									{
										length *= slowDownCoefficient;
									}

									bool inside = IsPointInRange(currentRange, aspect, point.position, estimatedPosition);

									if (inside)
									{
										current += length;
									}
								}

								maxValue = Mathf.Max(maxValue, current);
							}
							
							ranges[rangeIndex] = maxValue;
						}

						coverages[pointIndex] = ranges;
					}
					
					route.SetTowersCoverage(coverages);
				}
			}
			catch(Exception)
			{
				throw;
			}

			return true;
		}
	}
}
