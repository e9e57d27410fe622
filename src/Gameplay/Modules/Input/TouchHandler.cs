/*
 * Turns one player's finger events into the same pointer calls the mouse path makes on the shared
 * Module. Finger 0 selects, drags arrows and taps to open the building menu, and any other finger
 * acts as a right-button press. OnTouchDown, OnTouchDrag and OnTouchUp share per-finger down flags
 * and timestamps, the point under the first press, the farthest drag distance and the hasDragged
 * flag, so each finger's release is read against its own press. Pressing and releasing every
 * finger slot at nearly the same moment toggles multiselect. Update moves the drawn arrow toward
 * the drag target a little each frame.
 */
using System;
using System.Linq;
using ME;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
namespace MW2.Gameplay.Modules.Input {
    public class TouchHandler {
        public static readonly float DOUBLE_TOUCH_INTERVAL = .3f;
        public static readonly float SHOW_BULDING_MENU_DELAY = .2f;
        /// <summary>
        /// Measured in screen pixels and squared before the compare: a press that wandered at most
        /// 80 px (6400 ≤ 10000) can still toggle the menu, and one that reached 120 px (14400)
        /// hides it.
        /// </summary>
        public static readonly float MIN_DRAG_DISTANCE_FOR_BUILDING_MENU = 100;
        public readonly Module module;
        /// <summary>
        /// First selected point after the last finger-0 release; a double tap must land on it, and
        /// pressing it again keeps the building menu open.
        /// </summary>
        private MW2.Gameplay.Scene.Point lastSelectedPoint;
        /// <summary>
        /// Nearest non-graveyard point under finger 0's press; another finger going down clears it,
        /// so the release no longer counts as a tap on a point.
        /// </summary>
        private MW2.Gameplay.Scene.Point touchDownPoint;
        /// <summary>
        /// Time of the last finger-0 release that did not finish a double tap; it is null right
        /// after a double tap, so a third tap starts a new pair.
        /// </summary>
        private DateTime? fingerUpTime;
        /// <summary>
        /// Set when a press lands on the building menu; the next release is swallowed, and drags
        /// are ignored until then.
        /// </summary>
        private bool ignoreTouchUp;
        private bool hasDragged;
        private bool isMultiselectJustActivated;
        private Vector2 fingerDownPosition;
        /// <summary>
        /// Largest squared screen distance finger 0 has moved since its press; it decides whether
        /// the release still counts as a tap.
        /// </summary>
        private float maxSqrDistanceFromFingerDown;
        private Vector2 targetDragPosition;
        /// <summary>
        /// World position where the arrow is currently drawn; AnimateDrag moves it toward
        /// targetDragPosition.
        /// </summary>
        private Vector2 curentDragPosition;
        private readonly Player owner;
        /// <summary>
        /// Indexed by finger id, so ids at or above MAX_FINGERS_COUNT are dropped before any array
        /// access.
        /// </summary>
        private readonly bool[] fingerDown = new bool[TouchInputModule.MAX_FINGERS_COUNT];
        private readonly DateTime?[] touchDownTime = new DateTime?[TouchInputModule.MAX_FINGERS_COUNT];
        private readonly DateTime?[] touchUpTime = new DateTime?[TouchInputModule.MAX_FINGERS_COUNT];
        private bool _multiSelect;
        /// <summary>
        /// Makes the snapped arrow and path draw only once while the arrow rests on a point.
        /// </summary>
        private bool isArrowAtTarget;
        private MW2.Gameplay.Scene.Point arrowTarget;

        public TouchHandler(Module module, Player owner) {
            this.module = module;
            this.owner = owner;
            // When touch was this player's last input source, the Module's stored last points for
            // the player are cleared.
            if(JoystickInputModule.GetLastInputSource(owner.index) == MW2.Database.Input.InputSource.Touch) {
                this.module.SetLastPoints(this.owner, null);
            }
        }

        /// <summary>
        /// Starts at slot 1, so finger 0 alone never counts.
        /// </summary>
        private bool isSecondFingerPressed {
            get {
                for(int i = 1; i < fingerDown.Length; i++) {
                    if(fingerDown[i]) {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool isAllFingersUp {
            get {
                for(int i = 0; i < fingerDown.Length; i++) {
                    if(fingerDown[i]) {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool multiSelect {
            get
            {
                return _multiSelect;
            }
            set
            {
                // Only a real change clears the selection and updates every point's multiselect
                // mode.
                if(_multiSelect == value) {
                    return;
                }
                _multiSelect = value;

                module.ClearSelectedPoints(owner);
                // Turning multiselect on sets this flag, so the touch that raised the toggle does
                // not turn it straight back off in OnTouchUp.
                isMultiselectJustActivated = _multiSelect;

                var points = Battle.current.gameplay.points;
                for(int i = 0; i < points.Count; i++) {
                    var point = points[i];
                    point.SetMultiselectMode(_multiSelect);
                }
            }
        }

        public void OnDoubleTouch(Vector2 position, int fingerId) {
            var battle = Battle.current;
            if(battle == null || battle.status != Battle.Status.Started) {
                return;
            }

            var eventData = new MouseInputModule.MouseEventData();
            eventData.position = position;
            eventData.mouseDownPosition = position;
            eventData.isDoubleClick = true;

            var selectedPoints = module.GetSelectedPoints(owner);
            // With something already selected, the double tap is sent as a right-button click;
            // otherwise it is sent as a left-button click.
            eventData.actionButton = selectedPoints.Count != 0 ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
            module.OnPointerClick(eventData);

            module.onHideBuildingMenu.Invoke(owner, null);
        }

        /// <summary>
        /// Checks the current raycast of every finger slot, not only fingerId, and reports whether
        /// any of them hits something under a BuildingMenuComponent; it returns false when the
        /// event system's input module is not a WindowSystemInputModule.
        /// </summary>
        private static bool IsBuildingMenu(int fingerId) {
            var windowsSystemInputModule = EventSystem.current.currentInputModule as WindowSystemInputModule;
            if(windowsSystemInputModule != null) {
                for(int i = 0; i < TouchInputModule.MAX_FINGERS_COUNT; i++) {
                    var go = windowsSystemInputModule.GetCurrentRaycast(i).gameObject;
                    if(go != null) {
                        var buildingMenuComponent = go.FindReferenceParent<BuildingMenuComponent>();
                        if(buildingMenuComponent != null) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on each release. It succeeds only when all fingers are up and every slot has both a
        /// press and a release time. The latest press must come before the earliest release, which
        /// means all fingers were down together. Both the spread of press times and the spread of
        /// release times must fit in multiselectTouchMaxDuration seconds.
        /// </summary>
        private bool CheckMultiSelect() {
            var battle = Battle.current;
            if(battle == null) {
                return false;
            }

            for(int i = 0; i < fingerDown.Length; i++) {
                if(fingerDown[i]) {
                    return false;
                }
            }

            var now = DateTime.Now;
            var earliest = now;
            var latest = now;

            var getSucceeded = false;
            var isAssigned = false;
            for(int i = 0; i < touchDownTime.Length; i++) {
                var t = touchDownTime[i];
                if(!t.HasValue) {
                    return false;
                }

                if(!isAssigned || DateTime.Compare(earliest, t.Value) > 0) {
                    earliest = t.Value;
                    isAssigned = true;
                }

                if(!getSucceeded || DateTime.Compare(latest, t.Value) < 0) {
                    latest = t.Value;
                    getSucceeded = true;
                }
            }

            var earliestEnd = now;
            var latestEnd = now;

            isAssigned = false;
            getSucceeded = false;
            for(int i = 0; i < touchUpTime.Length; i++) {
                var t = touchUpTime[i];
                if(!t.HasValue) {
                    return false;
                }

                if(!isAssigned || DateTime.Compare(earliestEnd, t.Value) > 0) {
                    earliestEnd = t.Value;
                    isAssigned = true;
                }

                if(!getSucceeded || DateTime.Compare(latestEnd, t.Value) < 0) {
                    latestEnd = t.Value;
                    getSucceeded = true;
                }
            }

            // If any finger pressed at or after another finger let go, the fingers were never all
            // down at once.
            var compare = DateTime.Compare(latest, earliestEnd);
            if(compare >= 0) {
                return false;
            }

            // Seconds to milliseconds. With 0.2 this gives 200 ms: presses at 0, 50 and 120 ms and
            // releases at 400, 420 and 500 ms give a spread of 120 and 100, so the gesture passes.
            var maxDuration = battle.parameters.input.multiselectTouchMaxDuration * 1000;

            float pressDuration = Mathf.Abs((float)(latest - earliest).TotalMilliseconds);
            float upDuration = Mathf.Abs((float)(latestEnd - earliestEnd).TotalMilliseconds);

            if(pressDuration > maxDuration || upDuration > maxDuration) {
                return false;
            }

            // Timestamps are reset only on success, so the same presses cannot toggle multiselect
            // twice.
            for(int i = 0; i < touchDownTime.Length; i++) {
                touchDownTime[i] = null;
            }

            for(int i = 0; i < touchUpTime.Length; i++) {
                touchUpTime[i] = null;
            }

            multiSelect = !multiSelect;
            return true;
        }

        public void OnTouchDown(Vector2 position, int fingerId) {
            var battle = Battle.current;
            if(battle == null || battle.status != Battle.Status.Started || battle.isOffline) {
                return;
            }

            if(fingerId >= TouchInputModule.MAX_FINGERS_COUNT) {
                return;
            }

            fingerDown[fingerId] = true;
            touchDownTime[fingerId] = DateTime.Now;

            // Any press while multiselect is on clears the flag, so the finger-0 release that
            // follows turns multiselect off.
            if(multiSelect) {
                isMultiselectJustActivated = false;
            }

            // The press time is already recorded, so a press on the menu still takes part in the
            // multiselect gesture.
            if(IsBuildingMenu(fingerId)) {
                ignoreTouchUp = true;
                return;
            }

            if(fingerId != 0) {
                touchDownPoint = null;
            }

            if(fingerId == 0) {
                // Finger 0 pressed while another finger is held does nothing more, so it cannot
                // start a selection under the right-button press.
                if(isSecondFingerPressed) {
                    return;
                }
            }

            var eventData = new MouseInputModule.MouseEventData();
            eventData.position = position;
            eventData.mouseDownPosition = position;
            switch(fingerId) {
                case 0:
                    // Drag tracking restarts at every finger-0 press.
                    fingerDownPosition = position;
                    maxSqrDistanceFromFingerDown = 0;

                    hasDragged = false;

                    eventData.actionButton = PointerEventData.InputButton.Left;
                    var dragThreshold = battle.parameters.input.dragNearestThreshold;
                    module.OnPointerDown(eventData, dragThreshold, false);

                    position = module.ConvertScreenToWorld(position);
                    curentDragPosition = position;

                    var touchPoint = module.GetNearest(position, battle.parameters.input.touchNearestThreshold, IgnoreGraveyard);
                    touchDownPoint = touchPoint;
                    // Pressing the last selected point again leaves the building menu open;
                    // pressing anything else, or empty ground, hides it.
                    if(lastSelectedPoint != touchPoint || touchPoint == null) {
                        module.onHideBuildingMenu.Invoke(owner, null);
                    }
                    break;
                default:
                    module.onHideBuildingMenu.Invoke(owner, null);
                    eventData.actionButton = PointerEventData.InputButton.Right;
                    var threshold = battle.parameters.input.secondTouchNearestThreshold;
                    // A release immediately followed by a press sends a fresh right-button down at
                    // the position of each extra finger.
                    module.OnPointerUp(eventData, threshold, true);
                    module.OnPointerDown(eventData, threshold, true);
                    break;
            }
        }

        public void OnTouchUp(Vector2 position, int fingerId) {
            var battle = Battle.current;
            if(battle == null || battle.status != Battle.Status.Started || battle.isOffline) {
                return;
            }

            if(fingerId >= TouchInputModule.MAX_FINGERS_COUNT) {
                return;
            }

            fingerDown[fingerId] = false;
            touchUpTime[fingerId] = DateTime.Now;

            // The release that completes the multiselect gesture is used up and goes no further.
            if(CheckMultiSelect()) {
                return;
            }

            if(ignoreTouchUp) {
                ignoreTouchUp = false;
                return;
            }

            if(IsBuildingMenu(fingerId)) {
                battle.gameplay.HideArrow(owner);
                return;
            }

            // Only finger 0 releases select, open menus or double tap.
            if(fingerId > 0) {
                return;
            }

            var eventData = new MouseInputModule.MouseEventData();
            eventData.position = position;
            eventData.mouseDownPosition = position;

            eventData.actionButton = PointerEventData.InputButton.Right;
            // A plain tap uses touchNearestThreshold; after a drag, or in multiselect, it uses
            // touchDragNearestThreshold.
            float threshold = !hasDragged && (!multiSelect) ? battle.parameters.input.touchNearestThreshold : battle.parameters.input.touchDragNearestThreshold;
            // Pointer up and click go out only once the last finger lifts.
            if(isAllFingersUp){
                module.OnPointerUp(eventData, threshold, false);
                module.OnPointerClick(eventData, threshold);
            }

            battle.gameplay.HideArrow(owner);

            var selectedPoints = module.GetSelectedPoints(owner).ToList();

            hasDragged = false;
            var previousPoint = lastSelectedPoint;
            lastSelectedPoint = selectedPoints.Count > 0 ? selectedPoints[0] : null;

            if(isMultiselectJustActivated) {
                isMultiselectJustActivated = false;
            } else {
                multiSelect = false;
            }

            position = module.ConvertScreenToWorld(position);
            var touchPoint = module.GetNearest(position, threshold, IgnoreGraveyard);

            var now = DateTime.Now;

            var notMoreThenThreshold = MIN_DRAG_DISTANCE_FOR_BUILDING_MENU * MIN_DRAG_DISTANCE_FOR_BUILDING_MENU;
            // All three conditions are needed to toggle the menu: the same point at press and
            // release, a point actually found, and the finger never more than 100 px from where it
            // pressed.
            if(touchDownPoint == touchPoint && touchPoint != null && maxSqrDistanceFromFingerDown <= notMoreThenThreshold) {
                var pointInfo = touchPoint.info as PointInfo;
                // Points whose base is upgrading never toggle the menu; non-PointInfo points
                // always may.
                if(pointInfo == null || !pointInfo.baseModule.IsUpgrading()) {
                    module.onToggleBuildingMenu.Invoke(owner, touchPoint);
                }
            } else {
                module.onHideBuildingMenu.Invoke(owner, null);
            }

            // A double tap needs press and release on the point that was selected before this
            // release, and the previous finger-0 release within 300 ms.
            if(touchDownPoint == touchPoint && touchPoint == previousPoint && touchPoint != null) {
                if(fingerUpTime.HasValue) {
                    var t = now - fingerUpTime.Value;
                    if(t.TotalMilliseconds <= DOUBLE_TOUCH_INTERVAL * 1000) {
                        eventData.isDoubleClick = true;
                        eventData.isLeftButtonPressed = true;
                        eventData.isRightButtonPressed = false;
                        module.OnPointerClick(eventData, threshold);
                        fingerUpTime = null;
                        module.onHideBuildingMenu.Invoke(owner, null);
                    } else {
                        fingerUpTime = now;
                    }
                } else {
                    fingerUpTime = now;
                }
            } else {
                fingerUpTime = now;
            }
        }

        /// <summary>
        /// Passed to GetNearest; it returns true only for PointInfo objects whose base is not a
        /// graveyard.
        /// </summary>
        private static bool IgnoreGraveyard(MW2.Gameplay.Scene.SceneObject sceneObject) {
            var pointInfo = sceneObject.info as MW2.Gameplay.Modules.Gameplay.PointInfo;
            return pointInfo != null && (pointInfo.baseModule.type != PointInfo.Type.Graveyard);
        }

        public void OnTouchDrag(Vector2 position, int fingerId) {
            var battle = Battle.current;
            if(battle == null || battle.status != Battle.Status.Started || battle.isOffline) {
                return;
            }

            if(fingerId >= TouchInputModule.MAX_FINGERS_COUNT) {
                return;
            }

            if(ignoreTouchUp) {
                return;
            }

            if(fingerId != 0) {
                return;
            }

            // Measured in screen space before the conversion below, so the building-menu limit
            // works in pixels.
            var sqrDistFromDown = (position - fingerDownPosition).sqrMagnitude;
            maxSqrDistanceFromFingerDown = Mathf.Max(maxSqrDistanceFromFingerDown, sqrDistFromDown);

            var inputSettings = battle.parameters.input;
            
            position = module.ConvertScreenToWorld(position);

            if(multiSelect) {
                module.SelectPointsByTouchDrag(owner, position, inputSettings.multiSelectThreshold);
            }

            // hasDragged becomes true only when something is selected; otherwise the release uses
            // tap thresholds and no arrow animates.
            hasDragged = false;
            var selectedPoints = module.GetSelectedPoints(owner);
            if(selectedPoints == null || selectedPoints.Count == 0) {
                return;
            }

            arrowTarget = module.GetNearest(position, inputSettings.touchDragNearestThreshold, IgnoreGraveyard);

            hasDragged = true;
            // Snaps to a nearby point's position when there is one; otherwise it follows the
            // finger's world position.
            targetDragPosition = arrowTarget == null ? position : arrowTarget.GetPosition();
        }

        public void Update(float deltaTime) {
            AnimateDrag(deltaTime);
        }

        public void AdvanceTick(float deltaTime) {
        }

        /// <summary>
        /// Moves the arrow end at most moveArrowByDragVelocity units per second. With 20 units/s
        /// and 0.05 s per frame the step is 1 unit: a remaining gap of 0.8 snaps to the target, and
        /// a gap of 5 advances by 1. Snapping onto a point draws arrow and path once; a free target
        /// redraws every frame.
        /// </summary>
        private void AnimateDrag(float deltaTime) {
            if(!hasDragged) {
                return;
            }

            var battle = Battle.current;
            var selectedPoints = module.GetSelectedPoints(owner);
            if(selectedPoints == null || selectedPoints.Count == 0) {
                return;
            }

            var inputSettings = battle.parameters.input;
            var maxDelta = inputSettings.moveArrowByDragVelocity * deltaTime;
            var delta = targetDragPosition - curentDragPosition;
            if(delta.sqrMagnitude <= maxDelta * maxDelta) {
                curentDragPosition = targetDragPosition;
                if(arrowTarget == null) {
                    module.OnDrag(owner, selectedPoints, curentDragPosition, global::DirectionVisualizerComponent.ArrowMode.ShowArrow, false);
                } else {
                    if (!isArrowAtTarget) {
                        battle.gameplay.HideArrow(owner, true);
                        isArrowAtTarget = true;
                        module.OnDrag(owner, selectedPoints, arrowTarget, global::DirectionVisualizerComponent.ArrowMode.ShowArrow | global::DirectionVisualizerComponent.ArrowMode.ShowPath, true);
                    }
                }
            } else {
                // Leaving a point hides its path before the moving arrow is drawn again.
                if(isArrowAtTarget) {
                    isArrowAtTarget = false;
                    battle.gameplay.HideArrow(owner, true);
                }
                delta.Normalize();
                curentDragPosition += delta * maxDelta;
                module.OnDrag(owner, selectedPoints, curentDragPosition, global::DirectionVisualizerComponent.ArrowMode.ShowArrow, true);
            }
        }

        public void OnGameUnloaded() {
        }
    }
}
