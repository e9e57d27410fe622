/*
 * Runs the map-point side of a battle: it loads the map's points and destructible objects,
 * advances them each tick and frame, and draws per-player drag arrows and selection markers.
 * OnLoadBegin starts two coroutines through LoadMap, and the engine's callback runs only after
 * both have finished. OnLoadEnd then late-initialises the points, builds the index caches and
 * sizes the arrow pool. Drag and move handlers act only while the battle status is Started, and
 * they read and rewrite nested per-player dictionaries of arrows and selectors that the Hide*
 * methods empty again. OnUnload recycles everything in reverse, detaches every event listener and
 * clears root.
 */
namespace MW2.Gameplay.Modules.Gameplay {
    using ME;
    using MW2.Database.EnergySkills;
    using MW2.Database.EnergySkills.Modificators;
    using MW2.Database.Input;
    using MW2.Database.Managers;
    using MW2.Database.Map;
    using MW2.Gameplay.HUD;
    using MW2.Gameplay.Modules.AI;
    using MW2.Gameplay.Modules.DestructibleObjects;
    using MW2.Gameplay.Modules.Input;
    using MW2.Gameplay.Scene;
    using MW2.Managers.Multiplayer;
    using MW2.UI.Gameplay.Gameplay;
    using MW2.UI.Gameplay.Selection;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows.Extensions;
    using Coroutines = ME.Coroutines;
    using UnityObject = UnityEngine.Object;
    using Action = System.Action;

    /// <summary>
    /// Gameplay-group module for one battle, keyed throughout by Player. Its collections are
    /// created once and are cleared on unload rather than replaced; the two index caches are the
    /// exception, since CreateCache builds them anew.
    /// </summary>
    [Serializable]
    public class Module : ModuleBase {

        /// <summary>
        /// Each event type registers its own instance with ME.WeakReferenceInfo when constructed.
        /// The generic arguments are the payload passed to listeners; for example,
        /// PointConvertEvent carries a point and two PointInfo.Type values.
        /// </summary>
        public class MoraleChangedEvent : ME.Events.SimpleEvent<Player, float> { public MoraleChangedEvent() => ME.WeakReferenceInfo.Register(this); }
        public class SkillUsedEvent : ME.Events.SimpleEvent<Player, SkillItem> { public SkillUsedEvent() => ME.WeakReferenceInfo.Register(this); }
        public class PointConvertEvent : ME.Events.SimpleEvent<Point, PointInfo.Type, PointInfo.Type> { public PointConvertEvent() => ME.WeakReferenceInfo.Register(this); }
        public class PointCatchedEvent : ME.Events.SimpleEvent<Player, Point> { public PointCatchedEvent() => ME.WeakReferenceInfo.Register(this); }
        public class MoveUnitsEvent : ME.Events.SimpleEvent<IEnumerable<Point>, Point> { public MoveUnitsEvent() => ME.WeakReferenceInfo.Register(this); }
        public class PointChangeBegin : ME.Events.SimpleEvent<Point> { public PointChangeBegin() => ME.WeakReferenceInfo.Register(this); }
        public class PointChangeEnd : ME.Events.SimpleEvent<Point, bool> { public PointChangeEnd() => ME.WeakReferenceInfo.Register(this); }

        public const float GAMEOVER_CHECKTIME = 3f;

        /// <summary>
        /// Template arrow taken from root in Init. SpawnArrow draws every arrow from its pool, and
        /// OnLoadEnd sizes that pool to the map's full point count.
        /// </summary>
        [NonSerialized] private DirectionVisualizerComponent directionVisualizerSource;
        /// <summary>
        /// Target of the previous multi-source drag. When the next drag aims elsewhere, the arrows
        /// already shown are hidden before new ones are drawn.
        /// </summary>
        private Point lasArrowTarget;

        [NonSerialized] public MoraleChangedEvent onMoraleChanged = new();
        [NonSerialized] public SkillUsedEvent onSkillUsed = new();
        [NonSerialized] public PointConvertEvent onPointConvertBegin = new();
        [NonSerialized] public PointConvertEvent onPointConvertEnd = new();
        [NonSerialized] public PointCatchedEvent onPointCatched = new();
        /// <summary>
        /// Scene points inside the map, in map order. Tower, smithy and cave lookups and all
        /// nearest-point queries read only this list, never outmapPoints.
        /// </summary>
        [NonSerialized] public readonly List<PointInfo> points = new();
        /// <summary>
        /// Map entries at or past the complexity-dependent outmap index. They are not registered as
        /// sub-components and get InitOutmap instead of Init, and AdvanceTick and Update skip them.
        /// </summary>
        [NonSerialized] public readonly List<PointInfo> outmapPoints = new();
        /// <summary>
        /// Set while points load to the last point whose type is Graveyard; ShowArrowAnimation
        /// never draws an arrow to it.
        /// </summary>
        public PointInfo graveyard { get; private set; }
        /// <summary>
        /// Cave groups keyed by the caveGroup id from the map data, each given a sequential index
        /// while points load.
        /// </summary>
        [NonSerialized] public readonly SimpleDictionary<int, CaveGroup> caves = new();
        [NonSerialized] public MoveUnitsEvent onMoveUnits = new();
        [NonSerialized] public PointChangeBegin onPointUpgradeBegin = new();
        [NonSerialized] public PointChangeEnd onPointUpgradeEnd = new();
        /// <summary>
        /// Points whose type is currently Tower. A listener on each point's onTypeChanged adds and
        /// removes entries, so the list stays current after conversions.
        /// </summary>
        [NonSerialized] public List<PointInfo> towers = new();
        /// <summary>
        /// Smithy counterpart of towers, kept current by the same type-change listener.
        /// </summary>
        [NonSerialized] private readonly List<PointInfo> smithies = new();
        /// <summary>
        /// Scratch array for the four rectangle corners in IsCircleAndRectIntersecting. Because it
        /// is static, every caller and every instance shares it, so no call allocates.
        /// </summary>
        private static readonly Vector2[] aabbTestPoints = new Vector2[4];
        [NonSerialized] public readonly List<DestructibleObjectInfo> destructibleObjects = new();
        /// <summary>
        /// One free-standing selector per player, spawned from selectionSource and positioned by
        /// SetSelectorPosition and ShowSelector.
        /// </summary>
        [NonSerialized] private readonly SimpleDictionary<Player, SelectionComponent> selections = new();
        /// <summary>
        /// One arrow per player for single-source drags; it is reused and redrawn instead of being
        /// spawned again.
        /// </summary>
        private readonly SimpleDictionary<Player, DirectionVisualizerComponent> currentDirectionVisualizers = new();
        /// <summary>
        /// Multi-source arrows as built by ShowArrow: player, then target point, then source point,
        /// then arrow.
        /// </summary>
        private readonly SimpleDictionary<Player, SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>>> directionVisualizers = new();

        /// <summary>
        /// Point-fire helper; OnLoadEnd initialises it and Unload unloads it.
        /// </summary>
        public readonly PointFire pointFire = new();

        /// <summary>
        /// Caches the first PointsPlague found for a skill item. A miss is not cached, so items
        /// without one are scanned again on each call.
        /// </summary>
        private readonly SimpleDictionary<SkillItem, PointsPlague> plagueData = new();

        #region Properties
        public override ModuleGroup group { get => ModuleGroup.Gameplay; }
        #endregion

        /// <summary>
        /// The base constructor runs first. Init reads this.root and the selection and arrow
        /// templates from it.
        /// </summary>
        public Module(Battle battle, GameplayComponent root) : base(battle, root) {
            this.points = new List<PointInfo>();
            this.Init();
        }

        /// <summary>
        /// Selectors are drawn only for players whose last input came from a source other than
        /// touch. Every Show/Set/Invalidate selector method checks this first.
        /// </summary>
        public bool NeedInSelector(Player actor) {
            InputSource actorSource = JoystickInputModule.GetLastInputSource(actor.index);
            return actorSource != InputSource.Touch;
        }

        /// <summary>
        /// Hides all leftover arrows and selectors immediately, then hands callback to LoadMap,
        /// which invokes it once points and destructible objects have both loaded.
        /// </summary>
        public override void OnLoadBegin(Action callback) {
            this.Reset();
            this.LoadMap(this.battle.map, callback);
        }

        /// <summary>
        /// Runs after loading. Points are late-initialised before the index caches are built, so
        /// the caches see the final points and outmapPoints lists.
        /// </summary>
        public override void OnLoadEnd() {
            // The HUD layer is added unless the battle runs with the NoHUD mode.
            if (this.battle.HasNoMode(Battle.Mode.NoHUD) == true) {
                this.root.hudScreen.AddLayer(this.root.layers.hud);
            }

            for (int i = 0, count = this.points.Count; i < count; ++i) {
                PointInfo pointInfo = this.points[i];
                pointInfo.LateInit();
            }

            this.CheckDebuteWriting();

            base.OnLoadEnd();

            // Until this runs, the caches are empty and GetPointInfo falls back to a linear
            // search.
            CreateCache();

            // Pool size matches the map's point count, outmap entries included.
            directionVisualizerSource.CreatePool(battle.map.points.list.Count, directionVisualizerSource.transform.parent);

            pointFire.Init();
        }

        /// <summary>
        /// Only in-map points are told that the battle has started; outmap points are not.
        /// </summary>
        public override void OnBattleStarted() {
            for (int i = 0, count = this.points.Count; i < count; ++i) {
                PointInfo pointInfo = this.points[i];
                pointInfo.OnBattleStarted();
            }
        }

        /// <summary>
        /// When debut recording is on, logs are shown on every in-map point.
        /// </summary>
        private void CheckDebuteWriting() {
            if (DebutPlayer.writeDebut) {
                this.SetLogVisible(true);
            }
        }

        /// <summary>
        /// Tears down both point lists: each view is recycled, its network object unregistered and
        /// the point unloaded. Destructible objects are then recycled and their building info
        /// unloaded, and all three lists are emptied last so the loops can still index them.
        /// </summary>
        public void UnloadPoints() {
            for (int i = 0; i < this.points.Count; ++i) {
                var pointInfo = this.points[i];
                pointInfo.viewController.Recycle();
                pointInfo.UnregisterNetworkObject();
                pointInfo.Unload();
            }

            for (int i = 0; i < this.outmapPoints.Count; ++i) {
                var pointInfo = this.outmapPoints[i];
                pointInfo.viewController.Recycle();
                pointInfo.UnregisterNetworkObject();
                pointInfo.Unload();
            }

            for (int dObjectIndex = 0; dObjectIndex < destructibleObjects.Count; dObjectIndex++) {
                destructibleObjects[dObjectIndex].viewController.Recycle();
                destructibleObjects[dObjectIndex].destructionObjectBuildingInfo.OnUnload();
            }

            this.points.Clear();
            this.outmapPoints.Clear();
            this.destructibleObjects.Clear();
        }
        /// <summary>
        /// Shuts down in a fixed order. Arrows and points go first, then selectors are returned to
        /// their pools, and only then are the pools cleared and root dropped. Listeners and the
        /// index caches are cleared before the base callback runs.
        /// </summary>
        public override void OnUnload(Action callback) {
            this.directionVisualizerSource.pathPoint.ClearPool();
            this.Unload();
            this.UnloadPoints();

            {
                // Each per-player selector is unloaded and returned to its pool.
                for (int i = 0; i < this.selections.Count; ++i) {
                    var value = this.selections.GetValueAt(i);
                    value.Unload();
                    value.Recycle();
                }
                for (int i = 0; i < this.excludeSelectionComponents.Count; ++i) {
                    this.excludeSelectionComponents[i].Unload();
                    this.excludeSelectionComponents[i].Recycle();
                }
                // Per-object selection markers are nested per player and are released one by one
                // before both containers are cleared.
                for (int i = 0; i < this.currentSelectedObjects.Count; ++i) {
                    var dict = this.currentSelectedObjects.GetValueAt(i);
                    for (int j = 0; j < dict.Count; ++j) {
                        var value = dict.GetValueAt(j);
                        value.Unload();
                        value.Recycle();
                    }
                }
                this.excludeSelectionComponents.Clear();
                this.currentSelectedObjects.Clear();
            }

            // Pools are cleared only after every instance taken from them has been recycled above.
            this.directionVisualizerSource.ClearPool();
            this.selectionSource.ClearPool();
            // root is dropped here, after CreateSingleSelector and OnLoadEnd have finished reading
            // its layers and templates.
            this.root = null;
            // Detaching listeners keeps subscribers from this battle from being invoked or held by
            // these events.
            this.onMoraleChanged.RemoveAllListeners();
            this.onSkillUsed.RemoveAllListeners();
            this.onPointConvertBegin.RemoveAllListeners();
            this.onPointConvertEnd.RemoveAllListeners();
            this.onPointCatched.RemoveAllListeners();
            this.onMoraleChanged.RemoveAllListeners();
            this.onPointCatched.RemoveAllListeners();
            this.onMoveUnits.RemoveAllListeners();
            this.onPointUpgradeBegin.RemoveAllListeners();
            this.onPointUpgradeEnd.RemoveAllListeners();
            this.pointIndexToArrayIndex.Clear();
            this.outmapPointIndexToArrayIndex.Clear();
            base.OnUnload(callback);
        }

        /// <summary>
        /// Hides every player's arrows at once by passing a null actor, unloads each remaining
        /// visualizer in both dictionaries, empties them, and then unloads pointFire.
        /// </summary>
        private void Unload() {
            this.HideArrow((Player)null, true);

            for (int i = 0; i < this.currentDirectionVisualizers.Count; ++i) {
                var visualizer = this.currentDirectionVisualizers.GetValueAt(i);
                visualizer.Unload();
            }

            this.currentDirectionVisualizers.Clear();

            for (int i = 0; i < this.directionVisualizers.Count; ++i) {
                var visualizers = this.directionVisualizers.GetValueAt(i);
                for (int j = 0; j < visualizers.Count; ++j) {
                    var visualizersByPoint = visualizers.GetValueAt(j);
                    for (int k = 0; k < visualizersByPoint.Count; ++k) {
                        var visualizer = visualizersByPoint.GetValueAt(k);
                        visualizer.Unload();
                    }
                }
            }

            this.directionVisualizers.Clear();
            this.pointFire.Unload();
        }

        /// <summary>
        /// Fixed-step tick: the base runs first, then every in-map point, then every destructible
        /// object. Outmap points are not ticked.
        /// </summary>
        public override void AdvanceTick(float deltaTime) {
            base.AdvanceTick(deltaTime);

            for (int i = 0; i < this.points.Count; ++i) {
                this.points[i].AdvanceTick(deltaTime);
            }

            for (int dObjectIndex = 0; dObjectIndex < destructibleObjects.Count; dObjectIndex++) {
                destructibleObjects[dObjectIndex].AdvanceTick(deltaTime);
            }
        }

        /// <summary>
        /// Per-frame update: only in-map points get it, and no destructible object does.
        /// </summary>
        public override void Update(float deltaTime) {
            base.Update(deltaTime);

            for (int i = 0; i < this.points.Count; ++i) {
                this.points[i].Update(deltaTime);
            }
        }

        /// <summary>
        /// Sets the default joystick input source and prepares the selection template: a pool of
        /// three is created under the template's parent, any selectors already tracked are
        /// deactivated, and the template itself is hidden so it is never drawn. Then stores the
        /// arrow template.
        /// </summary>
        public void Init() {

            JoystickInputModule.InitDefaultInputSource();

            this.selectionSource = this.root.selection;
            this.selectionSource.CreatePool(3, this.selectionSource.transform.parent);
            for (int index = 0; index < selections.Count; index++) {
                selections.GetValueAt(index).gameObject.SetActive(false);
            }
            this.selectionSource.SetTransformAs(root.selection);
            this.selectionSource.gameObject.SetActive(false);

            this.directionVisualizerSource = this.root.directionVisualizerSource;
        }

        /// <summary>
        /// Calls HideArrow and HideSelector, both immediate, for every player in the current
        /// battle.
        /// </summary>
        public void Reset() {
            foreach (var player in Battle.current.players.allPlayers) {
                this.HideArrow(player, true);
                this.HideSelector(player, true);
            }
        }

        #region Conditions
        /// <summary>
        /// Checks every ordered pair of distinct in-map points, so the cost grows with the square
        /// of the count; with fewer than two points it returns 0. Example: views at (0,0) and (3,4)
        /// give 5.
        /// </summary>
        public float GetMaxDistanceBetweenPoints() {
            float maxDistance = 0f;

            for (int i = 0; i < this.points.Count; ++i) {
                PointInfo p1 = this.points[i];

                for (int j = 0; j < this.points.Count; ++j) {
                    PointInfo p2 = this.points[j];
                    if (p1 == p2) continue;

                    float distance = Vector2.Distance(p1.viewController.GetPosition(), p2.viewController.GetPosition());

                    if (distance > maxDistance) maxDistance = distance;
                }
            }

            return maxDistance;
        }
        #endregion

        #region Events
        /// <summary>
        /// Only this actor's selectors are hidden, with animation; the point argument is not
        /// consulted.
        /// </summary>
        public void OnPointReset(Player actor, Point point) {
            this.HideSelector(actor, false);
        }

        public void OnPointClick(Point point) {

        }

        public void OnPointDoubleClick(Point point) {

        }

        /// <summary>
        /// Arrow from a point to a free position. The Vector2 ShowArrow ignores drags shorter than
        /// about 0.03 units.
        /// </summary>
        public void OnDrag(Player actor, Point from, Vector2 to) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            this.ShowArrow(actor, from.GetPosition(), to, true, DirectionVisualizerComponent.ArrowMode.ShowArrow);
        }

        /// <summary>
        /// Point-to-point arrow whose head is placed at arrowTargetPosition, drawn in ShowPath mode
        /// and immediately.
        /// </summary>
        public void OnDrag(Player actor, Point from, Point to, Vector2 arrowTargetPosition) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            this.ShowArrow(actor, from, to, arrowTargetPosition, true, DirectionVisualizerComponent.ArrowMode.ShowPath);
        }

        /// <summary>
        /// Several sources aimed at a free position. Each source keeps its own arrow in
        /// customDirectionVisualizers, and the arrows are diffed against the new source list.
        /// </summary>
        public void OnDrag(Player actor, List<Point> from, Vector2 to, DirectionVisualizerComponent.ArrowMode showMode = DirectionVisualizerComponent.ArrowMode.ShowArrow, bool hideImmediately = false) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            this.ShowArrow(actor, from, to, showMode, hideImmediately);
        }

        /// <summary>
        /// Several sources aimed at a point. A null or empty source list, or a null target, hides
        /// every arrow of the actor and only records the target.
        /// </summary>
        public void OnDrag(Player actor, IEnumerable<Point> from, Point to, DirectionVisualizerComponent.ArrowMode showMode = DirectionVisualizerComponent.ArrowMode.ShowPath, bool hideImmediately = false) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            if (from == null || from.Any() == false || to == null) {
                this.HideArrow(actor);
                this.lasArrowTarget = to;
                return;
            }

            // The old arrows are hidden only when the target differs from the previous drag;
            // hideImmediately decides whether they fade.
            if (to != this.lasArrowTarget) this.HideArrow(actor, hideImmediately);
            this.lasArrowTarget = to;
            this.ShowArrow(actor, from, to, true, showMode);
        }

        /// <summary>
        /// Turning logs off also hides the AI log on each point's HUD; turning them on leaves the
        /// AI log as it was.
        /// </summary>
        public void SetLogVisible(bool visible)
        {
            points.ForEach(p =>
            {
                p.viewController.hud.logVisible = visible;
                p.logVisible = visible;
                if (!visible) { p.viewController.hud.aiLogVisible = false; }
            });
        }

        /// <summary>
        /// ShowPath is always set, and ShowArrow is added by a bitwise OR when showArrow is true,
        /// so ArrowMode combines as flags.
        /// </summary>
        public void OnDrag(Player actor, Point from, Point to, bool showArrow = false) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            DirectionVisualizerComponent.ArrowMode showMode = DirectionVisualizerComponent.ArrowMode.ShowPath;
            if (showArrow) showMode |= DirectionVisualizerComponent.ArrowMode.ShowArrow;
            this.ShowArrow(actor, from, to, true, showMode);
        }

        /// <summary>
        /// Wraps the single source in the shared tmpPointsFrom list, so the from collection that
        /// onMoveUnits listeners get is rewritten on the next call and should not be kept.
        /// </summary>
        public void OnMoveUnits(Player actor, Point from, Point to, bool hideArrow = true, bool showArrowAnimation = false) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            tmpPointsFrom.Clear();
            tmpPointsFrom.Add(from);

            this.MoveUnits(actor, tmpPointsFrom, to, hideArrow, showArrowAnimation);
        }

        /// <summary>
        /// Same Started-status check as the other handlers; it then forwards unchanged to
        /// MoveUnits.
        /// </summary>
        public void OnMoveUnits(Player actor, IEnumerable<Point> from, Point to, bool hideArrow = true, bool showArrowAnimation = false) {
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            this.MoveUnits(actor, from, to, hideArrow, showArrowAnimation);
        }

        /// <summary>
        /// Releasing the pointer fades out all of the actor's arrows.
        /// </summary>
        public void OnPointUp(Player actor, Point point) {
            this.HideArrow(actor, false);
        }

        #endregion

        #region Points Actions
        /// <summary>
        /// Issues the move order and notifies listeners. destTypeIsOutmap is true whenever to is
        /// non-null, and only then are units ordered; onMoveUnits fires either way.
        /// </summary>
        public void MoveUnits(Player actor, IEnumerable<Point> from, Point to, bool hideArrow = true, bool showArrowAnimation = false) {
            bool destTypeIsOutmap = to != null;

            // With animation, the current arrows are cut immediately and one animated arrow is
            // spawned per source whose owner allows unit moving. Without animation, arrows simply
            // fade out.
            if (showArrowAnimation == true) {
                this.HideArrow(actor, true);

                foreach (var fromPoint in from) {
                    if (fromPoint.info.GetOwner().enableUnitsMoving == false) continue;
                    this.ShowArrowAnimation(actor, fromPoint, to);
                }
            }
            else if (hideArrow == true) {
                this.HideArrow(actor, false);
            }

            if (destTypeIsOutmap == true) {
                // While recording a debut, sources are grouped by owner and each owner issues its
                // own order. Example: A and C owned by P1 and B owned by P2 give
                // P1.MoveUnits([A,C]) and P2.MoveUnits([B]). Otherwise the acting player moves
                // every source.
                if (DebutPlayer.writeDebut == true) {
                    var fromDict = new Dictionary<Player, List<Point>>();

                    foreach (var f in from) {
                        List<Point> list = null;
                        Player p = f.info.GetOwner();

                        if (fromDict.TryGetValue(p, out list) == false) {
                            list = new List<Point>();
                            fromDict.Add(p, list);
                        }

                        list.Add(f);
                    }

                    foreach (var r in fromDict) {
                        r.Key.MoveUnits(r.Value, to);
                    }
                } else {
                    actor.MoveUnits(from, to);
                }
            }

            this.onMoveUnits.Invoke(from, to);
        }

        /// <summary>
        /// Maps each PointInfo.index to its position in points and in outmapPoints. It must run
        /// after loading, and OnLoadEnd calls it.
        /// </summary>
        public void CreateCache() {
            pointIndexToArrayIndex = new Cache();
            pointIndexToArrayIndex.Fill(points, (p, i) => p.index, (p, i) => i);
            outmapPointIndexToArrayIndex = new Cache();
            outmapPointIndexToArrayIndex.Fill(outmapPoints, (p, i) => p.index, (p, i) => i);
        }

        /// <summary>
        /// Resolves a point by its index: -1 or no running battle gives null. In the editor, or
        /// before the caches are built, it scans points linearly and so never finds outmap points.
        /// Otherwise the in-map cache is tried first and then the outmap cache, and a cached
        /// position outside the list's range counts as not found.
        /// </summary>
        public PointInfo GetPointInfo(int index) {
            if (index == -1) return null;
            if (Battle.current == null) return null;
            if (Battle.current.HasMode(Battle.Mode.Editor) || pointIndexToArrayIndex.IsEmpty()) {
                int id = index;
                return this.points.FirstOrDefault(p => p.index == id);
            }

            var pi = pointIndexToArrayIndex.GetValue(index);
            if (pi >= 0 && pi < points.Count)
                return this.points[pi];

            pi = outmapPointIndexToArrayIndex.GetValue(index);
            if (pi >= 0 && pi < outmapPoints.Count)
                return this.outmapPoints[pi];

            return null;
        }

        /// <summary>
        /// Returns the object's own info without any lookup in the point lists.
        /// </summary>
        public SceneObjectInfo GetPointInfo(SceneObject obj) {
            return obj.info;
        }

        /// <summary>
        /// Yields null when the object's info is not a T.
        /// </summary>
        public T GetPointInfo<T>(SceneObject obj) where T : SceneObjectInfo {
            return obj.info as T;
        }

        /// <summary>
        /// Each point's current value is floored before it is added, while maximums are added as
        /// they are. Example: values 3.7 and 2.2 with maximums 10 and 20 give value 5 and maxValue
        /// 30. A null predicate counts every in-map point.
        /// </summary>
        public void SumUnitsInPoints(out int value, out int maxValue, Func<PointInfo, bool> predicate = null) {
            value = 0;
            maxValue = 0;
            for (int i = 0; i < this.points.Count; ++i) {
                PointInfo p = this.points[i];
                if (predicate == null || predicate.Invoke(p) == true) {
                    value += Mathf.FloorToInt(p.GetValue());
                    maxValue += p.GetMaxValue();
                }
            }
        }

        /// <summary>
        /// The index runs over in-map points followed by outmap points. Example: with 10 in-map and
        /// 3 outmap points, 11 gives outmapPoints[1], while 13 and any negative index give null.
        /// </summary>
        public Point GetPoint(int index) {
            if (index < 0) return null;
            var count = this.points.Count;
            if (index < count) {
                return this.points[index].viewController;
            }
            if (index < (count + this.outmapPoints.Count)) {
                return this.outmapPoints[index - count].viewController;
            }
            return null;
        }
        #endregion

        #region SETTERS
        /// <summary>
        /// Lazily spawns the actor's single reusable arrow, and also replaces a stored entry that
        /// has become null.
        /// </summary>
        private DirectionVisualizerComponent GetCurrentDirectionVisualizer(Player actor) {
            DirectionVisualizerComponent directionVisualizer = null;
            if (this.currentDirectionVisualizers.TryGetValue(actor, out directionVisualizer) == false || directionVisualizer == null) {
                directionVisualizer = this.SpawnArrow();
                this.currentDirectionVisualizers[actor] = directionVisualizer;
            }
            return directionVisualizer;
        }

        /// <summary>
        /// Source and target being the same point draws nothing.
        /// </summary>
        public void ShowArrow(Player actor, Point from, Point to, Vector2 arrowTargetPosition, bool immediately, DirectionVisualizerComponent.ArrowMode arrowMode) {
            if (from == to) return;
            DirectionVisualizerComponent directionVisualizer = this.GetCurrentDirectionVisualizer(actor);
            directionVisualizer.ShowArrow(actor, from, to, arrowTargetPosition, immediately, arrowMode);
        }

        /// <summary>
        /// A squared length of 0.001 or less, a drag shorter than about 0.0316 units, draws
        /// nothing.
        /// </summary>
        public void ShowArrow(Player actor, Vector2 from, Vector2 to, bool immediately, DirectionVisualizerComponent.ArrowMode arrowMode) {
            if ((from - to).sqrMagnitude <= 0.001f) return;
            {
                DirectionVisualizerComponent directionVisualizer = this.GetCurrentDirectionVisualizer(actor);
                directionVisualizer.ShowArrow(actor, from, to, immediately, arrowMode);
            }
        }

        /// <summary>
        /// Shared scratch list of points for the two multi-arrow ShowArrow overloads; each cleans
        /// it before and after use.
        /// </summary>
        private readonly List<Point> tempDirectionVisualizers = new();

        /// <summary>
        /// Per player, one arrow for each source point aimed at a free position.
        /// </summary>
        private readonly SimpleDictionary<Player, SimpleDictionary<Point, DirectionVisualizerComponent>> customDirectionVisualizers = new();

        /// <summary>
        /// Brings the actor's custom arrows in line with from. Example: existing arrows for {A,B}
        /// and from = [B,C] hide and drop A, spawn C, then redraw B and C toward to. Keys are
        /// collected first and removed afterwards so that removing does not shift the indices being
        /// iterated.
        /// </summary>
        public void ShowArrow(Player actor, List<Point> from, Vector2 to, DirectionVisualizerComponent.ArrowMode arrowMode, bool hideImmediately = false) {
            tempDirectionVisualizers.Clear();

            SimpleDictionary<Point, DirectionVisualizerComponent> directionVisualizers = null;
            if (this.customDirectionVisualizers.TryGetValue(actor, out directionVisualizers) == false || directionVisualizers == null) {
                directionVisualizers = new SimpleDictionary<Point, DirectionVisualizerComponent>();
                this.customDirectionVisualizers[actor] = directionVisualizers;
            }

            for (int i = 0; i < directionVisualizers.Count; ++i) {
                Point p = directionVisualizers.GetKeyAt(i);
                if (from.Contains(p) == false)
                    tempDirectionVisualizers.Add(p);
            }

            // Entries are found by key and removed by position, after the arrow's hide has
            // started.
            for (int i = 0; i < tempDirectionVisualizers.Count; ++i) {
                int index = directionVisualizers.IndexOf(tempDirectionVisualizers[i]);
                var test = directionVisualizers.GetValueAt(index);
                test.HideArrow(hideImmediately);
                directionVisualizers.RemoveAt(index);
            }

            tempDirectionVisualizers.Clear();

            for (int i = 0; i < from.Count; ++i) {
                Point p = from[i];
                if (directionVisualizers.ContainsKey(p) == true) continue;

                tempDirectionVisualizers.Add(p);
            }

            for (int i = 0; i < tempDirectionVisualizers.Count; ++i) {
                directionVisualizers[tempDirectionVisualizers[i]] = this.SpawnArrow();
            }

            // Every remaining arrow, old or new, is redrawn at once toward the latest target.
            for (int i = 0; i < directionVisualizers.Count; ++i) {
                Point p = directionVisualizers.GetKeyAt(i);
                var ArrowComponent = directionVisualizers.GetValueAt(i);
                ArrowComponent.ShowArrow(actor, p.GetPosition(), to, true, arrowMode);
            }

            tempDirectionVisualizers.Clear();
        }

        /// <summary>
        /// Hides every custom arrow of the actor and empties its map. A missing or null map is
        /// replaced by an empty one first, so afterwards the actor always has an entry.
        /// </summary>
        public void HideCustomArrows(Player actor, bool immediately = false) {
            SimpleDictionary<Point, DirectionVisualizerComponent> directionVisualizers = null;
            if (this.customDirectionVisualizers.TryGetValue(actor, out directionVisualizers) == false || directionVisualizers == null) {
                directionVisualizers = new SimpleDictionary<Point, DirectionVisualizerComponent>();
                this.customDirectionVisualizers[actor] = directionVisualizers;
            }

            for (int i = 0; i < directionVisualizers.Count; ++i) {
                directionVisualizers.GetValueAt(i).HideArrow(immediately);
            }
            directionVisualizers.Clear();
        }

        /// <summary>
        /// Aligns the actor's multi-source arrows with a new target. Arrows stored under other
        /// targets are hidden through HideArrow(actor, p, false), and the map for to is created if
        /// needed. Stored sources no longer in from are hidden through the four-argument HideArrow,
        /// and arrows are spawned for sources not yet stored, skipping to itself.
        /// </summary>
        public void ShowArrow(Player actor, IEnumerable<Point> from, Point to, bool immediately, DirectionVisualizerComponent.ArrowMode arrowMode) {
            SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>> visualizers;
            if (this.directionVisualizers.TryGetValue(actor, out visualizers) == false || visualizers == null) {
                visualizers = new SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>>();
                this.directionVisualizers[actor] = visualizers;
            }

            for (int i = 0; i < visualizers.Count; ++i) {
                Point p = visualizers.GetKeyAt(i);
                if (p != to) tempDirectionVisualizers.Add(p);
            }

            for (int i = 0; i < tempDirectionVisualizers.Count; ++i) {
                this.HideArrow(actor, tempDirectionVisualizers[i], false);
            }

            tempDirectionVisualizers.Clear();

            if (visualizers.ContainsKey(to) == false) {
                visualizers[to] = new SimpleDictionary<Point, DirectionVisualizerComponent>();
            }
            var visualizersByPoint = visualizers[to];

            // Sources are collected before removal because the four-argument HideArrow removes
            // entries from the dictionaries.
            foreach (var p in visualizersByPoint.Keys) {
                if (from.Contains(p) == false) tempDirectionVisualizers.Add(p);
            }

            for (int i = 0; i < tempDirectionVisualizers.Count; ++i) {
                this.HideArrow(actor, tempDirectionVisualizers[i], to, true);
            }

            tempDirectionVisualizers.Clear();

            foreach (var p in from) {
                if (p == to || visualizersByPoint.Keys.Contains(p) == true) continue;

                var visualizerComponent = this.SpawnArrow();
                visualizerComponent.ShowArrow(actor, p, to, immediately, arrowMode);

                visualizersByPoint[p] = visualizerComponent;
            }
        }

        /// <summary>
        /// Redraws the actor's single arrow only when the pair changed: the same from/to pair
        /// already shown returns early, which keeps a continuous drag from restarting the arrow
        /// every frame.
        /// </summary>
        public void ShowArrow(Player actor, Point from, Point to, bool immediately, DirectionVisualizerComponent.ArrowMode arrowMode) {
            if (from == to) return;

            DirectionVisualizerComponent visualizer = null;
            this.currentDirectionVisualizers.TryGetValue(actor, out visualizer);

            if (visualizer != null && visualizer.pointTo == to && visualizer.pointFrom == from) return;
            if (visualizer == null) {
                visualizer = this.SpawnArrow();
                this.currentDirectionVisualizers[actor] = visualizer;
            }

            visualizer.ShowArrow(actor, from, to, immediately, arrowMode);
        }

        /// <summary>
        /// Takes an arrow from the template's pool, copies the template's settings onto it and
        /// clears its owner before returning it.
        /// </summary>
        public DirectionVisualizerComponent SpawnArrow() {
            var instance = this.directionVisualizerSource.Spawn();
            instance.InitFromSource(this.directionVisualizerSource);
            instance.owner = null;

            return instance;
        }

        /// <summary>
        /// Animated form of HideArrow(actor, immediately).
        /// </summary>
        public void HideArrow(Player actor) {
            this.HideArrow(actor, false);
        }

        /// <summary>
        /// Hides every arrow nested in the map and then clears the outer map; the inner maps stay
        /// referenced only by whoever still holds them.
        /// </summary>
        private void HideArrowsByDictionary(SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>> visualizers, bool immediately) {
            for (int i = 0; i < visualizers.Count; ++i) {
                var visualizersByPoint = visualizers.GetValueAt(i);
                for (int j = 0; j < visualizersByPoint.Count; ++j) {
                    visualizersByPoint.GetValueAt(j).HideArrow(immediately);
                }
            }
            visualizers.Clear();
        }

        /// <summary>
        /// Custom arrows of the actor are always hidden first. A null actor then hides the single
        /// and multi-source arrows of all players and empties both dictionaries; otherwise only
        /// this actor's entries are hidden and removed.
        /// </summary>
        public void HideArrow(Player actor, bool immediately) {
            this.HideCustomArrows(actor, immediately);

            if (actor == null) {
                for (int i = 0; i < this.currentDirectionVisualizers.Count; ++i) {
                    var directionVisualizer = this.currentDirectionVisualizers.GetValueAt(i);
                    directionVisualizer.HideArrow(immediately);
                }

                for (int i = 0; i < this.directionVisualizers.Count; ++i) {
                    var visualizers = this.directionVisualizers.GetValueAt(i);
                    this.HideArrowsByDictionary(visualizers, immediately);
                }
                this.directionVisualizers.Clear();

                this.currentDirectionVisualizers.Clear();
            }
            else {
                SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>> visualizers = null;
                if (this.directionVisualizers.TryGetValue(actor, out visualizers) == true
                    && visualizers != null) {

                    this.HideArrowsByDictionary(visualizers, immediately);

                    this.directionVisualizers.Remove(actor);
                }

                DirectionVisualizerComponent directionVisualizer = null;
                if (this.currentDirectionVisualizers.TryGetValue(actor, out directionVisualizer) == true && directionVisualizer != null) {
                    directionVisualizer.HideArrow(immediately);
                    this.currentDirectionVisualizers.Remove(actor);
                }
            }
        }

        /// <summary>
        /// Hides every multi-source arrow of the actor and removes the actor's entry, whatever
        /// target is given.
        /// </summary>
        public void HideArrow(Player actor, Point to, bool immediately) {
            SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>> visualizers = null;
            if (this.directionVisualizers.TryGetValue(actor, out visualizers) == false || visualizers == null) return;
            this.HideArrowsByDictionary(visualizers, immediately);

            this.directionVisualizers.Remove(actor);
        }

        /// <summary>
        /// Looks up the outer map with the first point argument and the inner map with the second,
        /// then hides and removes that single arrow. It returns silently if any level is missing.
        /// </summary>
        public void HideArrow(Player actor, Point from, Point to, bool immediately) {
            SimpleDictionary<Point, SimpleDictionary<Point, DirectionVisualizerComponent>> visualizers = null;
            if (this.directionVisualizers.TryGetValue(actor, out visualizers) == false || visualizers == null) return;

            SimpleDictionary<Point, DirectionVisualizerComponent> visualizersByPoint = null;
            if (visualizers.TryGetValue(from, out visualizersByPoint) == false || visualizersByPoint == null) return;

            DirectionVisualizerComponent directionVisualizer = null;
            if (visualizersByPoint.TryGetValue(to, out directionVisualizer) == false || directionVisualizer == null) return;
            directionVisualizer.HideArrow(immediately);

            visualizersByPoint.Remove(to);
        }

        /// <summary>
        /// Fire-and-forget animated arrow: the spawned instance is not stored in any dictionary, so
        /// HideArrow does not reach it. Arrows to the graveyard, or between two points of the same
        /// cave, are skipped.
        /// </summary>
        public void ShowArrowAnimation(Player actor, Point from, Point to) {
            if (from == to) return;

            var fromPoint = from.info as PointInfo;
            var toPoint = to.info as PointInfo;
            if (toPoint.baseModule.type == PointInfo.Type.Graveyard) return;
            if (fromPoint != null && toPoint != null && fromPoint.cave != null && fromPoint.cave == toPoint.cave) return;

            var directionVisualizer = this.SpawnArrow();
            directionVisualizer.ShowArrowAnimated(actor, from, to, null);
        }

        /// <summary>
        /// Selection template taken from root in Init; every selector and per-object marker is
        /// spawned from it.
        /// </summary>
        [NonSerialized] private SelectionComponent selectionSource;
        /// <summary>
        /// Replaces the actor's selector: any existing one is unloaded and recycled, then a fresh
        /// one is spawned, placed like root.selection, and starts blinking and rotating before it
        /// is stored.
        /// </summary>
        private SelectionComponent CreateSingleSelector(Player actor) {
            SelectionComponent selection = null;
            if (selections.TryGetValue(actor, out selection) && selection != null) {
                selection.Unload();
                selection.Recycle();
            }
            selection = selectionSource.Spawn();
            selection.SetTransformAs(root.selection);
            selection.StartBlink();
            selection.StartRotation();

            selections[actor] = selection;
            return selection;
        }

        /// <summary>
        /// Creates a selector for each local player that is not a bot; remote players and bots are
        /// skipped.
        /// </summary>
        private void CreateSingleSelector() {
            var players = this.battle.players.allPlayers;
            if (players == null) return;
            for (int i = 0; i < players.Length; i++) {
                var actor = players[i];
                if (actor.isLocalNotBot == false) continue;
                this.CreateSingleSelector(players[i]);
            }
        }

        /// <summary>
        /// Returns true when the actor already has a selector. With none, a null origin gives
        /// false; otherwise a selector is placed at the origin. The result is true even if
        /// SetSelectorPosition skipped a touch player.
        /// </summary>
        public bool CheckAndCreateSelector(Player actor, PointInfo originPoint) {
            SelectionComponent selection = null;
            if (selections.TryGetValue(actor, out selection) && selection == null) {

            }
            if (selection != null) return true;
            if (originPoint == null) return false;

            this.SetSelectorPosition(actor, originPoint.GetPosition());
            return true;
        }

        /// <summary>
        /// Expects a selector to already exist for the actor.
        /// </summary>
        public Vector2 GetSelectionPosition(Player actor) {
            return selections[actor].transform.position;
        }

        /// <summary>
        /// With create false this only looks the selector up, returning null when there is none
        /// instead of spawning one.
        /// </summary>
        private SelectionComponent GetOrCreateSelectorForPlayer(Player actor, bool create = true) {
            SelectionComponent selection = null;
            if (this.selections.TryGetValue(actor, out selection) == false || selection == null) {
                if (create == false) return null;
                selection = CreateSingleSelector(actor);
            }

            return selection;
        }

        /// <summary>
        /// Scratch list of selectors to keep visible while the other markers are hidden.
        /// </summary>
        private readonly List<SelectionComponent> excludeSelectionComponents = new();

        /// <summary>
        /// Moves the actor's selector to a position. Any per-object markers are hidden first,
        /// sparing the selector itself. A missing selector is created with a fade and bounce-in,
        /// and an inactive one is shown again; the position is applied last in every case.
        /// </summary>
        public void SetSelectorPosition(Player actor, Vector2 position) {
            if (this.NeedInSelector(actor) == false) return;

            {
                SimpleDictionary<SceneObject, SelectionComponent> map = null;
                if (this.currentSelectedObjects.TryGetValue(actor, out map) == false || map == null) {
                    map = new SimpleDictionary<SceneObject, SelectionComponent>();
                    this.currentSelectedObjects[actor] = map;
                }

                SelectionComponent selection = null;
                this.selections.TryGetValue(actor, out selection);

                if (map.Count > 0) {
                    this.excludeSelectionComponents.Clear();
                    if (selection != null) this.excludeSelectionComponents.Add(selection);
                    this.HideSelector(actor, null, this.excludeSelectionComponents);
                    this.excludeSelectionComponents.Clear();
                }

                if (selection == null) {

                    selection = this.CreateSingleSelector(actor);

                    selection.rectTransform.anchoredPosition = position;

                    selection.gameObject.SetActive(true);
                    TweenerGlobal.instance.addTweenAlpha(selection.canvasGroup, 0.5f, 1f);
                    TweenerGlobal.instance.addTweenScaleXY(selection.rectTransform, 0.5f, Vector3.one * selection.scale).ease(ME.Ease.OutBounce);
                    selection.SetColor(actor.GetSelectionColor());

                    this.ShowSelector(actor, position);
                } else {
                    if (selection.gameObject.activeSelf == false) {
                        this.ShowSelector(actor, position);
                    }
                }

                selection.rectTransform.anchoredPosition = position;
            }
        }

        /// <summary>
        /// Shows the free-standing selector at a position and returns it, or returns null for touch
        /// players. Per-object markers are hidden first. onComplete is invoked straight away, not
        /// when the fade tween ends. The tween is tagged with the selector and the battle so it can
        /// be removed by tag.
        /// </summary>
        public SelectionComponent ShowSelector(Player actor, Vector2 pos, System.Action onComplete = null) {
            if (this.NeedInSelector(actor) == false) return null;

            this.HideSelector(actor, null);
            SelectionComponent selection = this.GetOrCreateSelectorForPlayer(actor);
            selection.rectTransform.anchoredPosition = pos;
            selection.gameObject.SetActive(true);
            TweenerGlobal.instance.addTweenAlpha(selection.canvasGroup, 0.5f, 1f).tag(selection, Battle.current);
            if (onComplete != null) {
                onComplete.Invoke();
            }
            selection.SetColor(actor.GetSelectionColor());
            selection.StartRotation();
            return selection;
        }

        /// <summary>
        /// Per player, the selection marker attached to each selected scene object.
        /// </summary>
        private readonly SimpleDictionary<Player, SimpleDictionary<SceneObject, SelectionComponent>> currentSelectedObjects = new();

        /// <summary>
        /// An object already tracked only gets its callback. Otherwise the selector is shown at the
        /// object and recorded as its marker; ShowSelector first clears the actor's markers, so the
        /// map then holds only this object.
        /// </summary>
        public void ShowSelector(Player actor, SceneObject obj, Action<SceneObject> onComplete = null) {
            SimpleDictionary<SceneObject, SelectionComponent> map = null;
            if (this.currentSelectedObjects.TryGetValue(actor, out map) == false || map == null) {
                map = new SimpleDictionary<SceneObject, SelectionComponent>();
                this.currentSelectedObjects[actor] = map;
            }

            if (map.ContainsKey(obj) == true) {
                if (onComplete != null) {
                    onComplete.Invoke(obj);
                }
                return;
            }

            SelectionComponent selection = this.ShowSelector(actor, obj.GetPosition(), () => {
                if (onComplete != null) {
                    onComplete.Invoke(obj);
                }
            });

            if (selection == null) return;
            map[obj] = selection;
        }

        /// <summary>
        /// Per-object markers are hidden first, then the free-standing selector.
        /// </summary>
        public void HideSelector(Player actor, bool immediately = false) {
            this.HideSelector(actor, null);
            this.HideSingleSelector(actor, immediately);
        }

        /// <summary>
        /// Never creates a selector, and a missing or already inactive one is left alone. When
        /// immediate, the selector is scaled to zero and deactivated. Otherwise running tweens on
        /// it are removed, and it fades and shrinks, deactivating on completion only if the Unity
        /// object still exists.
        /// </summary>
        public void HideSingleSelector(Player actor, bool immediately = false) {
            var selection = this.GetOrCreateSelectorForPlayer(actor, false);
            if (selection == null || selection.gameObject == null || selection.gameObject.activeSelf == false) return;

            if (immediately == true) {
                selection.rectTransform.localScale = new Vector3(0f, 0f, 1f);
                selection.gameObject.SetActive(false);
            } else {

                TweenerGlobal.instance.removeTweens(selection);

                TweenerGlobal.instance.addTweenAlpha(selection.canvasGroup, 0.5f, 0f).tag(selection, Battle.current);
                TweenerGlobal.instance.addTweenScaleXY(selection.rectTransform, 0.5f, Vector3.zero)
                                      .tag(selection, Battle.current)
                                      .ease(ME.Ease.OutBounce)
                                      .onComplete(() => {
                                          if (selection && selection.gameObject)
                                              selection.gameObject.SetActive(false);
                                      });
            }
        }

        /// <summary>
        /// Makes the actor's markers match objects. A selector that is not one of the markers is
        /// hidden immediately, even for touch players, before the touch check returns. Markers of
        /// objects no longer listed are hidden, and new objects get markers coloured by their
        /// owner's selection colour.
        /// </summary>
        public void ShowSelector(Player actor, List<SceneObject> objects) {
            SimpleDictionary<SceneObject, SelectionComponent> map = null;
            if (this.currentSelectedObjects.TryGetValue(actor, out map) == false || map == null) {
                map = new SimpleDictionary<SceneObject, SelectionComponent>();
                this.currentSelectedObjects[actor] = map;
            }

            var selection = this.GetOrCreateSelectorForPlayer(actor, false);
            if (map.Values.Contains(selection) == false) {
                this.HideSingleSelector(actor, true);
            }

            this.tmpObjectsToHide.Clear();

            if (this.NeedInSelector(actor) == false) return;

            foreach (var key in map.Keys) {
                if (objects.Contains(key) == false) {
                    this.tmpObjectsToHide.Add(key);
                }
            }

            this.HideSelector(actor, this.tmpObjectsToHide);

            this.tmpObjectsToShow.Clear();
            for (int i = 0; i < objects.Count; ++i) {
                var nextObject = objects[i];
                if (map.ContainsKey(nextObject) == false) {
                    this.tmpObjectsToShow.Add(nextObject);
                }
            }

            for (int i = 0; i < this.tmpObjectsToShow.Count; ++i) {
                var nextObject = this.tmpObjectsToShow[i];
                var instance = this.InvalidateSelection(actor, nextObject);

                instance.SetColor(nextObject.info.GetOwner().GetSelectionColor());
                instance.rectTransform.anchoredPosition = nextObject.GetPosition();
                instance.Show();
            }

            this.tmpObjectsToShow.Clear();
        }

        /// <summary>
        /// The three scratch lists are shared by every call, so these methods are not reentrant.
        /// </summary>
        private readonly List<SceneObject> tmpObjectsToHide = new();
        private readonly List<SceneObject> tmpObjectsToShow = new();
        private readonly List<Point> tmpPointsFrom = new();

        /// <summary>
        /// A null list hides every marker of the actor except those in exclude and then clears the
        /// map, so excluded markers stay visible but are no longer tracked. Given a list, only
        /// those objects' existing markers are hidden and removed. Each marker is recycled only
        /// after its hide animation finishes.
        /// </summary>
        public void HideSelector(Player actor, List<SceneObject> objects, List<SelectionComponent> exclude = null) {
            SimpleDictionary<SceneObject, SelectionComponent> map = null;
            this.currentSelectedObjects.TryGetValue(actor, out map);

            if (objects == null) {
                if (map == null) return;

                for (int i = 0; i < map.Count; ++i) {
                    var item = map.GetValueAt(i);
                    if (exclude != null && exclude.Contains(item)) continue;
                    item.Hide(() => {
                        item.Recycle();
                    });
                }

                map.Clear();

                return;
            }

            for (int i = 0; i < objects.Count; ++i) {
                var nextObject = objects[i];
                var instance = this.InvalidateSelection(actor, nextObject, createNew: false);
                if (instance == null) continue;

                instance.Hide(() => {
                    instance.Recycle();
                });

                if (map != null) map.Remove(nextObject);
            }
        }

        /// <summary>
        /// Returns the actor's marker for obj, spawning one that is centred on the template and
        /// starts blinking and rotating around obj when createNew is true. It returns null for
        /// touch players, or when there is no marker and createNew is false.
        /// </summary>
        private SelectionComponent InvalidateSelection(Player actor, SceneObject obj, bool createNew = true) {
            if (this.NeedInSelector(actor) == false) return null;

            SelectionComponent instance;
            SimpleDictionary<SceneObject, SelectionComponent> map = null;

            if (this.currentSelectedObjects.TryGetValue(actor, out map) == false || map == null) {
                map = new SimpleDictionary<SceneObject, SelectionComponent>();
            }

            if (map.TryGetValue(obj, out instance) == false) {
                if (createNew == true) {
                    instance = this.selectionSource.Spawn();
                    instance.SetTransformAs(this.selectionSource);
                    instance.StartBlink();
                    instance.StartRotation(obj);
                    map[obj] = instance;
                }
            }

            return instance;
        }
        #endregion

        #region Auto Aim
        /// <summary>
        /// A negative maxRadius means no limit. The predicate is evaluated only for points closer
        /// than the current best. Example: maxRadius 2 gives a limit of 4, so a point at distance
        /// 1.5 (squared 2.25) qualifies. Returns null when no in-map point qualifies.
        /// </summary>
        public PointInfo GetNearestPointInfo(Vector2 position, float maxRadius, Func<PointInfo, bool> predicate = null) {
            float maxRadiusSquare = maxRadius >= 0f ? maxRadius * maxRadius : -1;

            PointInfo result = null;
            float bestSqrMagnitude = float.MaxValue;
            foreach (var p in this.points) {
                float sqrMagnitude = (p.baseModule.GetPosition() - position).sqrMagnitude;
                if (sqrMagnitude < bestSqrMagnitude && (maxRadiusSquare < 0f || sqrMagnitude <= maxRadiusSquare)) {
                    if (predicate == null || predicate.Invoke(p) == true) {
                        bestSqrMagnitude = sqrMagnitude;
                        result = p;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same search but with the predicate applied before the distance test; positions come from
        /// each point's baseModule.
        /// </summary>
        public PointInfo GetNearestPointInfo(Vector2 position, float maxRadius, List<PointInfo> allOtherPoints, Func<PointInfo, bool> predicate = null) {
            float maxRadiusSquare = maxRadius >= 0f ? maxRadius * maxRadius : -1;

            PointInfo result = null;
            float bestSqrMagnitude = float.MaxValue;
            for (int i = 0; i < this.points.Count; ++i) {
                PointInfo p = this.points[i];
                if (predicate != null && predicate.Invoke(p) == false) continue;

                float sqrMagnitude = (p.baseModule.GetPosition() - position).sqrMagnitude;
                if (sqrMagnitude < bestSqrMagnitude && (maxRadiusSquare < 0f || sqrMagnitude <= maxRadiusSquare)) {
                    bestSqrMagnitude = sqrMagnitude;
                    result = p;
                }
            }

            return result;
        }

        /// <summary>
        /// Lazy LINQ query over in-map points, run again on each enumeration, so changes to points
        /// or to the input parameters show up in later passes.
        /// </summary>
        public IEnumerable<Point> GetPointsInRect(Rect rect, Func<Point, bool> predicate = null) {
            IEnumerable<Point> list = this.points.Where(x => IsPointInRect(rect, x)).Select(x => x.viewController);
            return predicate != null ? list.Where(predicate) : list;
        }

        /// <summary>
        /// When the centre lies within the rectangle's x-span or y-span, the test uses the
        /// rectangle grown by the radius on each side; otherwise it checks whether any corner is
        /// within the radius. Example: rect (0,0)-(10,10) with radius 1: centre (10.5,5) is inside
        /// the grown rect, so true; centre (11,11) is 1.41 from corner (10,10), so false.
        /// </summary>
        public static bool IsCircleAndRectIntersecting(Vector2 circlePosition, float radius, Rect rect) {
            if ((circlePosition.x >= rect.xMin && circlePosition.x <= rect.xMax) || (circlePosition.y >= rect.yMin && circlePosition.y <= rect.yMax)) {
                var r = new Rect();
                r.size = (rect.size + new Vector2(2 * radius, 2 * radius));
                r.center = rect.center;
                return r.Contains(circlePosition);
            }

            aabbTestPoints[0] = new Vector2(rect.xMin, rect.yMin);
            aabbTestPoints[1] = new Vector2(rect.xMin, rect.yMax);
            aabbTestPoints[2] = new Vector2(rect.xMax, rect.yMin);
            aabbTestPoints[3] = new Vector2(rect.xMax, rect.yMax);
            float radiusSqr = radius * radius;
            for (int i = 0; i < aabbTestPoints.Length; i++) {
                var distSqr = (circlePosition - aabbTestPoints[i]).sqrMagnitude;
                if (distSqr <= radiusSqr) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The click circle is shifted down by pointClickShifting and uses clickNearestThreshold as
        /// its radius, both read from the battle's input parameters on every call.
        /// </summary>
        public bool IsPointInRect(Rect rect, PointInfo point) {
            {
                var position = point.GetPosition();
                float radius = battle.parameters.input.clickNearestThreshold;
                float positionYAdd = battle.parameters.input.pointClickShifting;
                position -= new Vector2(0f, positionYAdd);
                return IsCircleAndRectIntersecting(position, radius, rect);
            }
        }

        /// <summary>
        /// Like GetNearestPointInfo, but measures from each point's view position and passes the
        /// view to the predicate.
        /// </summary>
        public Point GetNearestPoint(Vector2 position, float maxRadius, Func<SceneObject, bool> predicate = null) {
            float maxRadiusSquare = maxRadius >= 0f ? maxRadius * maxRadius : -1;

            Point result = null;
            float bestSqrMagnitude = float.MaxValue;
            for (int i = 0; i < this.points.Count; ++i) {
                PointInfo p = this.points[i];
                float sqrMagnitude = (p.viewController.GetPosition() - position).sqrMagnitude;
                if (sqrMagnitude < bestSqrMagnitude && (maxRadiusSquare < 0f || sqrMagnitude <= maxRadiusSquare)) {
                    if (predicate == null || predicate.Invoke(p.viewController) == true) {
                        bestSqrMagnitude = sqrMagnitude;
                        result = p.viewController;
                    }
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Each in-map point counts as its floored value or 100, whichever is larger, and the total
        /// is doubled. Example: values 40 and 250.9 give 100 + 250 = 350 and a result of 700.
        /// </summary>
        public int GetPointsLimit() {
            int maxUnits2 = 0;
            foreach (var p in this.points) {
                var maxUnits = Mathf.FloorToInt(p.GetValue());
                maxUnits2 += 100 <= maxUnits ? maxUnits : 100;
            }
            return 2 * maxUnits2;
        }

        public bool IsAnyPoint(Func<PointInfo, bool> predicate) {
            return this.points.Any(predicate);
        }

        /// <summary>
        /// A null predicate returns the list count without enumerating.
        /// </summary>
        public int GetPointsCount(Func<PointInfo, bool> predicate = null) {
            if (predicate == null) return this.points.Count;
            return this.points.Count(predicate);
        }

        /// <summary>
        /// Without a predicate this returns the live list, which later type changes alter; with one
        /// it returns a new filtered copy.
        /// </summary>
        public List<PointInfo> GetTowers(Func<PointInfo, bool> predicate = null) {
            if (predicate == null) return this.towers;
            return towers.Where(predicate).ToList();
        }

        /// <summary>
        /// Same contract as GetTowers: the live list, or a filtered copy.
        /// </summary>
        public List<PointInfo> GetSmithies(Func<PointInfo, bool> predicate = null) {
            if (predicate == null) return this.smithies;
            return smithies.Where(predicate).ToList();
        }

        /// <summary>
        /// Returns the live list, or a lazy filter over it.
        /// </summary>
        public IEnumerable<PointInfo> GetFilteredPoints(Func<PointInfo, bool> predicate = null) {
            if (predicate == null) return this.points;
            return this.points.Where(predicate);
        }

        /// <summary>
        /// The shared counter starts at 2 and each loader decrements it once, so callback runs
        /// exactly once, after the second finishes; callback must be non-null.
        /// </summary>
        public void LoadMap(MW2.Database.MapBaseInfo map, Action callback) {
            int counter = 2;
            Action onLoadSubObjectComplete = () => {
                counter--;
                if (counter == 0) {
                    callback.Invoke();
                }
            };

            this.LoadPoints(map.GetPoints(), onLoadSubObjectComplete);
            this.LoadDestructibleObjects(map.GetDestructibleObjects(), onLoadSubObjectComplete);
        }

        /// <summary>
        /// Runs the point loader as an ME coroutine; callback fires at its end.
        /// </summary>
        private void LoadPoints(List<MapPointsModule.PointInfo> points, System.Action callback) {
            Coroutines.Run(this.LoadPoints_YIELD(points, callback));
        }

        private void LoadDestructibleObjects(List<MapDestructibleObjectsModule.DestructibleObjectInfo> objects, System.Action callback) {
            Coroutines.Run(this.LoadDestructibleObjects_YIELD(objects, callback));
        }

        /// <summary>
        /// Loads destructible objects in four passes: recycle the previous ones, collect one
        /// building description per object type, wait for each description to load, then spawn and
        /// register an instance per object. The LongrunTimer yields a frame whenever the step has
        /// run long enough, so loading is spread over frames.
        /// </summary>
        private System.Collections.Generic.IEnumerator<byte> LoadDestructibleObjects_YIELD(List<MapDestructibleObjectsModule.DestructibleObjectInfo> objects, System.Action callback) {
            var lr = new ME.LongrunTimer(canPause: true);

            var root = this.root.layers.points;

            var source = DatabaseManager.GetSource<DestructibleObject>(db => db.destructibleObjectSource);
            foreach (var dObject in destructibleObjects) {
                var viewController = dObject.viewController;
                this.root.UnregisterSubComponent(viewController);
                viewController.Recycle();
                if (lr.ShouldPause()) {
                    yield return 0;
                    lr.Reset();
                }
            }

            destructibleObjects.Clear();

            // Sizes the battle state's destructible-object storage to the map's full object count.
            battle.currentState.destructibleObjects.Allocate(objects.Count);

            var destructionBuildingsInfo = new Dictionary<DestructibleObjectInfo.Type, Database.DestructionObjectBuildingInfo>();
            for (int i = 0; i < objects.Count; i++) {
                var info = objects[i];
                // One building description is kept per type; types with no matching database entry
                // are left out, and their objects are skipped later.
                if (destructionBuildingsInfo.ContainsKey(info.objectType)) {
                    continue;
                }

                var destructionObjectBuildingInfo = DatabaseManager.GetFilteredFirst<MW2.Database.DestructionObjectBuildingInfo>(x => x.type == info.objectType);
                if (destructionObjectBuildingInfo == null) {
                    continue;
                }

                destructionBuildingsInfo[info.objectType] = destructionObjectBuildingInfo;
                if (lr.ShouldPause()) {
                    yield return 0;
                    lr.Reset();
                }
            }

            foreach (var entry in destructionBuildingsInfo.Values) {
                bool loaded = false;
                // Waits until the description reports loaded; if OnLoad calls back synchronously
                // the loop ends at once, and otherwise it yields whenever the timer asks.
                entry.OnLoad(() => loaded = true);
                while (!loaded) {
                    if (lr.ShouldPause()) {
                        yield return 0;
                        lr.Reset();
                    }
                }
            }

            for (int i = 0; i < objects.Count; i++) {
                var info = objects[i];
                Database.DestructionObjectBuildingInfo destructionObjectBuildingInfo;
                if (!destructionBuildingsInfo.TryGetValue(info.objectType, out destructionObjectBuildingInfo) || destructionObjectBuildingInfo == null) {
                    continue;
                }

                var instance = source.Spawn();
                instance.SetParent(root, false, resetTransform: true);
                instance.SetTransformAs();

                // The object keeps its map index i, so indices follow map order even when skipped
                // types leave gaps.
                var dObject = new MW2.Gameplay.Modules.DestructibleObjects.DestructibleObjectInfo(i, instance, info, destructionObjectBuildingInfo);
                this.root.RegisterSubComponent(instance);
                destructibleObjects.Add(dObject);

                LoadingCompleteIteration();

                if (lr.ShouldPause()) {
                    yield return 0;
                    lr.Reset();
                }
            }

            callback();
        }

        /// <summary>
        /// Two loading steps per map point, matching the spawn pass and the init pass of
        /// LoadPoints_YIELD.
        /// </summary>
        public override int GetLoadingFrames() {
            return battle.map.GetPoints().Count * 2;
        }

        /// <summary>
        /// Loads points: recycles the old ones, allocates state, builds cave groups, spawns a
        /// PointInfo per map entry and sorts it into in-map or outmap, initialises and
        /// network-registers the in-map points, marks coop allies and initialises outmap points. It
        /// yields only once, at the end, so all this work runs in a single step.
        /// </summary>
        private System.Collections.Generic.IEnumerator<byte> LoadPoints_YIELD(List<MapPointsModule.PointInfo> mapPoints, System.Action callback) {

            var root = this.root.layers.points;

            var source = DatabaseManager.GetSource<Point>(db => db.pointSource);
            foreach (var point in this.points) {
                this.root.UnregisterSubComponent(point.viewController);
                point.viewController.hud.RecyclePrepare();
                point.viewController.hud.Recycle();
                point.viewController.Recycle();
            }
            this.points.Clear();
            this.outmapPoints.Clear();
            this.towers.Clear();
            this.smithies.Clear();
            // Tower bookkeeping on the battle is cleared together with the local tower list.
            battle.towers.Clean();

            int count = mapPoints.Count;
            battle.currentState.points.Allocate(count);
            int allCount = count * 2;
            this.LoadingRegisterIterations(allCount);

            // Map entries at or past this index, chosen by the AI complexity, become outmap
            // points; a negative value keeps every entry in the map.
            int outmapPointIndex = Battle.current.map.environment.outmapUnits.GetByComplexity(this.battle.matchingParameters.GetAIComplexity()).sourcePointsIndexFrom;
            bool isEditor = Battle.current.HasMode(Battle.Mode.Editor);
            HashSet<int> caveIndexes = new HashSet<int>();
            caves.Clear();
            for (int i = 0; i < mapPoints.Count; ++i) {
                MapPointsModule.PointInfo pointInfo = mapPoints[i];
                // Only entries that start as Cave and have a non-negative group contribute;
                // duplicate ids collapse in the set.
                if (pointInfo.caveGroup < 0 || pointInfo.startType != PointInfo.Type.Cave) continue;
                caveIndexes.Add(pointInfo.caveGroup);
            }
            int capacityForCaves = caveIndexes.Count;
            battle.currentState.points.AllocateCaves(capacityForCaves);

            {
                // Groups get sequential indices in set enumeration order; for example, ids {4, 9}
                // could become CaveGroup(0, 4) and CaveGroup(1, 9).
                int caveIdx = 0;
                foreach (var caveId in caveIndexes) {
                    var caveGroup = new CaveGroup(caveIdx, caveId);
                    caves[caveId] = caveGroup;
                    caveIdx++;
                }
            }

            var mPoints = new List<MapPointsModule.PointInfo>();

            for (int i = 0; i < count; ++i) {

                MapPointsModule.PointInfo mapPointInfo = mapPoints[i];

                var instance = source.Spawn();
                instance.SetParent(root, false, resetTransform: true);
                instance.SetTransformAs();

                var pointInfo = new PointInfo(i, instance, mapPointInfo, this.root.layers.hud);
                if (mapPointInfo.caveGroup >= 0 && pointInfo.baseModule.type == PointInfo.Type.Cave) {
                    pointInfo.SetCave(this.caves[mapPointInfo.caveGroup]);
                }
                if (pointInfo.baseModule.type == PointInfo.Type.Graveyard) {
                    graveyard = pointInfo;
                }
                if (pointInfo.baseModule.type == PointInfo.Type.Tower) {
                    this.towers.Add(pointInfo);
                } else if (pointInfo.baseModule.type == PointInfo.Type.Smithy) {
                    this.smithies.Add(pointInfo);
                }
                // Keeps towers and smithies current when this point's type changes: the new type
                // adds the point once, guarded by Contains, and every other type removes it.
                pointInfo.baseModule.onTypeChanged.AddListener((point, newType) => {
                    if (newType == PointInfo.Type.Tower) {
                        if (this.towers.Contains(point) == false)
                            this.towers.Add(point);
                    } else {
                        this.towers.Remove(point);
                    }

                    if (newType == PointInfo.Type.Smithy) {
                        if (this.smithies.Contains(point) == false) {
                            this.smithies.Add(point);
                        }
                    } else {
                        this.smithies.Remove(point);
                    }
                });

                // The editor keeps all entries as in-map points so they can be edited; outmap
                // points are neither registered as sub-components nor kept in mPoints.
                if (isEditor == false && outmapPointIndex >= 0 && i >= outmapPointIndex) {
                    pointInfo.isOutmap = true;
                    this.outmapPoints.Add(pointInfo);
                } else {
                    this.root.RegisterSubComponent(instance);
                    // mPoints runs parallel to points, so the second pass pairs each PointInfo
                    // with its own map data.
                    mPoints.Add(mapPointInfo);
                    this.points.Add(pointInfo);
                }

                this.LoadingCompleteIteration();
            }

            // Init and network registration wait until every point has been spawned and
            // classified.
            for (int i = 0; i < this.points.Count && i < mPoints.Count; ++i) {
                PointInfo pointInfo = this.points[i];
                MapPointsModule.PointInfo mapPointInfo = mPoints[i];
                pointInfo.Init(mapPointInfo, this.root.layers.hud);
                pointInfo.RegisterNetworkObject(NetworkGroup.Points);

                this.LoadingCompleteIteration();
            }

            // In coop, outside spectator mode, a point shows the coop sign when its owner is
            // allied with at least one local human player other than the owner; break stops after
            // the first such player.
            if (this.battle.parameters.common.mode == Database.Map.Mode.COOP && !this.battle.HasMode(Battle.Mode.Spectator)) {
                var playerModule = this.battle.players;
                var localPlayers = playerModule.localPlayers.Where(x => x.isBot == false).ToList();
                for (int i = 0; i < this.points.Count; ++i) {
                    PointInfo pointInfo = this.points[i];
                    for (int j = 0; j < localPlayers.Count; ++j) {
                        var player = localPlayers[j];
                        var owner = pointInfo.GetOwner();
                        if (owner == player)
                            continue;

                        if (playerModule.InAlliance(owner, player) == false)
                            continue;

                        pointInfo.ShowCoopSign();
                        break;
                    }
                }
            }

            for (int i = 0; i < this.outmapPoints.Count; ++i) {
                this.outmapPoints[i].InitOutmap();
            }

            // The single yield lets one frame pass before the completion callback runs.
            yield return 0;

            callback.Invoke();
        }

        /// <summary>
        /// Destructible objects are told of every ownership change. If the old owner's single arrow
        /// starts from this point, the arrow is hidden and that owner's drag is reset, since they
        /// can no longer give orders from it.
        /// </summary>
        public void OnOwnerChanged(PointInfo pointInfo, Player oldOwner, Player newOwner) {
            {
                for (int i = 0; i < destructibleObjects.Count; i++) {
                    destructibleObjects[i].OnOwnerChanged(pointInfo, oldOwner, newOwner);
                }
            }
            {
                DirectionVisualizerComponent directionVisualizer = null;
                if (this.currentDirectionVisualizers.TryGetValue(oldOwner, out directionVisualizer) == true && directionVisualizer != null) {
                    if (directionVisualizer.pointFrom == pointInfo.viewController) {
                        this.HideArrow(oldOwner);
                        this.battle.input.ResetDrag(oldOwner, pointInfo.viewController);
                    }
                }
            }
        }

        /// <summary>
        /// The base restart runs first. Towers are cleared on the battle, in-map points and
        /// destructible objects are reset, all arrows are hidden immediately, and each player's
        /// custom arrows are then hidden with animation. Outmap points are not restarted.
        /// </summary>
        public override void OnRestart() {
            base.OnRestart();

            this.battle.towers.Clean();
            this.OnRestartPoints();
            this.HideArrow(null, true);
            var players = Battle.current.players.allPlayers;
            for (int i = 0; i < players.Length; ++i) {
                this.HideCustomArrows(players[i]);
            }
        }

        private void OnRestartPoints() {
            for (int i = 0; i < this.points.Count; ++i) {
                var pointInfo = this.points[i];
                pointInfo.OnRestart();
            }
            for (int i = 0; i < this.destructibleObjects.Count; ++i) {
                var destructibleObject = this.destructibleObjects[i];
                destructibleObject.Reset();
            }
        }

        /// <summary>
        /// Scans the skill's items and their modificators in order and returns the first
        /// PointsPlague, caching it for the item; returns null when there is none.
        /// </summary>
        public PointsPlague GetPlagueInfo(SkillItem skillItem) {
            PointsPlague result = null;
            if (this.plagueData.TryGetValue(skillItem, out result) == true) {
                return result;
            }

            for (int i = 0; i < skillItem.skillData.items.Length; ++i) {
                SkillDataElement item = skillItem.skillData.items[i];
                for (int j = 0; j < item.modificators.Length; ++j) {
                    var mod = item.modificators[j] as PointsPlague;
                    if (mod == null) continue;
                    this.plagueData[skillItem] = mod;
                    return mod;
                }
            }

            return null;
        }

        #region PointsSettings
        /// <summary>
        /// Maps PointInfo.index to its position in points; CreateCache rebuilds it after loading
        /// and OnUnload clears it.
        /// </summary>
        [NonSerialized]
        private Cache pointIndexToArrayIndex = new();

        /// <summary>
        /// Same mapping for outmapPoints, consulted by GetPointInfo only after the in-map lookup
        /// misses.
        /// </summary>
        [NonSerialized]
        private Cache outmapPointIndexToArrayIndex = new();
        #endregion
    }
}
