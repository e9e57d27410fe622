/*
 * Builds the battle's ground routes from the map's route list and answers lookups between points.
 * Init runs as a coroutine during load and creates a Route for each map entry whose endpoints
 * exist. Each route is filed both in a list and in a two-level SortedList keyed by the smaller and
 * then the larger point id, so a pair can be found in either order. Base loading is signalled only
 * after Init finishes, and when loading ends a cache maps each route's index to its list position.
 * Flying routes are built on demand and kept separately, and each route tracks the destructible
 * objects that lock it.
 */
namespace MW2.Gameplay.Modules.Routes {
    using MW2.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI.Windows.Extensions;

    public class Module : ModuleBase {

        /// <summary>
        /// Outer key is the smaller point id and inner key the larger; each pair holds one route.
        /// </summary>
        private readonly SortedList<int, SortedList<int, Route>> sortedRoutes = new SortedList<int, SortedList<int, Route>>();
        [NonSerialized]
        private readonly List<Route> routes = new List<Route>();

        /// <summary>
        /// Flying routes built on demand; searched linearly and never added to sortedRoutes.
        /// </summary>
        private readonly List<Route> flyRoutes = new List<Route>();

        /// <summary>
        /// Maps Route.index to the position in routes; needed because skipped map entries leave
        /// gaps in the indices.
        /// </summary>
        [NonSerialized]
        private Cache routeIndexToArrayIndex = new Cache();

        public Module(MW2.Gameplay.Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root)
            : base(battle, root) {
            this.routes.Clear();
        }

        public override void OnLoadBegin(Action callback) {
            // base.OnLoadBegin, and with it the caller's callback, runs only when Init reaches its
            // end.
            var task = Init(() => {
                base.OnLoadBegin(callback);
            });

            ME.Coroutines.Run(task, null);
        }

        public override void OnLoadEnd() {
            this.CreateCache();
        }

        public System.Collections.Generic.IEnumerator<Byte> Init(System.Action callback) {
            // Lets the loop yield a frame whenever the timer reports enough work for this frame,
            // spreading large maps over several frames.
            var lr = new ME.LongrunTimer(true);
            this.routes.Clear();
            this.sortedRoutes.Clear();
            var tmpPoints = new List<Vector2>();
            var tmpOffsets = new List<Spline.Offset>();
            var map = battle.map;
            for (Int32 i = 0; i < map.routes.list.Count; i++) {
                var routeInfo = map.routes.list[i];
                var from = battle.gameplay.GetPoint(routeInfo.pointFromId);
                var to = battle.gameplay.GetPoint(routeInfo.pointToId);
                // Routes whose endpoint points are missing are skipped, but i still counts them,
                // so route indices can skip numbers.
                if (from == null || to == null) {
                    continue;
                }

                tmpPoints.Clear();
                tmpOffsets.Clear();
                for (Int32 a = 0; a < routeInfo.points.Count; a++) {
                    tmpPoints.Add(routeInfo.points[a].position);
                    tmpOffsets.Add(routeInfo.points[a].offset);
                }

                var zoneFlags = routeInfo.points.Select(x => x.zoneFlags).ToArray();
                var slowdownCoefficients = routeInfo.points.Select(x => x.slowdownCoefficient).ToArray();
                var route = new Route(
                    i,
                    routeInfo,
                    battle.gameplay.GetPointInfo<Gameplay.PointInfo>(from),
                    battle.gameplay.GetPointInfo<Gameplay.PointInfo>(to),
                    tmpPoints.ToArray(),
                    tmpOffsets.ToArray(),
                    zoneFlags,
                    slowdownCoefficients,
                    true);
                this.routes.Add(route);
                // Example: a route from point 7 to point 3 is stored under [3][7]. SortedList.Add
                // throws on a repeated key, so two map routes joining the same pair would throw
                // here.
                var fromIdx = Mathf.Min(routeInfo.pointFromId, routeInfo.pointToId);
                var toIdx = Mathf.Max(routeInfo.pointFromId, routeInfo.pointToId);
                if (!this.sortedRoutes.TryGetValue(fromIdx, out var subRoutes)) {
                    subRoutes = new SortedList<int, Route>();
                    subRoutes.Add(toIdx, route);
                    this.sortedRoutes.Add(fromIdx, subRoutes);
                } else {
                    subRoutes.Add(toIdx, route);
                }
                
                if (lr.ShouldPause() == true) {
                    yield return 0;
                    lr.Reset();
                }
            }


            callback.Invoke();
        }

        public List<Route> GetList() {
            return this.routes;
        }

        public void CreateCache() {
            this.routeIndexToArrayIndex = new Cache();
            this.routeIndexToArrayIndex.Fill(this.routes, (p, i) => p.index, (p, i) => i);
        }

        public Route GetByIndex(Int32 index) {
            // -1 stands for no route.
            if (index == -1) return null;
            // In editor mode, and before CreateCache has filled the cache, the list is searched
            // linearly.
            if (this.battle.HasMode(Battle.Mode.Editor)) {
                return this.routes.FirstOrDefault(route => route.index == index);
            }

            if (this.routeIndexToArrayIndex.IsEmpty() == true) {
                return this.routes.FirstOrDefault(route => route.index == index);
            }

            return this.routes[this.routeIndexToArrayIndex.GetValue(index)];
        }

        /// <summary>
        /// A route that exists but has any locker counts as not found.
        /// </summary>
        public Route FindUnlocked(Gameplay.PointInfo from, Gameplay.PointInfo to, out Boolean direction) {
            var route = Find(from, to, out direction);
            if (route != null && !route.isLocked) {
                return route;
            }
            return null;
        }

        /// <summary>
        /// Looks up the pair regardless of order; direction is true when from is the route's stored
        /// start. Example: for a route stored 5 to 2, Find(2, 5) looks in [2][5] and sets direction
        /// to false. If no route exists, direction stays true and null is returned.
        /// </summary>
        public Route Find(Gameplay.PointInfo from, Gameplay.PointInfo to, out Boolean direction) {
            direction = true;
            var fromIdx = Mathf.Min(@from.index, to.index);
            var toIdx = Mathf.Max(@from.index, to.index);
            if (!this.sortedRoutes.TryGetValue(fromIdx, out var subRoutes)) {
                return null;
            }

            if (!subRoutes.TryGetValue(toIdx, out var route)) {
                return null;
            }
            direction = route.fromPoint.index == from.index;

            return route;
        }

        /// <summary>
        /// Matches an existing flying route in either orientation and sets direction to false when
        /// it is reversed; otherwise builds one and caches it if creation succeeded.
        /// </summary>
        public Route FindFlyingRoute(Gameplay.PointInfo from, Gameplay.PointInfo to, out Boolean direction) {
            direction = true;
            for (int i = 0; i < this.flyRoutes.Count; i++) {
                var route = this.flyRoutes[i];
                if (route.fromPointId == from.index && route.toPointId == to.index) {
                    return route;
                }
                if (route.toPointId == from.index && route.fromPointId == to.index) {
                    direction = false;
                    return route;
                }
                
            }
            var newRoute = this.CreateFlyingRoute(from, to);
            if (newRoute != null) {
                this.flyRoutes.Add(newRoute);
            }
            return newRoute;
        }

        Route CreateFlyingRoute(Gameplay.PointInfo from, Gameplay.PointInfo to) {
            // No flying route is built for a null endpoint or from a point to itself, and callers
            // get null.
            if ((object)from == (object)to || from == null || to == null) {
                return null;
            }

            var routeInfo = MW2.Database.Map.MapRoutesModule.CreateRouteInfo(from.position, to.position, true, true);
            routeInfo.pointFromId = from.index;
            routeInfo.pointToId = to.index;
            var points = routeInfo.points.Select(x => x.position).ToArray();
            var offsets = routeInfo.points.Select(x => x.offset).ToArray();
            // Zone flags and slowdown coefficients are left at default values for every point.
            var zoneFlags = new MW2.Database.Map.ZoneType[points.Length];
            var slowdownCoefficients = new Single[points.Length];
            // Flying route indices count from 0 in the flying list, independent of ground route
            // indices.
            return new Route(this.flyRoutes.Count, routeInfo, from, to, points, offsets, zoneFlags, slowdownCoefficients, true, true);
        }

        public override void OnRestart() {
            base.OnRestart();
            // Lockers are rebuilt for ground routes only; flying routes keep the lockers found at
            // creation.
            for(int i = 0; i < this.routes.Count; i++) {
                this.routes[i].CheckLockers();
            }
        }


        [Serializable]
        public class Route {

            /// <summary>
            /// Position in the source list: the map route list for ground routes, the flying list
            /// for flying ones.
            /// </summary>
            public Int32 index;
            /// <summary>
            /// -1 means no point and is set when a null point is assigned.
            /// </summary>
            public Int32 fromPointId = -1;
            public Int32 toPointId = -1;

            public Boolean direction;

            [NonSerialized]
            [HideInInspector]
            public Spline spline;
            public MW2.Database.Map.MapRoutesModule.SplineRouteInfo routeInfo;

            [NonSerialized]
            public Boolean isFlying;


            /// <summary>
            /// Indices of destructible objects currently closing this route; any entry makes the
            /// route locked.
            /// </summary>
            List<Int32> lockers = new List<Int32>();

            public Route(Int32 index, MW2.Database.Map.MapRoutesModule.SplineRouteInfo routeInfo, Gameplay.PointInfo from, Gameplay.PointInfo to, Vector2[] points, Spline.Offset[] offsets, MW2.Database.Map.ZoneType[] zoneFlags, Single[] slowdownCoefficients, Boolean directionForward, Boolean isFlying = false) {
                this.index = index;
                this.routeInfo = routeInfo;
                this.direction = directionForward;
                // Endpoint ids must be set before CheckLockers, which matches closed routes
                // against them.
                this.fromPoint = from;
                this.toPoint = to;
                this.isFlying = isFlying;
                this.spline = new Spline(this, index, points, offsets, zoneFlags, slowdownCoefficients);
                this.spline.towerCoverages = routeInfo.GetTowersCoverage();
                this.CheckLockers();
            }

            public Gameplay.PointInfo fromPoint {
                // Only the id is stored; the point info is looked up on Battle.current each time
                // it is read.
                get => Battle.current.gameplay.GetPointInfo(this.fromPointId);
                set {
                    if (value == null) {
                        this.fromPointId = -1;
                        return;
                    }
                    this.fromPointId = value.index;
                }
            }
            
            public Gameplay.PointInfo toPoint {
                get => Battle.current.gameplay.GetPointInfo(this.toPointId);
                set {
                    if (value == null) {
                        this.toPointId = -1;
                        return;
                    }
                    this.toPointId = value.index;
                }
            }



            public Boolean isLocked => this.lockers.Count > 0;

            public void CheckLockers() {
                var destructibleObjects = Battle.current.gameplay.destructibleObjects;
                // An object locks the route while it has hp left or its destroy timer is still
                // running, and only if one of its closed routes names this pair in either order.
                this.lockers = destructibleObjects
                    .Where(x => (x.hp > 0 || x.destroyTimer > 0) == true
                                && x.info.closedRoutes.Any(y => (this.fromPointId == y.fromId && this.toPointId == y.toId) || (this.fromPointId == y.toId && this.toPointId == y.fromId)) == true)
                    .Select(x => x.index)
                    .ToList();
            }


            public void RemoveLocker(Int32 destructibleObjectId) {
                // Removes one occurrence only; CheckLockers rebuilds the whole list.
                this.lockers.Remove(destructibleObjectId);
            }

            public Single GetLength() {
                return this.spline.length;
            }

            public Single GetAILength() {
                return this.spline.aiLength;
            }

            /// <summary>
            /// direction true walks from fromPoint to toPoint and false walks the reverse; the
            /// overloads without a parameter use the route's own direction field.
            /// </summary>
            public Gameplay.PointInfo GetFrom(Boolean direction) {
                return direction == false ? this.toPoint : this.fromPoint;
            }

            public Gameplay.PointInfo GetTo(Boolean direction) {
                return direction == true ? this.toPoint : this.fromPoint;
            }

            public Gameplay.PointInfo GetFrom() {
                return this.direction == false ? this.toPoint : this.fromPoint;
            }

            public Gameplay.PointInfo GetTo() {
                return this.direction == true ? this.toPoint : this.fromPoint;
            }

        }

    }

}
