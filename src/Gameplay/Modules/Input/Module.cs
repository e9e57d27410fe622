/*
 * Routes mouse, keyboard, joystick and touch input from local human players into per-player
 * selection state and gameplay commands. Pointer handlers turn screen positions into coordinates
 * local to the events layer, find the nearest point, update the selection and raise the module's
 * events. RefreshEvents subscribes the module's own forwarders, so drag, drag-end, point up,
 * reset, click and double-click events reach battle.gameplay. OnLoadBegin must run first, because
 * it builds one joystick strategy and one touch handler per local non-bot player. Update and
 * AdvanceTick tick those objects, and OnUnload notifies them, clears selections and nulls the
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Database.Input;
using MW2.Gameplay.Scene;
using MW2.UI.Gameplay.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Point = MW2.Gameplay.Scene.Point;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Modificators;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Managers;
using MW2.UI.Gameplay.Selection;
using Action = System.Action;

namespace MW2.Gameplay.Modules.Input {
    /// <summary>
    /// One instance serves all players. Per-player state is either indexed by Player.index or kept
    /// in dictionaries keyed by Player.
    /// </summary>
    [Serializable]
    public class Module : ModuleBase {

        #region Types

        public class PointEvent : ME.Events.SimpleEvent<Player, Point> { }

        public class PointListEvent : ME.Events.SimpleEvent<Player, List<Point>> { }

        public class PointDragEvent : ME.Events.SimpleEvent<Player, Point, Vector2> { }

        /// <summary>
        /// Payload matches the IEnumerable OnDrag overload: actor, source points, target point (may
        /// be null), arrow display mode and a hide-immediately flag.
        /// </summary>
        public class PointToPointDragEvent : ME.Events.SimpleEvent<Player, IEnumerable<Point>, Point, DirectionVisualizerComponent.ArrowMode, bool> { }

        /// <summary>
        /// Listeners receive actor, source, target, hideArrow and showArrowAnimation, matching the
        /// single-point OnMoveUnits overload that RefreshEvents attaches.
        /// </summary>
        public class PointDragEndEvent : ME.Events.SimpleEvent<Player, Point, Point, bool, bool> { }

        public class MultiPointDragEndEvent : ME.Events.SimpleEvent<Player, IEnumerable<Point>, Point, bool, bool> { }

        /// <summary>
        /// Listeners answer through the callback. OnPointerDown reads the answer right after
        /// Invoke, so a listener must call the callback synchronously for a hidden menu to cancel
        /// the press.
        /// </summary>
        public class TryToHideBuildingMenu : ME.Events.SimpleEvent<Player, System.Action<bool>> { }

        public class PercentChanged : ME.Events.SimpleEvent<Player, float> { }

        public class MouseEvent : ME.Events.SimpleEvent<Player, Vector2> { }

        /// <summary>
        /// Pointer state for one player. The actorData property creates one instance per player
        /// index.
        /// </summary>
        public class ActorData {
            public bool isRectSelection;
            /// <summary>
            /// When true at drag end or click time, OnEndDrag issues a move order from the first
            /// selected point to the point under the release. ResetDrag and that move order both
            /// set it back to false.
            /// </summary>
            public bool dragValid;
            /// <summary>
            /// This flag and the three after it are one-shot. OnPointerDown sets them, and the
            /// handler they block clears them the next time it runs.
            /// </summary>
            public bool cancelPointerUp;
            public bool cancelPointerClick;
            public bool cancelPointerDrag;
            /// <summary>
            /// OnPointerUp clears this flag, and it also clears cancelPointerDrag on every release.
            /// </summary>
            public bool cancelWayDrawing;
            /// <summary>
            /// Last army percent applied through OnPercentChanged. It starts at 0, so the first
            /// change to any non-zero value fires the event.
            /// </summary>
            public float percent;
            public bool mouseScrollLogging;
            public Rect selectionRect;
            /// <summary>
            /// The player's own point pressed with the left button. Ctrl rectangle selection skips
            /// it, and OnPointerUp ignores a release on it, because the press already handled
            /// selection.
            /// </summary>
            public Point mouseDownPoint;
            /// <summary>
            /// The point hit by the previous click. A double click counts only when it lands on
            /// this same point.
            /// </summary>
            public Point lastClickedPoint;
            /// <summary>
            /// Press position in events-layer space, recorded at drag start. It is one corner of
            /// the selection rectangle.
            /// </summary>
            public Vector2 beginPosition;
            /// <summary>
            /// Latest pointer position in events-layer space, written by OnMove and
            /// OnMoveWithoutScreenConversion.
            /// </summary>
            public Vector2 mouseMovePosition;
            /// <summary>
            /// Skill-targeting callbacks installed by WaitForWorldClick. OnMove feeds onMoving, and
            /// CheckForSkill fires onClick once and then clears both.
            /// </summary>
            public Action<Vector2> onMoving;
            public Action<Vector2> onClick;
        }

        #endregion

        #region Events

        /// <summary>
        /// None of the events are serialized. Each is created with the module, and OnUnload sets
        /// every one to null.
        /// </summary>
        [NonSerialized]
        public PercentChanged onPercentChanged = new PercentChanged();

        [NonSerialized]
        public PointEvent onPointSelected = new PointEvent();

        [NonSerialized]
        public PointListEvent onPointsSelected = new PointListEvent();

        [NonSerialized]
        public PointEvent onPointClick = new PointEvent();

        [NonSerialized]
        public PointEvent onPointDoubleClick = new PointEvent();

        [NonSerialized]
        public PointEvent onPointDown = new PointEvent();

        [NonSerialized]
        public PointEvent onPointUp = new PointEvent();

        [NonSerialized]
        public PointEvent onPointReset = new PointEvent();

        [NonSerialized]
        public PointEvent onHideBuildingMenu = new PointEvent();

        [NonSerialized]
        public PointEvent onShowBuildingMenu = new PointEvent();

        [NonSerialized]
        public PointEvent onToggleBuildingMenu = new PointEvent();

        [NonSerialized]
        public TryToHideBuildingMenu onTryToHideBuildingMenu = new TryToHideBuildingMenu();

        [NonSerialized]
        public PointDragEndEvent onDragEnd = new PointDragEndEvent();

        [NonSerialized]
        public MultiPointDragEndEvent onMultiDragEnd = new MultiPointDragEndEvent();

        [NonSerialized]
        public PointDragEvent onDrag = new PointDragEvent();

        [NonSerialized]
        public PointToPointDragEvent onDragToPoint = new PointToPointDragEvent();

        [NonSerialized]
        public MouseEvent onMouseDown = new MouseEvent();

        #endregion

        #region Variables

        /// <summary>
        /// Both arrays are sized to all players and indexed by Player.index. Slots for remote
        /// players and bots stay null, so every loop over them skips nulls.
        /// </summary>
        private JoystickInputStrategyBase[] joysticks;
        private TouchHandler[] touchHandlers;

        /// <summary>
        /// Copy of the selection taken when a ctrl rectangle drag starts. SelectPointsByRect merges
        /// the points inside the rectangle against it.
        /// </summary>
        private readonly ME.SimpleDictionary<Player, List<Point>> _selectedPointsBeforeDrag = new();
        /// <summary>
        /// Current selection per player. Getters return the stored list itself, so callers often
        /// change it in place and then write it back with SetSelectedPoints, which stores a copy.
        /// </summary>
        private readonly ME.SimpleDictionary<Player, List<Point>> _selectedPoints = new();

        /// <summary>
        /// Copy of the selection used to drive the selector display during rectangle and touch
        /// selection.
        /// </summary>
        private readonly ME.SimpleDictionary<Player, List<Point>> _selectedScenePoints = new();

        /// <summary>
        /// Shared by both OnMoveUnits overloads and by all players, so a move order from any player
        /// delays the next one from every player.
        /// </summary>
        private float lastInputMoveUnitsTime;

        /// <summary>
        /// Built on first use by the actorData property and dropped on unload.
        /// </summary>
        private ActorData[] _actorData;
        public Module(Battle battle, GameplayComponent root) : base(battle, root) { }

        #endregion

        #region Basic

        /// <summary>
        /// Arrays take the length of allPlayers, so actor.index can index them directly. Only
        /// players with isLocalNotBot get a joystick strategy and a touch handler.
        /// </summary>
        public override void OnLoadBegin(Action callback) {
            var players = Battle.current.players.allPlayers;
            this.joysticks = new JoystickInputStrategyBase[players.Length];
            this.touchHandlers = new TouchHandler[players.Length];
            for (int index = 0; index < players.Length; ++index) {
                Player actor = players[index];
                if (!actor.isLocalNotBot) {
                    continue;
                }
                this.joysticks[index] = new JoystickInputStrategy1(this, actor);
                this.touchHandlers[index] = new TouchHandler(this, actor);
            }

            base.OnLoadBegin(callback);
        }

        /// <summary>
        /// Pushes each local player's saved army percent, with sound allowed, before subscribing
        /// the forwarders. The event and the sound fire only when the saved value differs from the
        /// starting 0.
        /// </summary>
        public override void OnLoadEnd() {

            foreach (var player in Battle.current.players.localPlayers) {
                this.OnPercentChanged(player, UsersManager.instance.settings.GetArmyPercent(player), noSound: false);
            }

            // Each call adds the listeners again, so this call relies on running once per load.
            this.RefreshEvents();

            base.OnLoadEnd();

        }

        /// <summary>
        /// Keeps the existing joysticks and restarts them, but builds new touch handlers. The saved
        /// percent goes to the HUD through SetUnitsPercent rather than OnPercentChanged.
        /// </summary>
        public override void OnRestart() {
            base.OnRestart();

            for (int i = 0; i < this.joysticks.Length; i++) {
                if (this.joysticks[i] == null) {
                    continue;
                }
                this.joysticks[i].OnRestart();
            }

            var players = Battle.current.players.allPlayers;
            this.touchHandlers = new TouchHandler[players.Length];
            for (int index = 0; index < players.Length; ++index) {
                Player actor = players[index];
                if (!actor.isLocalNotBot) {
                    continue;
                }
                this.SetUnitsPercent(actor, UsersManager.instance.settings.GetArmyPercent(actor));
                this.touchHandlers[index] = new TouchHandler(this, actor);
            }

            // Null actor and point ask every listener to close the building menu.
            this.onHideBuildingMenu.Invoke(null, null);
        }

        public Vector2 GetMouseMovePosition(Player actor) {
            return this.actorData[actor.index].mouseMovePosition;
        }

        public void SetMouseMovePosition(Player actor, Vector2 position) {
            this.actorData[actor.index].mouseMovePosition = position;
        }

        /// <summary>
        /// Enumerable.Repeat only supplies the count. Select then creates a separate ActorData for
        /// each player, so no two players share state.
        /// </summary>
        private ActorData[] actorData {
            get {
                return this._actorData ?? (this._actorData = Enumerable.Repeat<ActorData>(null, Battle.current.players.allPlayers.Length).Select(x => new ActorData()).ToArray());
            }
        }

        /// <summary>
        /// A null actor yields null. Most callers use the result without checking.
        /// </summary>
        public ActorData GetActorData(Player actor) {
            return actor == null == false ? actorData[actor.index] : null;
        }
        /// <summary>
        /// Stores a copy, and a null input becomes an empty list.
        /// </summary>
        private void SetSelectedPointsBeforeDrag(Player actor, IEnumerable<Point> points) {
            _selectedPointsBeforeDrag[actor] = points == null ? new List<Point>() : points.ToList();
        }
        /// <summary>
        /// Returns the stored list itself, or a fresh empty list that is not stored when the player
        /// has none.
        /// </summary>
        private List<Point> GetSelectedPointsBeforeDrag(Player actor) {
            List<Point> points = null;
            _selectedPointsBeforeDrag.TryGetValue(actor, out points);

            return points == null ? new List<Point>() : points;
        }

        public void SetSelectedPoints(Player actor, IEnumerable<Point> points) {
            _selectedPoints[actor] = points == null ? new List<Point>() : points.ToList();
        }
        /// <summary>
        /// Same contract as the before-drag getter. Changes to a returned list persist only when a
        /// stored list was returned or when the list is written back with SetSelectedPoints.
        /// </summary>
        public List<Point> GetSelectedPoints(Player actor) {
            List<Point> points = null;
            _selectedPoints.TryGetValue(actor, out points);

            return points == null ? new List<Point>() : points;
        }
        /// <summary>
        /// The first selected point stands for the "last" point. Returns null when nothing is
        /// selected.
        /// </summary>
        public Point GetLastPoint(Player actor) {
            if (_selectedPoints.TryGetValue(actor, out List<Point> points) == false || points == null || points.Count == 0) {
                return null;
            }

            return points[0];
        }
        /// <summary>
        /// Replaces the whole selection with one point, or with nothing when point is null.
        /// </summary>
        public void SetLastPoint(Player actor, Point point) {
            _selectedPoints[actor] = point != null ? new List<Point>() { point } : new List<Point>();
        }

        public void SetLastPoints(Player actor, IEnumerable<Point> points) {
            _selectedPoints[actor] = points != null ? points.ToList() : new List<Point>();
        }

        private void SetSelectedScenePoints(Player actor, IEnumerable<Point> points) {
            _selectedScenePoints[actor] = points == null ? new List<Point>() : points.ToList();
        }
        public List<Point> GetSelectedScenePoints(Player actor) {
            List<Point> points = null;
            _selectedScenePoints.TryGetValue(actor, out points);

            return points == null ? new List<Point>() : points;
        }

        /// <summary>
        /// Returns null for a null actor and before OnLoadBegin. The slot itself is null for remote
        /// players and bots.
        /// </summary>
        public JoystickInputStrategyBase GetJoystick(Player actor) {
            return actor != null == false || this.joysticks == null ? null : this.joysticks[actor.index];
        }

        /// <summary>
        /// Does no null check on the array, and returns null for players without a touch handler.
        /// </summary>
        public TouchHandler GetTouchHandler(Player actor) {
            return this.touchHandlers[actor.index];
        }

        public Vector2 GetJoystickInputPosition(Player actor) {
            return GetJoystick(actor).CurrentPosition;
        }

        /// <summary>
        /// The single-point drag event goes to the Vector2 OnDrag overload and the multi-point one
        /// to the IEnumerable overload. onDragEnd and onMultiDragEnd go to the matching OnMoveUnits
        /// overloads.
        /// </summary>
        public void RefreshEvents() {

            this.onDrag.AddListener(this.OnDrag);
            this.onDragToPoint.AddListener(this.OnDrag);
            this.onDragEnd.AddListener(this.OnMoveUnits);
            this.onMultiDragEnd.AddListener(this.OnMoveUnits);
            this.onPointUp.AddListener(this.OnPointUp);
            this.onPointReset.AddListener(this.OnPointReset);
            this.onPointClick.AddListener(this.OnPointClick);
            this.onPointDoubleClick.AddListener(this.OnPointDoubleClick);

        }

        private void OnPointUp(Player actor, Point point) {

            this.battle.gameplay.OnPointUp(actor, point);

        }

        public void OnPointReset(Player actor, Point point) {
            this.battle.gameplay.OnPointReset(actor, point);
        }

        /// <summary>
        /// The actor is not passed on, because the gameplay call takes only the point.
        /// </summary>
        public void OnPointClick(Player actor, Point point) {
            this.battle.gameplay.OnPointClick(point);
        }

        public void OnPointDoubleClick(Player actor, Point point) {
            this.battle.gameplay.OnPointDoubleClick(point);
        }

        /// <summary>
        /// These overloads only forward preview drags to gameplay. C# picks the overload from the
        /// argument types.
        /// </summary>
        public void OnDrag(Player actor, Point from, Vector2 to) {

            this.battle.gameplay.OnDrag(actor, from, to);

        }

        public void OnDrag(Player actor, Point from, Point to, Vector2 arrowTargetPosition) {

            this.battle.gameplay.OnDrag(actor, from, to, arrowTargetPosition);

        }

        public void OnDrag(Player actor, Point from, Point to, bool showArrow = false) {

            this.battle.gameplay.OnDrag(actor, from, to, showArrow);

        }

        public void OnDrag(Player actor, IEnumerable<Point> from, Point to, DirectionVisualizerComponent.ArrowMode showMode = DirectionVisualizerComponent.ArrowMode.ShowPath, bool hideImmediately = false) {

            this.battle.gameplay.OnDrag(actor, from, to, showMode, hideImmediately);

        }

        public void OnDrag(Player actor, List<Point> from, Vector2 to, DirectionVisualizerComponent.ArrowMode showMode = DirectionVisualizerComponent.ArrowMode.ShowArrow, bool hideImmediately = false) {

            this.battle.gameplay.OnDrag(actor, from, to, showMode, hideImmediately);

        }

        /// <summary>
        /// Throttles move orders with real time, so pausing time scale does not affect it. For
        /// example, with a minimum of 0.2 and the last order at 10.0, a call at 10.1 is dropped
        /// without updating the timestamp, and a call at 10.2 goes through.
        /// </summary>
        public void OnMoveUnits(Player actor, IEnumerable<Point> from, Point to, bool hideArrow = true, bool showArrowAnimation = false) {

            var time = Time.realtimeSinceStartup;
            if (time < lastInputMoveUnitsTime + Config.Gameplay.INPUT_UNITS_MOVE_DELTA_MIN) {
                return;
            }

            lastInputMoveUnitsTime = time;

            this.battle.gameplay.OnMoveUnits(actor, from, to, hideArrow, showArrowAnimation);

        }

        /// <summary>
        /// Same throttle and shared timestamp as the multi-point overload.
        /// </summary>
        public void OnMoveUnits(Player actor, Point from, Point to, bool hideArrow = true, bool showArrowAnimation = false) {

            var time = Time.realtimeSinceStartup;
            if (time < lastInputMoveUnitsTime + Config.Gameplay.INPUT_UNITS_MOVE_DELTA_MIN) {
                return;
            }

            lastInputMoveUnitsTime = time;

            this.battle.gameplay.OnMoveUnits(actor, from, to, hideArrow, showArrowAnimation);

        }

        /// <summary>
        /// Notifies every existing joystick and touch handler before the arrays are dropped. After
        /// that, the events and per-player state are cleared, and the shared input modules drop
        /// their pooled data.
        /// </summary>
        public override void OnUnload(System.Action callback) {
            base.OnUnload(callback);

            for (int i = 0; i < this.joysticks.Length; i++) {
                if (this.joysticks[i] == null) {
                    continue;
                }
                this.joysticks[i].OnGameUnloaded();
            }

            for (int i = 0; i < this.touchHandlers.Length; i++) {
                if (this.touchHandlers[i] == null) {
                    continue;
                }
                this.touchHandlers[i].OnGameUnloaded();
            }

            this.joysticks = null;

            onPercentChanged = null;

            onPointSelected = null;
            onPointClick = null;
            onPointDoubleClick = null;
            onPointDown = null;
            onPointUp = null;
            onPointReset = null;
            onHideBuildingMenu = null;
            onShowBuildingMenu = null;
            onToggleBuildingMenu = null;
            onTryToHideBuildingMenu = null;
            onDragEnd = null;
            onMultiDragEnd = null;
            onDrag = null;
            onDragToPoint = null;
            onMouseDown = null;

            _selectedPointsBeforeDrag.Clear();
            _selectedPoints.Clear();
            _selectedScenePoints.Clear();

            // actorData will rebuild fresh instances if it is read again.
            this._actorData = null;

            MouseInputModule.instance.ClearPools();
            JoystickInputModule.instance.ClearJoystickEventData();
        }

        public Vector2 ConvertScreenToWorld(MouseInputModule.MouseEventData eventData, bool pressPosition = false) {
            // pressPosition selects where the button went down instead of the current pointer
            // position.
            return this.ConvertScreenToWorld(pressPosition == false ? eventData.position : eventData.mouseDownPosition);
        }

        /// <summary>
        /// Converts into the local space of the events layer through the window's work camera. When
        /// the conversion fails, it returns Vector2.zero, which is indistinguishable from a real
        /// hit at the origin.
        /// </summary>
        public Vector2 ConvertScreenToWorld(Vector2 screenPosition) {
            Vector2 worldPos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.root.layers.events, screenPosition, this.root.GetWindow().workCamera, out worldPos)) {
                return worldPos;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// Enters skill targeting. The joystick mode switches to UseSkill, and the next OnMove and
        /// click go to these callbacks.
        /// </summary>
        public void WaitForWorldClick(Player actor, Action<Vector2> onMoving, Action<Vector2> onClick) {
            var data = GetActorData(actor);
            data.onMoving = onMoving;
            data.onClick = onClick;
            JoystickInputModule.SetMode(actor.localIndex, Mode.UseSkill);
        }
        
        /// <summary>
        /// Leaves skill targeting and returns the joystick mode to Default.
        /// </summary>
        public void StopWaitForClick(Player actor) {
            var data = GetActorData(actor);
            data.onMoving = null;
            data.onClick = null;
            JoystickInputModule.SetMode(actor.localIndex, Mode.Default);
        }
        
        public void SetSkillElement(Player actor, MW2.Database.EnergySkills.SkillElement element) {
            
            var joystick = this.GetJoystick(actor);
            if (joystick == null) {
                return;
            }
            joystick.SetSkillElement(element);
        }

        /// <summary>
        /// The event and sound fire only when the value changes. The sound bucket uses upper
        /// bounds: 0.3 plays the 50% sound and 0.8 plays the 100% sound. A value above 1 plays
        /// nothing but is still stored.
        /// </summary>
        public void OnPercentChanged(Player actor, float value, bool noSound = false) {
            var data = GetActorData(actor);
            if (value != data.percent) {

                if (noSound == false) {

                    if (value <= .25f) {
                        AudioManager.Play(actor.race.audioPercentChoose25);
                    } else if (value <= .5f) {
                        AudioManager.Play(actor.race.audioPercentChoose50);
                    } else if (value <= .75f) {
                        AudioManager.Play(actor.race.audioPercentChoose75);
                    } else if (value <= 1f) {
                        AudioManager.Play(actor.race.audioPercentChoose100);
                    }

                }
                
                data.percent = value;
                this.onPercentChanged.Invoke(actor, data.percent);
            }
        }

        public float GetPercent(Player actor) {
            // When the percent chooser is disabled, every order uses the full army unless
            // IgnoreDefaultPercent is also set.
            if (battle.ContainsFlag(BattleFlags.NoPercentChooser) && !battle.ContainsFlag(BattleFlags.IgnoreDefaultPercent)) {
                return 1f;
            }

            return GetActorData(actor).percent;
        }
        #endregion

        #region Mouse Events

        /// <summary>
        /// If the point is selected, removes it, hides its selector and returns without touching
        /// dragValid. Otherwise it clears the whole selection and ends any pending drag.
        /// </summary>
        public void ResetDrag(Player actor, Point point) {
            var selectedPoints = this.GetSelectedPoints(actor);
            if (selectedPoints != null && selectedPoints.Count > 0 && selectedPoints.Contains(point) == true) {
                selectedPoints.Remove(point);
                this.SetSelectedPoints(actor, selectedPoints);
                this.OnSelectedPointsChanged(actor);

                // The list comes from a pool and is released right after use. It must not be kept
                // beyond this block.
                var list = ME.ListPool<SceneObject>.Get();
                list.Add(point);
                this.battle.gameplay.HideSelector(actor, list, null);
                ME.ListPool<SceneObject>.Release(list);
                return;
            } else {
                SetLastPoint(actor, null);
            }

            this.GetActorData(actor).dragValid = false;
        }

        /// <summary>
        /// shiftUp moves the probe up by pointClickShifting before searching, which matches the
        /// offset used for pointer down, up and click.
        /// </summary>
        public Point GetNearest(Vector2 position, float threshold, System.Func<SceneObject, bool> predicate = null, bool shiftUp = false) {

            if (shiftUp == true) {
                position += new Vector2(0f, this.battle.parameters.input.pointClickShifting);
            }

            return this.battle.gameplay.GetNearestPoint(position, threshold, predicate);

        }

        /// <summary>
        /// A drag cancelled at pointer down is consumed here once and does not start rectangle
        /// selection. Only the left button starts it, and the rectangle is anchored at the press
        /// position rather than where dragging began.
        /// </summary>
        public void OnBeginDrag(MouseInputModule.MouseEventData eventData) {
            var data = GetActorData(eventData.actor);
            if (data.cancelPointerDrag) {
                data.isRectSelection = false;
                data.cancelPointerDrag = false;
                return;
            }

            if (!eventData.isLeftButtonPressed) {
                return;
            }

            data.beginPosition = ConvertScreenToWorld(eventData, true);

            // Without ctrl the rectangle replaces the selection. With ctrl the current selection
            // is snapshotted so the rectangle can toggle against it.
            if (isCtrlPressed == false) {
                SetSelectedPoints(eventData.actor, null);
            } else {
                SetSelectedPointsBeforeDrag(eventData.actor, GetSelectedPoints(eventData.actor).ToList());
            }

            data.isRectSelection = true;
        }

        /// <summary>
        /// Finishes either a rectangle selection or a drag-to-move.
        /// </summary>
        public void OnEndDrag(MouseInputModule.MouseEventData eventData) {
            var aData = GetActorData(eventData.actor);

            if (!eventData.isLeftButtonPressed) {
                // The recursive call returns at once, because the button is still up and the flag
                // is now false. The net effect is only to end rectangle selection.
                if (aData.isRectSelection) {
                    aData.isRectSelection = false;
                    OnEndDrag(eventData);
                }

                return;
            }

            if (aData.isRectSelection) {
                // Выделение рамкой
                var points = this.GetSelectedPoints(eventData.actor);

                // An empty rectangle acts as a click at the press position. An own point there
                // becomes the sole selection, and otherwise selectors are hidden.
                if (points.Count < 1) {

                    var vStart = ConvertScreenToWorld(eventData.mouseDownPosition);
                    var point = GetNearest(vStart, battle.parameters.input.clickNearestThreshold);

                    if (point != null && battle.players.IsMy(eventData.actor, point)) {
                        SetLastPoint(eventData.actor, point);

                        var list = ME.ListPool<SceneObject>.Get();
                        list.Clear();
                        list.Add(point);
                        this.battle.gameplay.ShowSelector(eventData.actor, list);
                        list.Clear();
                        ME.ListPool<SceneObject>.Release(list);
                    } else {

                        this.battle.gameplay.HideSelector(eventData.actor, false);

                    }

                }

                this.battle.GetRoot().HideRect();
                aData.isRectSelection = false;

                if (points.Count > 0) {
                    onPointsSelected.Invoke(eventData.actor, this.GetSelectedPoints(eventData.actor));
                }


            } else {
                if (aData.dragValid == true) {
                    // Нажатие квадратика для перемещения юнитов
                    var vEnd = ConvertScreenToWorld(eventData.position);

                    // The drop threshold rather than the click threshold is used to find the
                    // target. The target may be null.
                    var point = GetNearest(vEnd, battle.parameters.input.dropNearestThreshold);
                    
                    onDragEnd.Invoke(eventData.actor, GetLastPoint(eventData.actor), point, true, false);

                    SetLastPoint(eventData.actor, null);
                    aData.dragValid = false;
                }
            }
        }

        /// <summary>
        /// Dispatches on the mode fixed at drag start: rectangle selection, or path preview unless
        /// a skill cancelled way drawing.
        /// </summary>
        public void OnDrag(MouseInputModule.MouseEventData eventData) {
            var aData = GetActorData(eventData.actor);

            if (!aData.isRectSelection) {
                // Нажатие квадратика 
                if (!aData.cancelWayDrawing) {
                    DrawWay(eventData);
                }
            } else {
                // Выделение рамкой
                SelectPointsByRect(eventData);
            }
        }

        /// <summary>
        /// Previews a path only while the right button is held and something is selected. A null
        /// target is passed on when nothing is near the pointer.
        /// </summary>
        private void DrawWay(MouseInputModule.MouseEventData eventData) {

            if (!eventData.isRightButtonPressed) {
                return;
            }

            var from = this.GetSelectedPoints(eventData.actor);
            if (from.Count == 0) {
                return;
            }

            if (this.GetSelectedPoints(eventData.actor).Count == 0) {
                return;
            }

            var vEnd = ConvertScreenToWorld(eventData, false);

            var point = GetNearest(vEnd, battle.parameters.input.dropNearestThreshold);
            this.onDragToPoint.Invoke(eventData.actor, from, point, DirectionVisualizerComponent.ArrowMode.ShowPath, false);

        }

        /// <summary>
        /// Normalizes the two corners into a rectangle with positive size. For example, begin
        /// (10,50) and end (40,20) give x 10, y 20, width 30 and height 30, whichever direction the
        /// drag went.
        /// </summary>
        private Rect ExtractRect(MouseInputModule.MouseEventData eventData) {
            var aData = GetActorData(eventData.actor);

            var vEnd = ConvertScreenToWorld(eventData.position);

            var left = Mathf.Min(vEnd.x, aData.beginPosition.x);
            var top = Mathf.Min(vEnd.y, aData.beginPosition.y);

            var width = Mathf.Abs(aData.beginPosition.x - vEnd.x);
            var height = Mathf.Abs(aData.beginPosition.y - vEnd.y);

            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Holds one pending selection request, run on the next Update. A modificatorId of -1 means
        /// no modificator is pending.
        /// </summary>
        private struct SelectPointsByModificatorData {
            
            public int modificatorId;
            public Action action;

            /// <summary>
            /// Cancels the pending action only when the deactivated modificator is the one that
            /// queued it.
            /// </summary>
            public void OnPointSkillDeactivated(PointsModificatorBase modificator) {
                if (modificator.uniqueId != this.modificatorId) {
                    return;
                }
                this.modificatorId = -1;
                this.action = null;
            }

            /// <summary>
            /// Runs the action at most once, then resets the id. The struct is used through the
            /// field directly, so these writes change the stored value.
            /// </summary>
            public void Call() {
                if (this.action == null) {
                    return;
                }
                this.action.Invoke();
                this.action = null;
                this.modificatorId = -1;
            }
            
        }
        /// <summary>
        /// Updated through direct member access, so changes are made to this field itself.
        /// </summary>
        private SelectPointsByModificatorData selectPointsByModificatorData;
        /// <summary>
        /// A newer call overwrites any pending request. The points are copied now, so later changes
        /// to the modificator's list do not affect the queued action.
        /// </summary>
        public void SelectPointsByModificator(PointsModificatorBase modificator) {

            this.selectPointsByModificatorData.modificatorId = modificator.uniqueId;
            var points = modificator.points.ToList();

            this.selectPointsByModificatorData.action = () => {
                
                // For joystick users, the first point becomes the joystick origin and the
                // selection is left alone.
                if (JoystickInputModule.GetLastInputSource(modificator.owner.localIndex) == InputSource.Joystick && points.Count > 0) {
                    
                    var joystick = this.GetJoystick(modificator.owner);
                    joystick.SetOrigin(points[0]);
                    
                } else {
                    
                    var selectedPoints = new List<Point>();
                    // The modificator's entries are mapped to their viewController points before
                    // selecting.
                    selectedPoints.AddRange(points.Select(x => x.viewController));

                    // select points
                    var actor = modificator.owner;
                    this.SetSelectedPoints(actor, selectedPoints);
                    this.battle.gameplay.ShowSelector(actor, selectedPoints.Cast<SceneObject>().ToList());
                    this.OnSelectedPointsChanged(actor);
                
                }
                
            };

        }

        /// <summary>
        /// Keeps the fractional scroll between events so that small wheel steps add up. It is
        /// shared by all players.
        /// </summary>
        private float scrollAccumulator;
        /// <summary>
        /// Called on each drag frame. It recomputes the rectangle and selection from scratch and
        /// redraws the rectangle and selectors.
        /// </summary>
        private void SelectPointsByRect(MouseInputModule.MouseEventData eventData) {
            var aData = GetActorData(eventData.actor);
            var actor = eventData.actor;

            aData.selectionRect = this.ExtractRect(eventData);

            // Получаем список выделенных точек
            var ctrl = isCtrlPressed;
            // With ctrl, the point pressed at the start of the drag is left out so the press does
            // not toggle it twice.
            var pointsSelected = this.battle.gameplay.GetPointsInRect(aData.selectionRect, x => battle.players.IsMy(actor, x) && (ctrl == false || x != aData.mouseDownPoint)).ToList();

            // Выделение/добавление выделения и отображение
            var pointsBeforeDrag = GetSelectedPointsBeforeDrag(actor);
            // With ctrl, points inside the rectangle toggle against the snapshot. For example, a
            // snapshot of {A,B} and a rectangle holding {B,C} give {C,A}. With ctrl and an empty
            // snapshot, the selection stays as it is.
            if (pointsBeforeDrag.Count > 0 && ctrl == true) {
                var result = new List<Point>();
                
                for (int i = 0; i < pointsSelected.Count; ++i) {
                    if (pointsBeforeDrag.Contains(pointsSelected[i]) == false) {
                        result.Add(pointsSelected[i]);
                    }
                }

                for (int i = 0; i < pointsBeforeDrag.Count; ++i) {
                    if (pointsSelected.Contains(pointsBeforeDrag[i]) == false) {
                        result.Add(pointsBeforeDrag[i]);
                    }
                }
                
                this.SetSelectedPoints(actor, result);
            } else if (ctrl == false) {
                this.SetSelectedPoints(actor, pointsSelected);
                // The joystick origin follows the first point in the rectangle, or null when the
                // rectangle is empty.
                var originPoint = pointsSelected.Count > 0 ? pointsSelected[0].info : null;
                this.GetJoystick(actor).OnOriginPointsChanged(originPoint);
            }
            this.battle.GetRoot().ShowRect(actor, aData.selectionRect);
            this.SetSelectedScenePoints(actor, this.GetSelectedPoints(actor));
            var selectedPoints = this.GetSelectedScenePoints(actor);
            this.battle.gameplay.ShowSelector(actor, selectedPoints.Cast<SceneObject>().ToList());
            this.OnSelectedPointsChanged(actor);
        }

        /// <summary>
        /// Adds the own point nearest the touch, probing with the upward shift, to the list
        /// returned by GetSelectedPoints. It changes that list in place and copies it to scene
        /// points, which drive the selector. Already selected points are ignored.
        /// </summary>
        public void SelectPointsByTouchDrag(Player actor, Vector2 position, float threshold) {
            var point = this.GetNearest(position, threshold, null, true);
            if (point == null || battle.players.IsMy(actor, point) == false) {
                return;
            }

            var pointsSelected = this.GetSelectedPoints(actor);
            if (pointsSelected.Contains(point) == true) {
                return;
            }
            
            pointsSelected.Add(point);
            this.SetSelectedScenePoints(actor, pointsSelected);

            this.SetSelectedScenePoints(actor, pointsSelected);
            this.battle.gameplay.ShowSelector(actor, this.GetSelectedScenePoints(actor).Cast<SceneObject>().ToList());

        }

        /// <summary>
        /// Clears the touch handler's multiSelect flag. Like GetTouchHandler, it needs a local
        /// player.
        /// </summary>
        public void DisableMultiselect(Player actor) {

            var touchHandler = this.GetTouchHandler(actor);
            touchHandler.multiSelect = false;
            
        }
       
        /// <summary>
        /// Converts to events-layer space, informs skills, feeds any targeting callback and records
        /// the position for GetMouseMovePosition.
        /// </summary>
        public void OnMove(Player actor, Vector2 position) {
            var worldPosition = ConvertScreenToWorld(position);
            
            this.battle.skills.OnMouseMove(actor, worldPosition);

            var actorData = GetActorData(actor);
            if (actorData.onMoving != null) {
                actorData.onMoving?.Invoke(worldPosition);
            }
            
            SetMouseMovePosition(actor, worldPosition);
        }

        /// <summary>
        /// For callers that already have an events-layer position, such as joystick cursors.
        /// </summary>
        public void OnMoveWithoutScreenConversion(Player actor, Vector2 position) {
            this.battle.skills.OnMouseMove(actor, position);

            var actorData = GetActorData(actor);
            if (actorData.onMoving != null) {
                actorData.onMoving?.Invoke(position);
            }
            
            SetMouseMovePosition(actor, position);
        }

        /// <summary>
        /// Handles a press. onMouseDown always fires first, and then at most one branch runs:
        /// closing the building menu, left shift, a skill taking the press, or point handling by
        /// button. A negative threshold means the default click threshold.
        /// </summary>
        public void OnPointerDown(MouseInputModule.MouseEventData eventData, float threshold = -1, bool hideMenu = true) {
            var position = ConvertScreenToWorld(eventData, false);
            var actor = eventData.actor;

            this.onMouseDown.Invoke(actor, position);

            var aData = GetActorData(actor);
            aData.mouseDownPoint = null;

            if (hideMenu) {
                
                var isMenuHidded = false;
                // Listeners call back synchronously. A press that closes the menu cancels the
                // matching click and release, so it does not also change the selection.
                this.onTryToHideBuildingMenu.Invoke(actor, (res) => {
                    isMenuHidded = res;
                });
                if (isMenuHidded) {
                    aData.cancelPointerClick = true;
                    aData.cancelPointerUp = true;
                    return;
                }
                
            }
            
            // Left shift ends any rectangle selection in progress.
            if (eventData.CheckAllButtons(MouseInputModule.MouseEventData.Button.KeyboardLeftShift) == true) {
                
                this.battle.GetRoot().HideRect();
                aData.isRectSelection = false;
            
            } else if (battle.skills.OnPointerDown(actor, position, eventData.actionButton)) {
                
                // Отмена взаимодействий в случае если навык обработал Down-событие
                aData.cancelPointerUp = true;
                aData.cancelPointerClick = true;
                aData.cancelWayDrawing = true;
                aData.cancelPointerDrag = true;
            
            } else {
                
                if (threshold < 0) {
                    threshold = battle.parameters.input.clickNearestThreshold;
                }

                var t = GetNearest(position, threshold, shiftUp: true);
                switch (eventData.actionButton) {
                    case PointerEventData.InputButton.Left:
                        // Empty ground or a point the actor does not own closes the menu and,
                        // without ctrl, clears the selection.
                        if (t == null || battle.players.IsMy(actor, t) == false) {

                            this.onHideBuildingMenu.Invoke(actor, null);
                            if (isCtrlPressed == false) {
                                SetSelectedPoints(actor, null);

                                this.battle.gameplay.HideSelector(actor, false);
                            }

                        } else {

                            // Remembered so that the release and ctrl rectangle selection ignore
                            // this point.
                            aData.mouseDownPoint = t;
                            this.UsePointSelection(actor, t);

                            if (t != null) {

                                this.onPointDown.Invoke(actor, t);
                                this.onPointSelected.Invoke(actor, t);
                                if (t.DoPointerDown(actor, PointerEventData.InputButton.Left) != false) { }

                                if (hideMenu) {
                                    this.onHideBuildingMenu.Invoke(actor, null);
                                }
                                                                
                            }
                            break;

                        }
                        break;
                    case PointerEventData.InputButton.Right:

                        if (t != null) {
                            var lastPoints = GetSelectedPoints(actor);
                            // Pressing the only selected point toggles its building menu, and
                            // pressing anything else closes it.
                            if (lastPoints.Count == 1 && t == lastPoints[0]) {
                                this.onToggleBuildingMenu.Invoke(actor, lastPoints[0]);
                            } else {
                                this.onHideBuildingMenu.Invoke(actor, null);
                            }
                            t.DoPointerDown(actor, PointerEventData.InputButton.Right);
                        } else {
                            this.onHideBuildingMenu.Invoke(actor, null);
                        }
                        // Starts the path preview at once, without waiting for the first drag
                        // event.
                        DrawWay(eventData);

                        break;
                }
                
            }
            
        }

        /// <summary>
        /// Reads the keyboard directly, so it is global rather than per player. Either control key
        /// counts.
        /// </summary>
        public static bool isCtrlPressed => UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl) == true;

        /// <summary>
        /// With ctrl the point is toggled. Without ctrl it becomes the only selection. For example,
        /// a selection of {A,B} with ctrl on B gives {A}, and without ctrl gives {B}.
        /// </summary>
        private void UsePointSelection(Player actor, Point point) {
            if (point == null) {
                return;
            }

            if (isCtrlPressed == true) {
                var points = GetSelectedPoints(actor);

                if (points.Contains(point) == false) {
                    AddPointToSelection(actor, point);
                } else {
                    points.Remove(point);
                    SetSelectedPoints(actor, points);

                    OnSelectedPointsChanged(actor);
                    this.battle.gameplay.ShowSelector(actor, points.Cast<SceneObject>().ToList());

                }
            } else {
                SetSelectedPoints(actor, null);
                AddPointToSelection(actor, point);
            }
        }

        /// <summary>
        /// Returns the point released on, or null when nothing was hit, the release was cancelled,
        /// or the point is the pressed one. The path and drag cancel flags are reset on every
        /// release, cancelled or not.
        /// </summary>
        public Point OnPointerUp(MouseInputModule.MouseEventData eventData, float threshold = -1, bool showArrow = true) {
            var actor = eventData.actor;
            var aData = GetActorData(actor);
            aData.cancelWayDrawing = false;
            aData.cancelPointerDrag = false;

            if (aData.cancelPointerUp) {
                aData.cancelPointerUp = false;
                return null;
            }

            var position = ConvertScreenToWorld(eventData, false);
            var inputSettings = battle.parameters.input;

            // Right-button releases look for a target with targetNearestThreshold, and other
            // releases use the click threshold.
            if (threshold < 0) {
                threshold = eventData.actionButton == PointerEventData.InputButton.Right
                    ? inputSettings.targetNearestThreshold
                    : inputSettings.clickNearestThreshold;
            }

            var t = GetNearest(position, threshold, shiftUp: true);
            // Fires even when nothing is under the pointer, with a null point.
            onPointUp.Invoke(actor, t);

            if (t == null || t == aData.mouseDownPoint) {
                return null;
            }

            var points = GetSelectedPoints(actor);
            switch (eventData.actionButton) {
                case PointerEventData.InputButton.Left:
                    // A left release selects an own point only when nothing is selected yet.
                    if (points.Count == 0 && battle.players.IsMy(actor, t)) {
                        AddPointToSelection(actor, t);
                    }

                    if (t.DoPointerUp(actor, PointerEventData.InputButton.Left) != false) { }
                    break;
                case PointerEventData.InputButton.Right:
                    if (t.DoPointerUp(actor, PointerEventData.InputButton.Right) != false) { }

                    // A right release sends the whole selection toward the target. Arrow hiding is
                    // off, and showArrow controls the arrow animation.
                    if (points.Count > 0) {
                        onMultiDragEnd.Invoke(actor, points, t, false, showArrow);
                    }

                    break;
            }

            return t;
        }

        /// <summary>
        /// Each whole unit of accumulated scroll changes the percent by 0.25, clamped to 0 to 1.
        /// For example, scrolls of 0.6 and then 0.6 give 1.2: one step is applied and 0.2 is kept.
        /// A scroll of -1.3 applies -1 and keeps -0.3.
        /// </summary>
        public void OnScroll(MouseInputModule.MouseEventData eventData) {
            var data = GetActorData(eventData.actor);
            if (data.mouseScrollLogging) {
            }

            float count = 0f;
            this.scrollAccumulator += eventData.verticalScroll;
            if (Mathf.Abs(this.scrollAccumulator) >= 1f) {
                count = (int)this.scrollAccumulator;
                this.scrollAccumulator -= count;

            }
            
            var value = GetPercent(eventData.actor);
            value += (count * .25f);
            value = Mathf.Clamp01(value);
            // Goes through the HUD rather than writing ActorData.percent directly. It is called
            // even when no whole step has accumulated.
            SetUnitsPercent(eventData.actor, value);
        }

        /// <summary>
        /// If skill targeting is active, the click fires the callback once, leaves targeting mode
        /// and tells the joystick. Returning true stops further click handling.
        /// </summary>
        public bool CheckForSkill(Player actor, Vector2 position) {
            var data = GetActorData(actor);
            if (data.onClick == null) {
                return false;
            }

            data.onClick.Invoke(position);
            StopWaitForClick(actor);
            this.GetJoystick(actor).OnSkillUsed();
            return true;
        }

        #endregion

        #region Joystick

        /// <summary>
        /// Any keyboard action closes the building menu. Actions then try building upgrades first,
        /// and an action that upgrades nothing falls through to emotions.
        /// </summary>
        public void OnKeyboardActionFired(JoystickEventData eventData) {
            this.onHideBuildingMenu.Invoke(eventData.actor, null);
            
            if (eventData.useAction == false) {
                return;
            }
            
            var tryToUpgradePoints = this.TryUpgradePoints(eventData);
            if (tryToUpgradePoints == true) {
                return;
            }
            
            this.TryShowEmotion(eventData.actor, eventData.action);
        }

        /// <summary>
        /// Maps the four emotion actions to indices 0 to 3. Any other action returns false.
        /// </summary>
        private bool TryShowEmotion(Player actor, MW2.Database.Input.Action action) {
            var idx = 0;
            switch (action) {
                    case MW2.Database.Input.Action.EmotionCry:
                        idx = 0;
                        break;
                    case MW2.Database.Input.Action.EmotionGood:
                        idx = 1;
                        break;
                    case MW2.Database.Input.Action.EmotionHappy:
                        idx = 2;
                        break;
                    case MW2.Database.Input.Action.EmotionRage:
                        idx = 3;
                        break;
                    default:
                        return false;
            }

            Debug.Log("TryShowEmotion");
            actor.SendEmotion(idx);
            return true;
        }

        /// <summary>
        /// Applies an upgrade action to the selected points only while the battle is started.
        /// Returns true if any upgrade call reported success.
        /// </summary>
        private bool TryUpgradePoints(JoystickEventData eventData) {
            if (this.battle == null || this.battle.status != Battle.Status.Started) {
                return false;
            }
            
            var selectedPoints = this.GetSelectedPoints(eventData.actor);
            if (selectedPoints.Count == 0) {
                return false;
            }

            var result = false;
            var playersModule = this.battle.players;
            // When the actor passes CheckForMe, points are grouped by owner and each owner
            // upgrades its own points. Otherwise the actor upgrades the whole selection itself.
            if (playersModule.CheckForMe(eventData.actor) == true) {
                var dict = new Dictionary<Player, List<Point>>();
                for (int i = 0; i < selectedPoints.Count; ++i) {
                    var point = selectedPoints[i];
                    var owner = point.info.GetOwner();
                    List<Point> points = null;
                    if (dict.TryGetValue(owner, out points) == false) {
                        points = new List<Point>();
                        dict.Add(owner, points);
                    }
                    points.Add(point);
                }
                foreach (var kv in dict) {
                    result |= kv.Key.UpgradeBuildings(kv.Value, eventData.action);
                }
            } else if (eventData.useAction == true) {
                result |= eventData.actor.UpgradeBuildings(selectedPoints, eventData.action);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// With no list, every selected point is reset. With a list, only given points that are
        /// currently selected are reset. In both cases the whole selection is cleared afterwards.
        /// </summary>
        public void ClearSelectedPoints(Player actor, IEnumerable<Point> points = null) {
            var pointsList = this.GetSelectedPoints(actor);
            if (points == null) {
                for (int i = 0; i < pointsList.Count; ++i) {
                    var v = pointsList[i];
                    v.DoPointerReset(actor);
                    this.onPointReset.Invoke(actor, v);
                }
            } else {
                foreach (var v in points) {
                    if (pointsList.Contains(v) == false) {
                        continue;
                    }
                    pointsList.Remove(v);
                    v.DoPointerReset(actor);
                    this.onPointReset.Invoke(actor, v);
                }
            }
            

            this.SetSelectedPoints(actor, null);
            this.OnSelectedPointsChanged(actor);
        }

        /// <summary>
        /// Adds the point without duplicating it, moves the joystick origin to it and fires
        /// onPointClick, which reaches gameplay through RefreshEvents. The selector is then redrawn
        /// for the full selection.
        /// </summary>
        private void AddPointToSelection(Player actor, Point point) {
            var points = GetSelectedPoints(actor);
            if (points.Contains(point) == false) {
                points.Add(point);
            }

            SetSelectedPoints(actor, points);

            this.GetJoystick(actor).OnOriginPointsChanged(point.info);

            onPointClick.Invoke(actor, point);
            OnSelectedPointsChanged(actor);

            this.battle.gameplay.ShowSelector(actor, points.Cast<SceneObject>().ToList());
        }

        /// <summary>
        /// Handles a completed click. A click cancelled by the press, both mouse buttons held, a
        /// non-left double click, a pending skill target and an active drag each take priority, in
        /// that order.
        /// </summary>
        public void OnPointerClick(MouseInputModule.MouseEventData eventData, float threshold = -1) {
            var aData = GetActorData(eventData.actor);
            if (aData.cancelPointerClick) {
                aData.cancelPointerClick = false;
                return;
            }

            if (UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.GetMouseButton(1)) {
                return;
            }

            if (!eventData.isLeftButtonPressed && eventData.isDoubleClick) {
                return;
            }

            if (CheckForSkill(eventData.actor, ConvertScreenToWorld(eventData, false))) {
                return;
            }

            // A click that ends a drag or rectangle selection is finished through the drag-end
            // path.
            if (aData.dragValid || aData.isRectSelection==true) {
                OnEndDrag(eventData);
                return;
            }

            var vStart = ConvertScreenToWorld(eventData, false);
            if (threshold < 0) {
                threshold = battle.parameters.input.clickNearestThreshold;
            }

            var point = GetNearest(vStart, threshold, null, shiftUp: true);
            // A click on empty ground forgets the previous click target, and a left click without
            // ctrl also clears the selection.
            if (point == null) {

                aData.lastClickedPoint = point;
                if (eventData.isLeftButtonPressed && isCtrlPressed == false) {
                    ClearSelectedPoints(eventData.actor);
                }

                return;
            }

            // A double click triggers only when both clicks hit the same point.
            if (eventData.isDoubleClick && aData.lastClickedPoint == point) {
                OnPointerDoubleClick(point, eventData);
            }

            aData.lastClickedPoint = point;
        }

        /// <summary>
        /// Closes the building menu whenever the selection is not exactly one point, and does
        /// nothing otherwise.
        /// </summary>
        private void OnSelectedPointsChanged(Player actor) {
            
            var selectedPoints = this.GetSelectedPoints(actor);
            if (selectedPoints.Count != 1) {
                this.onHideBuildingMenu.Invoke(actor, null);
                return;
            }

        }

        /// <summary>
        /// The event fires only when the point accepts the double click.
        /// </summary>
        public void OnPointerDoubleClick(Point point, MouseInputModule.MouseEventData eventData) {
            if (point.DoPointerDoubleClick(eventData.actor)) {
                onPointDoubleClick.Invoke(eventData.actor, point);
            }
        }

        /// <summary>
        /// Both percent setters go through the HUD rather than changing ActorData directly.
        /// </summary>
        public void SetUnitsPercent(Player actor, float value) {
            
            this.battle.GetRoot().hudScreen.SetPercent(actor, value);
            
        }

        public void AddUnitsPercent(Player actor, float value) {

            this.battle.GetRoot().hudScreen.AddPercent(actor, value);

        }

        #region Joystick

        /// <summary>
        /// Defeat surrenders the actor before the joystick check, so it works without a joystick
        /// strategy.
        /// </summary>
        public void OnJoystickKey(JoystickEventData eventData) {
            if (eventData.action == MW2.Database.Input.Action.Defeat) {
                OnDefeat(eventData.actor);
                return;
            }

            if (this.joysticks == null) {
                return;
            }
            
            this.GetJoystick(eventData.actor).HandleJoystickInput(eventData);
            
        }

        private void OnDefeat(Player actor) {
            this.battle.gameMod.ForceDefeat(actor, Battle.Results.DefeatStatus.Surrender);
        }

        /// <summary>
        /// Ticks only the slots that exist, meaning local human players.
        /// </summary>
        public override void AdvanceTick(float deltaTime) {
            base.AdvanceTick(deltaTime);

            for (int i = 0; i < this.joysticks.Length; i++) {
                if (this.joysticks[i] == null) {
                    continue;
                }
                this.joysticks[i].AdvanceTick(deltaTime);
            }

            for (int i = 0; i < this.touchHandlers.Length; i++) {
                if (this.touchHandlers[i] == null) {
                    continue;
                }
                this.touchHandlers[i].AdvanceTick(deltaTime);
            }

        }

        public override void Update(float deltaTime) {
            base.Update(deltaTime);

            for (int i = 0; i < this.joysticks.Length; i++) {
                if (this.joysticks[i] == null) {
                    continue;
                }
                this.joysticks[i].Update(deltaTime);
            }

            for (int i = 0; i < this.touchHandlers.Length; i++) {
                if (this.touchHandlers[i] == null) {
                    continue;
                }
                this.touchHandlers[i].Update(deltaTime);
            }

            // Runs after the per-player updates, so a request queued by SelectPointsByModificator
            // takes effect on the next Update.
            this.selectPointsByModificatorData.Call();
            
        }

        public void OnSkillUsed(Player actor) {
            
            this.GetJoystick(actor).OnSkillUsed();
            
        }

        public void SetDefaultInputLayout(Player actor) {

            // Broadcasts the Default mode with keyboard and mouse as the source, then switches the
            // joystick module's mode.
            MW2.Managers.Input.Manager.onModeChanged.Invoke(actor.localIndex, MW2.Database.Input.Mode.Default, MW2.Database.Input.InputSource.KeyboardAndMouse);
            JoystickInputModule.SetMode(actor.localIndex, MW2.Database.Input.Mode.Default);
            
        }

        public void SetSkillsSlotsInputLayout(Player actor) {
            
            JoystickInputModule.SetMode(actor.localIndex, MW2.Database.Input.Mode.SkillsPanel);
            
        }

        /// <summary>
        /// Keeps selections consistent when a point changes owner. The point leaves the old owner's
        /// selection, in place, and its selector is hidden.
        /// </summary>
        public void OnOwnerChanged(PointInfo pointInfo, Player oldOwner, Player newOwner) {
            var newActorData = this.GetActorData(newOwner);

            var oldSelectedPoints = this.GetSelectedPoints(oldOwner);
            var selectedPoint = oldSelectedPoints.FirstOrDefault(x => x.info == pointInfo);

            if (selectedPoint != null) {
                oldSelectedPoints.Remove(selectedPoint);
                this.battle.gameplay.HideSelector(oldOwner, new List<SceneObject>() { selectedPoint }, null);
            }

            // If the new owner is the mouse owner and is dragging a rectangle that covers the
            // point, the point joins their selection straight away.
            if (newActorData.isRectSelection == true && newOwner == this.battle.players.mouseOwner && this.battle.gameplay.IsPointInRect(newActorData.selectionRect, pointInfo)) {

                var newSelectedPoints = this.GetSelectedPoints(newOwner);
                newSelectedPoints.Add(pointInfo.viewController);
                this.SetSelectedPoints(newOwner, newSelectedPoints);
                this.battle.gameplay.ShowSelector(newOwner, newSelectedPoints.Cast<SceneObject>().ToList());
                this.OnSelectedPointsChanged(newOwner);

            }

            var oldJoystick = this.GetJoystick(oldOwner);
            var newJoystick = this.GetJoystick(newOwner);
            if (oldJoystick != null) {
                oldJoystick.OnOwnerChanged(pointInfo, oldOwner, newOwner);
            }
            // Each owner's joystick, when it exists, is told about the change.
            if (newJoystick != null) {
                newJoystick.OnOwnerChanged(pointInfo, oldOwner, newOwner);
            }
        }

        /// <summary>
        /// After the joystick zone is refreshed, points the actor no longer owns are removed from
        /// the selection in place. The menu check runs only if something was removed.
        /// </summary>
        public void RefreshJoystickPointsZone(Player actor) {
            this.GetJoystick(actor).RefreshActivePointsZone();
            
            var selectedPoints = this.GetSelectedPoints(actor);
            var originalCount = selectedPoints.Count;
            selectedPoints.RemoveAll(x => this.battle.players.IsMy(actor, x.info) == false);
            if (originalCount != selectedPoints.Count) {
                this.OnSelectedPointsChanged(actor);
            }
        }

        /// <summary>
        /// Drops a pending deferred selection queued by this modificator before telling the owner's
        /// joystick.
        /// </summary>
        public void OnPointSkillDeactivated(PointsModificatorBase modificator) {
            
            this.selectPointsByModificatorData.OnPointSkillDeactivated(modificator);
            
            var joystick = this.GetJoystick(modificator.owner);
            if (joystick == null) {
                return;
            }
            joystick.OnPointSkillDeactivated();
            
        }

        #endregion

        #region Touch

        /// <summary>
        /// Each touch entry point marks the last input source as Touch before checking that touch
        /// handlers exist, then forwards to the actor's handler.
        /// </summary>
        public void OnDoubleTouch(Player actor, Vector2 position, int fingerId) {
            
            JoystickInputModule.SetLastInputSource(actor.localIndex, InputSource.Touch);
            if (this.touchHandlers == null) {
                return;
            }
            this.GetTouchHandler(actor).OnDoubleTouch(position, fingerId);

        }

        public void OnTouchDown(Player actor, Vector2 position, int fingerId) {

            JoystickInputModule.SetLastInputSource(actor.localIndex, InputSource.Touch);
            if (this.touchHandlers == null) {
                return;
            }
            this.GetTouchHandler(actor).OnTouchDown(position, fingerId);
            
        }

        public void OnTouchUp(Player actor, Vector2 position, int fingerId) {

            JoystickInputModule.SetLastInputSource(actor.localIndex, InputSource.Touch);
            if (this.touchHandlers == null) {
                return;
            }
            this.GetTouchHandler(actor).OnTouchUp(position, fingerId);
            
        }

        public void OnTouchDrag(Player actor, Vector2 position, int fingerId) {

            JoystickInputModule.SetLastInputSource(actor.localIndex, InputSource.Touch);
            if (this.touchHandlers == null) {
                return;
            }
            this.GetTouchHandler(actor).OnTouchDrag(position, fingerId);
            
        }
        #endregion

    }
}
