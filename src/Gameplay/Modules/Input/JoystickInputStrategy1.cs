/*
 * Drives one player's battle cursor from a gamepad, keeping a selected origin point and, in
 * unit-move mode, a target point that an arrow is drawn to. Input arrives through
 * HandleJoystickInput, where mode changes are handled first, then action buttons; left-stick
 * events feed ProcessManualCursorMoving, and each Update moves a free manual point across the map.
 * Releasing the stick snaps that point to a nearby point: a short flick selects by direction, a
 * longer hold picks the nearest point. The list of selectable points is rebuilt from ownership or
 * from the active skill's point filter, and several methods refresh it before using the origin.
 * Short tag-keyed tweens animate the selector and arrow, and a skill change is applied on the next
 * Update.
 */
namespace MW2.Gameplay.Modules.Input
{
	using Database.EnergySkills;
	using Database.EnergySkills.Filters;
	using Database.EnergySkills.Modificators;
	using Database.Input;
	using MW2.Gameplay.Modules.Gameplay;
	using MW2.Gameplay.Scene;
	using Scene;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI.Windows;

    public class JoystickInputStrategy1 : JoystickInputStrategyBase
    {
        /// <summary>
        /// Speed of the manual point in world units per second at full stick deflection; at delta
        /// (1,0) and deltaTime 0.016 the point moves 40 units in that frame.
        /// </summary>
        public const float MANUAL_POINT_VELOCITY = 2500f;
        /// <summary>
        /// Multiplier on the origin's squared distance when picking the point nearest the cursor,
        /// so a slightly closer neighbour wins over the current origin.
        /// </summary>
        public const float AVOID_BUILDING_COEF = 1.5f;
        /// <summary>
        /// Radius passed to every PointsZone built here, one per point position.
        /// </summary>
        public const float POINT_BOUND_RADIUS = 150f;
        /// <summary>
        /// Points the player may select right now, rebuilt by RefreshAvaliablePoints: own points
        /// with no skill, or the points the active skill's filter accepts.
        /// </summary>
        private readonly List<PointInfo> avaliablePoints = new List<PointInfo>();
        /// <summary>
        /// Each tag is a private object so removeTweens cancels only this strategy's tween of that
        /// kind.
        /// </summary>
        private readonly object selectTargetPointTag = new object();
        private readonly object stickHoldCooldownTag = new object();
        private readonly object moveSelectorToOriginTag = new object();
        /// <summary>
        /// Animated end of the target arrow; FindPointInDirection measures from it in unit-move
        /// mode.
        /// </summary>
        private Vector2 targetPosition;
        private bool isMoveUnitsEnabled;
        /// <summary>
        /// Smoothed stick vector; UpdateManualCursor uses it for speed and direction, and
        /// StopStickMoving reads it as the flick direction.
        /// </summary>
        private Vector2 manualModeDirection;
        /// <summary>
        /// Zone over the available points only, rebuilt with the list; globalPointsZone covers
        /// every point and is built once per InitPositions.
        /// </summary>
        private PointsZone pointsZone;
        private PointsZone globalPointsZone;
        /// <summary>
        /// Last origin chosen here; the originPoint getter can write it back to the module, and
        /// OnOwnerChanged clears it when the point is lost.
        /// </summary>
        private PointInfo lastPointInfo;
        private PointInfo _breathingPoint;
        /// <summary>
        /// Fallback origin used when the module reports none, e.g. by ResetManualPoint and
        /// MoveUnits.
        /// </summary>
        private PointInfo originPointCandidate;
        private PointInfo targetPoint;
        private Vector2 lastTargettingDirection;
        private Vector2 _manualPoint;
        /// <summary>
        /// Set when a point is picked by direction; OnCursorMovingDone clears it unless
        /// isDpadPressed is set.
        /// </summary>
        private bool isCursorInMove;
        private bool isDpadPressed;
        private SkillElement skillElement;
        private SkillPointsFilter skillPointsFilter;
        /// <summary>
        /// Deferred work from SetSkillElement, run once and cleared by the next Update.
        /// </summary>
        private System.Action setSkillAction;

        public JoystickInputStrategy1(Module module, Player owner) : base(module, owner)
        {
            this.InitPositions();
        }

        private bool isManualMove { get; set; }

        /// <summary>
        /// Reading this property is not a pure read: the getter asks the module for the owner's
        /// last point and may call SetLastPoint through the setter. The setter records a non-null
        /// value in lastPointInfo and always forwards it to the module; null clears the module's
        /// entry but keeps lastPointInfo.
        /// </summary>
        private PointInfo originPoint
        {
            get
            {
                Point lastPoint = this.module.GetLastPoint(this.owner);
                    if (lastPoint != null)
                    {
                        return lastPoint.info as PointInfo;
                    }
                    // With nothing selectable there is no origin to fall back to.
                    if (this.avaliablePoints.Count == 0)
                    {
                        return null;
                    }
                    if (this.lastPointInfo != null)
                    {
                        this.originPoint = this.lastPointInfo;
                    }
                    PointInfo candidate = lastPoint != null ? (lastPoint.info as PointInfo) : null;
                    if ((candidate != null) && !this.avaliablePoints.Contains(candidate))
                    {
                        candidate = this.GetNearestAvaliablePoint(candidate);
                        if (candidate == null)
                        {
                            if (this.lastPointInfo != null)
                            {
                                this.module.SetLastPoint(this.owner, this.lastPointInfo.viewController);
                            }
                            return this.lastPointInfo;
                        }
                        this.lastPointInfo = candidate;
                    }
                    return candidate;
            }
            set
            {
                if (value != null)
                {
                    this.lastPointInfo = value;
                    this.module.SetLastPoint(this.owner, value.viewController);
                }
                else
                {
                    this.module.SetLastPoint(this.owner, null);
                }
            }
        }

        /// <summary>
        /// Point highlighted while the stick hovers; the setter deselects the old visual and
        /// selects the new one, and assigning the current value does nothing, so repeated per-frame
        /// assignments cause no flicker.
        /// </summary>
        private PointInfo breathingPoint
        {
            get
            {
                return this._breathingPoint;
            }
            set
            {
                    if (this._breathingPoint == value)
                    {
                        return;
                    }
                    if (((this.breathingPoint != null) && (this.breathingPoint.viewController != null)) && (this.breathingPoint.viewController.visual != null))
                    {
                        this.breathingPoint.viewController.visual.OnDeselect();
                    }
                    this._breathingPoint = value;
                    if (((this.breathingPoint != null) && (this.breathingPoint.viewController != null)) && (this.breathingPoint.viewController.visual != null))
                    {
                        this.breathingPoint.viewController.visual.OnSelect(this.owner);
                    }
            }
        }

        /// <summary>
        /// True while a skill is active that has no point filter, i.e. it does not target points,
        /// so the selector stays hidden.
        /// </summary>
        private bool isNeedToHideSelector
        {
            get
            {
                return ((this.skillElement != null) && (this.skillPointsFilter == null));
            }
        }

        private Vector2 manualPoint
        {
            get
            {
                return this._manualPoint;
            }
            // Besides storing the value, forwards it to battle input without screen conversion,
            // but only while the owner's last input source is the joystick.
            set
            {
                this._manualPoint = value;
                if (JoystickInputModule.GetLastInputSource(this.owner.localIndex) == InputSource.Joystick)
                {
                    Battle.current.input.OnMoveWithoutScreenConversion(this.owner, value);
                }
            }
        }

        public override Vector2 CurrentPosition
        {
            get {
				return this.manualPoint;
			}
        }

        /// <summary>
        /// In unit-move mode this is the target's position (zero if none); otherwise the origin's
        /// position, or the selector's when there is no origin.
        /// </summary>
        public Vector2 cursorPosition
        {
            get
            {
                if (this.isMoveUnitsEnabled)
                {
                    return (this.targetPoint != null) ? this.targetPoint.GetPosition() : Vector2.zero;
                }
                return (this.originPoint != null) ? this.originPoint.GetPosition() : this.GetSelectorPosition();
            }
        }

        public override void OnRestart()
        {
            base.OnRestart();
            this.InitPositions();
        }

        /// <summary>
        /// A skill counts only while activated and neither complete nor cancelled; otherwise the
        /// list falls back to the player's own points.
        /// </summary>
        public void RefreshAvaliablePoints()
        {
            SkillElement skillElement = this.skillElement;
            if (skillElement != null)
            {
                if (!skillElement.isActivated || skillElement.isComplete || skillElement.isCancelled)
                {
                    skillElement = null;
                }
            }
                // Cleared and refilled in place, so callers holding this list see the new
                // contents.
                this.avaliablePoints.Clear();
                int index = 0;
                while (index < Battle.current.gameplay.points.Count)
                {
                    PointInfo info = Battle.current.gameplay.points[index];
                        if (skillElement == null)
                        {
                            if (Battle.current.players.IsMy(this.owner, info.viewController))
                            {
                                this.avaliablePoints.Add(info);
                            }
                        }
                        else if ((this.skillPointsFilter == null) || this.skillPointsFilter.TestPoint(info, this.owner, skillElement, true))
                        {
                            if (!info.HasSkill(skillElement))
                            {
                                this.avaliablePoints.Add(info);
                            }
                        }
                    index++;
                }
                // The zone is rebuilt on every refresh so stick clamping follows the current list.
                this.pointsZone = new PointsZone(this.avaliablePoints.Select<PointInfo, Vector2>(x => x.GetPosition()).ToList<Vector2>(), POINT_BOUND_RADIUS);
        }

        /// <summary>
        /// Starts from the player's most valuable point: it becomes origin and candidate, its
        /// nearest other non-graveyard point becomes the target, and the selector is shown on it.
        /// With the DefaultHouseNotSelected flag only the zones and list are built.
        /// </summary>
        private void InitPositions()
        {
            List<PointInfo> points = Battle.current.gameplay.points;
            this.globalPointsZone = new PointsZone(points.Select<PointInfo, Vector2>(x => x.GetPosition()).ToList<Vector2>(), POINT_BOUND_RADIUS);
            this.RefreshAvaliablePoints();
            PointInfo pointWithMaxValue = this.GetPointWithMaxValue();
                if (pointWithMaxValue == null)
                {
                    return;
                }
                    if (!Battle.current.ContainsFlag(BattleFlags.DefaultHouseNotSelected))
                    {
                        PointInfo startPoint = pointWithMaxValue;
                        this.originPoint = startPoint;
                        this.originPointCandidate = startPoint;
                        this.targetPoint = this.FindNearestPoint(pointWithMaxValue);
                        this.targetPosition = (this.targetPoint != null) ? this.targetPoint.GetPosition() : pointWithMaxValue.GetPosition();
                        this.ShowSelector(this.originPoint.viewController);
                    }

        }

        private void ShowSelector(SceneObject obj)
        {
                if (this.isNeedToHideSelector)
                {
                    return;
                }
                Battle.current.gameplay.ShowSelector(this.owner, obj, null);
        }

        /// <summary>
        /// Searches every point, not just own ones, skipping origin and graveyards, by squared
        /// distance; returns null when nothing else exists.
        /// </summary>
        private PointInfo FindNearestPoint(PointInfo origin)
        {
            List<PointInfo> points = Battle.current.gameplay.points;
            return (from x in points.Where<PointInfo>(x => x != origin && x.baseModule.type != PointInfo.Type.Graveyard).ToList<PointInfo>() orderby (origin.GetPosition() - x.GetPosition()).sqrMagnitude select x).FirstOrDefault<PointInfo>();
        }

        /// <summary>
        /// Own non-graveyard available points sorted ascending by value, so the last is the
        /// maximum; on a tie the stable sort makes the later one in the list win.
        /// </summary>
        private PointInfo GetPointWithMaxValue()
        {
            IOrderedEnumerable<PointInfo> source = from x in this.avaliablePoints
                where x.GetOwner() == this.owner && x.baseModule.type != PointInfo.Type.Graveyard
                orderby x.GetValue()
                select x;
            return source.LastOrDefault<PointInfo>();
        }

        /// <summary>
        /// Only records lastPointInfo; a non-PointInfo argument stores null.
        /// </summary>
        public override void OnOriginPointsChanged(SceneObjectInfo info)
        {
            base.OnOriginPointsChanged(info);
            if (info == null)
            {
                return;
            }
            PointInfo pointInfo = info as PointInfo;
            this.lastPointInfo = pointInfo;
        }

        /// <summary>
        /// Re-anchors the manual point on the origin after a skill is used, taking
        /// originPointCandidate when the module has no origin.
        /// </summary>
        private void ResetManualPoint()
        {
            if(Battle.current == null)
            {
                return;
            }

            if (this.originPoint == null)
            {
                this.originPoint = this.originPointCandidate;
            }

            if(this.originPoint == null)
            {
                return;
            }
            
            this.manualPoint = this.originPoint.GetPosition();
            this.ShowSelector(this.originPoint.viewController);
            // In move mode the manual point is moved on to the target so the next stick push
            // starts from it.
            if(this.isMoveUnitsEnabled)
            {
                this.manualPoint = this.targetPoint == null ? this.originPoint.GetPosition() : this.targetPoint.GetPosition();
            }
        }
		
        /// <summary>
        /// Reacts only when the event carries a mode and that mode flips unit-move on or off; the
        /// same mode again returns early.
        /// </summary>
        private void HandleUnitMoveMode(JoystickEventData eventData)
        {
                if (this.originPoint == null)
                {
                    return;
                }
                if (!eventData.useMode)
                {
                    return;
                }
                bool isMoveUnitsEnabled = this.isMoveUnitsEnabled;
                this.isMoveUnitsEnabled = eventData.mode == Mode.UnitsMove;
                if (isMoveUnitsEnabled == this.isMoveUnitsEnabled)
                {
                    return;
                }
                // Move mode needs an origin the player owns; otherwise the flag is forced back
                // off.
                if ((this.originPoint != null) && !Battle.current.players.IsMy(this.owner, this.originPoint.viewController))
                {
                    this.isMoveUnitsEnabled = false;
                }
                // Pending flick and target tweens belong to the previous mode and are dropped so
                // they cannot fire afterwards.
                TweenerGlobal.gameTimeInstance.removeTweens(this.stickHoldCooldownTag);
                TweenerGlobal.gameTimeInstance.removeTweens(this.selectTargetPointTag);
                if (this.isMoveUnitsEnabled)
                {
                    // A stick held while entering move mode first settles the origin: clearing the
                    // flag makes ProcessAxisDrop snap the origin, with its own distance weighted
                    // by 150 so another point near the cursor is preferred.
                    if (this.isManualMove)
                    {
                        this.isMoveUnitsEnabled = false;
                        this.ProcessAxisDrop(150f);
                        this.isMoveUnitsEnabled = true;
                    }
                    if (this.originPoint == null)
                    {
                        this.originPoint = this.GetNearestAvaliablePoint(this.originPoint);
                    }
                    if (this.targetPoint == null)
                    {
                        this.targetPoint = this.FindNearestPoint(this.originPointCandidate);
                    }
                    if (this.originPoint != null)
                    {
                        // Origin and target must differ for an arrow; a clash picks the nearest
                        // other point as target.
                        if (this.originPoint == this.targetPoint)
                        {
                            this.targetPoint = this.FindNearestPoint(this.originPointCandidate);
                        }
                        this.OnDrag(this.originPoint, this.targetPoint);
                    }
                    else if ((this.originPointCandidate != null) && (this.targetPoint != null))
                    {
                        if (this.originPointCandidate == this.targetPoint)
                        {
                            this.targetPoint = this.FindNearestPoint(this.originPointCandidate);
                        }
                        this.OnDrag(this.originPointCandidate, this.targetPoint);
                    }
                    if ((this.targetPoint != null) || (this.originPoint != null))
                    {
                        this.manualPoint = (this.targetPoint == null) ? this.originPoint.GetPosition() : this.targetPoint.GetPosition();
                    }
                }
                else
                {
                    // Leaving move mode hides the arrow and parks the manual point on the last
                    // target.
                    Battle.current.gameplay.HideArrow(this.owner, false);
                    if (this.targetPoint != null)
                    {
                        this.manualPoint = this.targetPoint.GetPosition();
                    }
                }
                // Any mode switch resets stick state, so a held stick must be pushed again.
                this.manualModeDirection = Vector2.zero;
                this.isManualMove = false;
        }

        /// <summary>
        /// Ignores non-joystick events and events while the HUD is inactive. Mode handling runs
        /// before actions, so a percentage button in the same event already sees the new mode.
        /// </summary>
        public override void HandleJoystickInput(JoystickEventData eventData)
        {
                if (eventData.inputSource != InputSource.Joystick)
                {
                    return;
                }
                if ((Battle.current != null) && (Battle.current.GetRoot().hudScreen.GetActiveState() == ActiveState.Inactive))
                {
                    return;
                }
                this.HandleUnitMoveMode(eventData);
                if (eventData.useAction)
                {
                    // Every action first asks to close the building menu.
                    this.module.onTryToHideBuildingMenu.Invoke(this.owner, null);
                    switch (eventData.action)
                    {
                        case Action.Percent25:
                            this.MoveUnits(0.25f, eventData);
                            break;

                        case Action.Percent50:
                            this.MoveUnits(0.5f, eventData);
                            break;

                        case Action.Percent75:
                            this.MoveUnits(0.75f, eventData);
                            break;

                        case Action.Percent100:
                            this.MoveUnits(1f, eventData);
                            break;

                        case Action.UpgradeToNextLevel:
                            if (this.originPoint != null)
                            {
                                this.originPoint.viewController.OnPointerDoubleClick(this.owner);
                            }
                            break;

                        case Action.ActivateCurrentSkill:
                            if (this.skillElement != null)
                            {
                                this.skillElement.skillItem.OnMouseDown(this.skillElement.mousePosition, PointerEventData.InputButton.Left);
                            }
                            break;

                        case Action.CancelCurrentSkill:
                            Battle.current.skills.CancelAll(this.owner, null, false);
                            break;

                        default:
                            // Remaining actions go to stick handling, which ignores everything but
                            // the left stick.
                            this.ProcessManualCursorMoving(eventData);
                            break;
                    }
                }
                else if (eventData.mode == Mode.UpgradeMenu)
                {
                    PointInfo originPoint = this.originPoint;
                    if (originPoint != null)
                    {
                        this.module.onToggleBuildingMenu.Invoke(this.owner, originPoint.viewController);
                    }
                }
                // Switching to any non-default mode cancels the active skill.
                if ((eventData.useMode && (eventData.mode != Mode.Default)) && (this.skillElement != null))
                {
                    Battle.current.skills.CancelAll(this.owner, null, false);
                }
        }

        /// <summary>
        /// On stick release: if the 0.1s hold tween is still registered the push counts as a flick
        /// and a point is picked by direction, falling back to the nearest point; a longer hold
        /// snaps straight to the nearest point.
        /// </summary>
        private void StopStickMoving()
        {
                this.isCursorInMove = false;
                if ((this.skillElement == null) || (this.skillPointsFilter != null))
                {
                    if (TweenerGlobal.gameTimeInstance.hasTag(this.stickHoldCooldownTag))
                    {
                        TweenerGlobal.gameTimeInstance.removeTweens(this.stickHoldCooldownTag);
                        // A near-zero vector has no usable direction, so no point is picked.
                        if (this.manualModeDirection.sqrMagnitude > 0.001f)
                        {
                            Vector2 manualModeDirection = this.manualModeDirection;
                            manualModeDirection.Normalize();
                            this.lastTargettingDirection = manualModeDirection;
                            if (!this.SelectPointByDirection(this.lastTargettingDirection))
                            {
                                this.ProcessAxisDrop(AVOID_BUILDING_COEF);
                            }
                        }
                    }
                    else
                    {
                        this.ProcessAxisDrop(AVOID_BUILDING_COEF);
                    }
                }
                else if ((this.skillElement != null) && (this.skillPointsFilter != null))
                {
                    this.ProcessAxisDrop(AVOID_BUILDING_COEF);
                }
                this.isManualMove = false;
                this.manualModeDirection = Vector2.zero;
        }

        /// <summary>
        /// Animates the selector over 0.1s from where it is to the origin, or with a point filter
        /// to the accepted point nearest the manual point. manualPoint jumps to the destination at
        /// once, so stick movement during the animation starts from there.
        /// </summary>
        private void MoveSelectorToOrigin()
        {
            PointInfo originPoint = this.originPoint;
                if (this.skillPointsFilter != null)
                {
                    Point point = this.module.GetNearest(this.manualPoint, -1f, view => this.skillPointsFilter.TestPoint(view.info as PointInfo, this.owner, this.skillElement, true), false);
                    if (point == null)
                    {
                        return;
                    }
                    originPoint = point.info as PointInfo;
                }
                if (originPoint == null)
                {
                    return;
                }
                TweenerGlobal.gameTimeInstance.removeTweens(this.moveSelectorToOriginTag);
                Vector2 pos = this.GetSelectorPosition();
                Vector2 target = originPoint.GetPosition();
                this.manualPoint = target;
                // The lerp runs in the update callback, which checks Battle.current and the hide
                // rule on every step because either can change mid-animation.
                TweenerGlobal.gameTimeInstance.addTween(this.moveSelectorToOriginTag, 0.1f, 0f, 1f).tag(this.moveSelectorToOriginTag, null).onUpdate((o, val) => {
                    Vector2 vector = Vector2.Lerp(pos, target, val);
                    if (!this.isNeedToHideSelector && (Battle.current != null))
                    {
                        Battle.current.gameplay.SetSelectorPosition(this.owner, vector);
                    }
                });

        }

        /// <summary>
        /// Returns true when the left-stick event was consumed. The first analog or down event of a
        /// push starts the 0.1s hold tween and anchors the manual point on the target in move mode,
        /// or on the origin with no skill.
        /// </summary>
        private bool ProcessManualCursorMoving(JoystickEventData eventData)
        {
            if (((Battle.current == null) || (Battle.current.status != Battle.Status.Started)) || (eventData.action != Action.LeftStick))
            {
                return false;
            }
            if (eventData.actionType == JoystickActionType.Up)
            {
                this.StopStickMoving();
                return true;
            }
            if ((eventData.actionType != JoystickActionType.Analog) && (eventData.actionType != JoystickActionType.Down))
            {
                return false;
            }
                if (!this.isManualMove)
                {
                    TweenerGlobal.gameTimeInstance.removeTweens(this.stickHoldCooldownTag);
                    TweenerGlobal.gameTimeInstance.addTween(this.stickHoldCooldownTag, 0.1f, 0f, 0f).tag(this.stickHoldCooldownTag, Battle.current);
                    if ((this.skillElement == null) || (this.skillPointsFilter != null))
                    {
                        PointInfo point = (this.targetPoint != null) ? this.targetPoint : this.originPoint;
                            if (this.isMoveUnitsEnabled && (point != null))
                            {
                                this.manualPoint = point.GetPosition();
                            }
                            else if (this.skillElement == null)
                            {
                                if (this.originPoint == null)
                                {
                                    this.originPoint = this.GetNearestAvaliablePoint(this.originPoint);
                                }
                                if (this.originPoint == null)
                                {
                                    return false;
                                }
                                this.manualPoint = this.originPoint.GetPosition();
                            }
                    }
                }
                this.isManualMove = true;
                // A shrinking input is eased: from (1,0) to (0.2,0) the direction becomes 1 + (0.2
                // − 1) × 0.7 = 0.44 on x, so release decays instead of stopping dead; a larger
                // input is taken at once.
                if (eventData.delta.sqrMagnitude < this.manualModeDirection.sqrMagnitude)
                {
                    this.manualModeDirection = Vector2.Lerp(this.manualModeDirection, eventData.delta, 0.7f);
                }
                else
                {
                    this.manualModeDirection = eventData.delta;
                }
                return true;
        }

        /// <summary>
        /// Linear scan by squared distance from the given point, or from the origin; with no
        /// reference point the most valuable own point is returned, and null when the list is
        /// empty.
        /// </summary>
        private PointInfo GetNearestAvaliablePoint(PointInfo nearest = null)
        {
            if (this.avaliablePoints.Count == 0)
            {
                return null;
            }
            PointInfo origin = nearest ?? this.originPoint;
            if (origin == null)
            {
                return this.GetPointWithMaxValue();
            }
            Vector2 position = origin.GetPosition();
            float minDistance = float.PositiveInfinity;
            PointInfo nearestPoint = null;
            int index = 0;
            while (index < this.avaliablePoints.Count)
            {
                PointInfo point = this.avaliablePoints[index];
                float distance = (point.GetPosition() - position).sqrMagnitude;
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestPoint = point;
                    }
                    index++;
            }
            return nearestPoint;
        }

        /// <summary>
        /// Picks an own available point on the cursor's side of the origin (dot product of
        /// point-from-origin and cursor-from-origin at least zero), ranked by squared distance to
        /// the cursor with the origin's multiplied by the coefficient. Example: origin 100 away
        /// scores 10000 × 1.5 = 15000, a neighbour 110 away scores 12100 and wins.
        /// </summary>
        private PointInfo GetNearestToCursorPoint(float avoidOriginBuildingCoeff = AVOID_BUILDING_COEF)
        {
                if (this.originPoint == null)
                {
                    // With no origin, the candidate or the most valuable own point is committed as
                    // origin before measuring.
                    this.originPoint = this.originPointCandidate ?? this.GetPointWithMaxValue();
                }
                if (this.originPoint == null)
                {
                    return null;
                }
                Vector2 oPosition = this.originPoint.GetPosition();
                Vector2 dir = this.manualPoint - oPosition;
                List<PointInfo> avaliablePoints = this.avaliablePoints;
                IOrderedEnumerable<PointDistance<PointInfo, float>> source = 
                    from x in avaliablePoints
                    where (x.viewController != null) && (Battle.current.players.IsMy(this.owner, x.viewController) && (Vector2.Dot(x.GetPosition() - oPosition, dir) >= 0f))
                    select x into info
                    select new PointDistance<PointInfo, float>(info, (info.GetPosition() - this.manualPoint).sqrMagnitude * ((info != this.originPoint) ? 1f : avoidOriginBuildingCoeff)) into x
                    orderby x.sqrMagnitude
                    select x;
                PointDistance<PointInfo, float> nearest = source.FirstOrDefault();
                return ((nearest == null) ? null : nearest.point);
        }

        /// <summary>
        /// Sets origin and candidate together; null leaves them unchanged.
        /// </summary>
        private void SetNearestToCursorPoint(float avoidOriginBuildingCoeff = AVOID_BUILDING_COEF)
        {
                PointInfo nearestToCursorPoint = this.GetNearestToCursorPoint(avoidOriginBuildingCoeff);
                if (nearestToCursorPoint != null)
                {
                    this.originPoint = this.originPointCandidate = nearestToCursorPoint;
                }
        }

        /// <summary>
        /// Snaps the cursor after a stick hold. Outside move mode the origin moves to the point
        /// nearest the cursor and the selector animates there. In move mode the nearest
        /// non-graveyard point other than the origin, from all points, becomes the target; if none
        /// exists the arrow is hidden.
        /// </summary>
        private void ProcessAxisDrop(float avoidOriginBuildingCoeff = AVOID_BUILDING_COEF)
        {
                if (!this.isMoveUnitsEnabled)
                {
                    this.SetNearestToCursorPoint(avoidOriginBuildingCoeff);
                    this.MoveSelectorToOrigin();
                }
                else
                {
                    List<PointInfo> points = Battle.current.gameplay.points;
                    PointInfo info = (from x in points.Where<PointInfo>(x => x != this.originPoint && x.baseModule.type != PointInfo.Type.Graveyard).ToList<PointInfo>() orderby (x.GetPosition() - this.manualPoint).sqrMagnitude select x).FirstOrDefault<PointInfo>();
                    if (info == null)
                    {
                        Battle.current.gameplay.HideArrow(this.owner, false);
                    }
                    else
                    {
                        this.targetPoint = info;
                        this.targetPosition = this.targetPoint.GetPosition();
                        this.SelectTargetPoint(this.originPoint, this.manualPoint, this.targetPoint, null);
                    }
                }
            }

        /// <summary>
        /// Predicate for GetNearest in move mode: the origin, non-PointInfo objects and graveyards
        /// are rejected.
        /// </summary>
        private bool IgnoreGraveyard(SceneObject sceneObject)
        {
                if (sceneObject.info == this.originPoint)
                {
                    return false;
                }
                PointInfo info = sceneObject.info as PointInfo;
                return ((info != null) && (info.baseModule.type != PointInfo.Type.Graveyard));
        }

        /// <summary>
        /// Per-frame stick movement, only during a started battle with the HUD active, joystick as
        /// last input and a push in progress.
        /// </summary>
        private void UpdateManualCursor(float deltaTime)
        {
                if ((((Battle.current == null) || (Battle.current.status != Battle.Status.Started)) || (Battle.current.GetRoot().hudScreen.GetActiveState() == ActiveState.Inactive)) || ((JoystickInputModule.GetLastInputSource(this.owner.localIndex) != InputSource.Joystick) || !this.isManualMove))
                {
                    return;
                }
                if (this.manualModeDirection.sqrMagnitude < 0.0001f)
                {
                    return;
                }
                // The point moves before the origin check, so it still moves with no origin.
                this.manualPoint += (this.manualModeDirection * MANUAL_POINT_VELOCITY) * deltaTime;
                if (this.originPoint == null)
                {
                    return;
                }
                if (this.isMoveUnitsEnabled)
                {
                    // In move mode the cursor is clamped against every point; a point within
                    // dropNearestThreshold draws the arrow to that point, otherwise the arrow
                    // follows the raw cursor. When the snap point is the origin no new arrow is
                    // drawn.
                    this.manualPoint = this.globalPointsZone.FilterPoint(this.manualPoint, this.manualModeDirection);
                    Point point = this.module.GetNearest(this.manualPoint, Battle.current.parameters.input.dropNearestThreshold, this.IgnoreGraveyard, false);
                    if (point == null)
                    {
                        Battle.current.gameplay.ShowArrow(this.owner, this.originPoint.GetPosition(), this.manualPoint, true, DirectionVisualizerComponent.ArrowMode.ShowArrow);
                    }
                    else if (this.originPoint != point.info)
                    {
                        Battle.current.gameplay.ShowArrow(this.owner, this.originPoint.GetPosition(), point.GetPosition(), true, DirectionVisualizerComponent.ArrowMode.ShowArrow);
                    }
                }
                else
                {
                    if ((this.skillElement == null) || (this.skillPointsFilter != null))
                    {
                        // Outside move mode the cursor is clamped to the selectable points and the
                        // nearest one is highlighted; a skill without a point filter clamps
                        // against all points and highlights nothing.
                        this.manualPoint = this.pointsZone.FilterPoint(this.manualPoint, this.manualModeDirection);
                        this.breathingPoint = this.GetNearestToCursorPoint(AVOID_BUILDING_COEF);
                    }
                    else
                    {
                        this.manualPoint = this.globalPointsZone.FilterPoint(this.manualPoint, this.manualModeDirection);
                    }
                    if (!this.isNeedToHideSelector)
                    {
                        Battle.current.gameplay.SetSelectorPosition(this.owner, this.manualPoint);
                    }
                }
        }

        /// <summary>
        /// Returns false when no point lies in the direction, which also clears the cursor-move
        /// flags. In move mode the target changes and the arrow animates; otherwise the origin
        /// jumps to the found point.
        /// </summary>
        private bool SelectPointByDirection(Vector2 direction)
        {
            PointInfo pointInDirection = this.FindPointInDirection(direction);
                if (this.isMoveUnitsEnabled)
                {
                    if (pointInDirection != null)
                    {
                        this.targetPoint = pointInDirection;
                    }
                    PointInfo originPoint = this.originPoint ?? this.originPointCandidate;
                    this.SelectTargetPoint(originPoint, this.manualPoint, this.targetPoint, new System.Action(this.OnCursorMovingDone));
                }
                else
                {
                    if (pointInDirection != null)
                    {
                        this.originPointCandidate = pointInDirection;
                        this.originPoint = this.originPointCandidate;
                        this.manualPoint = this.originPoint.GetPosition();
                        this.OnCursorMovingDone();
                        this.MoveSelectorToOrigin();
                    }
                }
                if (pointInDirection == null)
                {
                    this.isDpadPressed = false;
                    this.isCursorInMove = false;
                    return false;
                }
                this.isCursorInMove = true;
                return true;
        }

        /// <summary>
        /// Returns zero when the selector cannot be found or created for the origin.
        /// </summary>
        private Vector2 GetSelectorPosition()
        {
            if (!Battle.current.gameplay.CheckAndCreateSelector(this.owner, this.originPoint))
            {
                return Vector2.zero;
            }
            return Battle.current.gameplay.GetSelectionPosition(this.owner);
        }

        /// <summary>
        /// Measures from the selector, or the animated target end in move mode. Y offsets are
        /// divided by the world aspect ratio. Candidates need a cosine of at least 0.173 to the
        /// direction, about 80°. Scores are (90 − angle)³ / distance², and LastOrDefault takes the
        /// highest after the ascending sort.
        /// </summary>
        private PointInfo FindPointInDirection(Vector2 direction)
        {
            direction.Normalize();
            Vector2 cursorPosition = !this.isMoveUnitsEnabled ? this.GetSelectorPosition() : this.targetPosition;
            PlayersModule playersModule = Battle.current.players;
            PointInfo avoidPoint = !this.isMoveUnitsEnabled ? this.originPoint : this.targetPoint;
            // Outside move mode only own available points count; in move mode every point does,
            // except origin, candidate and current target.
            List<PointInfo> collection = !this.isMoveUnitsEnabled ? this.avaliablePoints : Battle.current.gameplay.points;
            List<PointInfo> source = collection.Where<PointInfo>(delegate (PointInfo x) {
                    if (x.baseModule.type == PointInfo.Type.Graveyard)
                    {
                        return false;
                    }
                    if (x == this.originPoint)
                    {
                        return false;
                    }
                    if (this.isMoveUnitsEnabled && (x == this.targetPoint))
                    {
                        return false;
                    }
                    if (this.isMoveUnitsEnabled)
                    {
                        if (x == this.originPointCandidate)
                        {
                            return false;
                        }
                    }
                    else if (!playersModule.IsMy(this.owner, x.viewController))
                    {
                        return false;
                    }
                    Vector2 lhs = x.GetPosition() - cursorPosition;
                    lhs.y /= Battle.current.parameters.world.aspectRatio;
                    lhs.Normalize();
                    return (Vector2.Dot(direction, lhs) >= 0.173f);
                })
                .OrderBy<PointInfo, float>(delegate (PointInfo x) {
                    Vector2 vector = x.GetPosition() - cursorPosition;
                    vector.y /= Battle.current.parameters.world.aspectRatio;
                    float distanceSq = Mathf.Pow(vector.magnitude, 2f);
                    float angleWeight = Mathf.Pow(90f - Vector2.Angle(vector, direction), 1.5f);
                    // Squaring the 1.5 power gives a cube: angle 0 at distance 100 scores 729000 /
                    // 10000 = 72.9, angle 30 at distance 50 scores 216000 / 2500 = 86.4, so the
                    // nearer off-axis point wins.
                    angleWeight *= angleWeight;
                    return ((angleWeight / distanceSq) * ((x != avoidPoint) ? 1f : 1.5f));
                })
                .ToList<PointInfo>();
            return source.LastOrDefault<PointInfo>();
        }

        /// <summary>
        /// Sends the given fraction of units from origin (or candidate) to target, only in move
        /// mode and only when both exist and differ.
        /// </summary>
        private void MoveUnits(float value, JoystickEventData eventData)
        {
                if (!this.isMoveUnitsEnabled)
                {
                    return;
                }
                PointInfo info = this.originPoint ?? this.originPointCandidate;
                if (((info == null) || (this.targetPoint == null)) || (this.targetPoint == info))
                {
                    return;
                }
                base.module.SetUnitsPercent(this.owner, value);
                if (eventData.inputSource == InputSource.Joystick)
                {
                    base.module.OnMoveUnits(this.owner, info.viewController, this.targetPoint.viewController, false, false);
                }
        }

        /// <summary>
        /// Draws the arrow with its path; does nothing outside move mode or for a missing or
        /// identical pair.
        /// </summary>
        private void OnDrag(PointInfo from, PointInfo to)
        {
                if (((!this.isMoveUnitsEnabled || (from == to)) || (from == null)) || (to == null))
                {
                    return;
                }
                Battle.current.gameplay.ShowArrow(this.owner, from.viewController, to.viewController, true, DirectionVisualizerComponent.ArrowMode.ShowArrow | DirectionVisualizerComponent.ArrowMode.ShowPath);
        }

        /// <summary>
        /// Animates targetPosition along the line from the cursor to the target over 0.1s. The
        /// previous animation is cancelled first, so only the latest selection completes.
        /// Completion puts targetPosition on the target, draws the arrow and runs the callback.
        /// </summary>
        private void SelectTargetPoint(PointInfo origin, Vector2 from, PointInfo to, System.Action callback = null)
        {
                if (to == null)
                {
                    return;
                }
                TweenerGlobal.gameTimeInstance.removeTweens(this.selectTargetPointTag);
                Math.Line2D line = new Math.Line2D(from, to.GetPosition());
                float t = 0.1f;
                TweenerGlobal.gameTimeInstance.addTween(this.selectTargetPointTag, t, 0f, 1f).onUpdate((obj, value) => {
                    // Frames after leaving move mode or without an origin do nothing, but
                    // completion still runs.
                    if (this.isMoveUnitsEnabled)
                    {
                        if (origin == null)
                        {
                            return;
                        }
                        Vector2 point = line.GetPoint(value);
                        this.targetPosition = point;
                        Battle.current.gameplay.ShowArrow(this.owner, origin.viewController, to.viewController, true, DirectionVisualizerComponent.ArrowMode.ShowArrow | DirectionVisualizerComponent.ArrowMode.ShowPath);
                    }
                })
                .onComplete(delegate {
                    this.targetPosition = to.GetPosition();
                    this.OnDrag(origin, to);
                    if (callback != null)
                    {
                        callback();
                    }
                })
                .tag(this.selectTargetPointTag, Battle.current);
        }

        private void OnCursorMovingDone()
        {
            if (this.isCursorInMove)
            {
                if (!this.isDpadPressed)
                {
                    this.isCursorInMove = false;
                }
            }
        }

        /// <summary>
        /// The deferred skill action runs before cursor movement so this frame's movement uses the
        /// new skill's state.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (this.setSkillAction != null)
            {
                this.setSkillAction();
                this.setSkillAction = null;
            }
            this.UpdateManualCursor(deltaTime);
        }

        public override void OnSkillUsed()
        {
            base.OnSkillUsed();
            this.ResetManualPoint();
        }

        /// <summary>
        /// Ignores changes that do not involve this player. When the player loses the point last
        /// chosen as origin, move mode ends, the point is removed from the selection and the
        /// selector is hidden.
        /// </summary>
        public override void OnOwnerChanged(PointInfo point, Player oldOwner, Player newOwner)
        {
                if ((oldOwner != this.owner) && (newOwner != this.owner))
                {
                    return;
                }
                this.RefreshAvaliablePoints();
                if (oldOwner == this.owner)
                {
                    if ((newOwner != this.owner) && (this.lastPointInfo == point))
                    {
                            this.isMoveUnitsEnabled = false;
                            this.lastPointInfo = null;
                            List<Point> selectedPoints = this.module.GetSelectedPoints(this.owner);
                            selectedPoints.Remove(point.viewController);
                            this.module.SetSelectedPoints(this.owner, selectedPoints);
                            Battle.current.gameplay.HideSelector(this.owner, false);
                    }
                }
        }

        /// <summary>
        /// Only a different element does anything. The filter is kept only when it is a
        /// SkillPointsFilter; the rest of the setup is deferred to the next Update.
        /// </summary>
        public override void SetSkillElement(SkillElement element)
        {
            base.SetSkillElement(element);
            if (element != this.skillElement)
            {
                this.skillElement = element;
                this.skillPointsFilter = ((element != null) ? element.element.filter : null) as SkillPointsFilter;
                this.CheckOriginPoint();
                
                this.setSkillAction = delegate {
                    Battle battle = Battle.current;
                    if (JoystickInputModule.GetLastInputSource(this.owner.localIndex) == InputSource.Joystick)
                    {
                        this.CheckOriginPoint();
                        // A point-targeting skill with nothing valid to target is cancelled at
                        // once.
                        if ((this.skillPointsFilter != null) && (this.avaliablePoints.Count == 0))
                        {
                            battle.skills.CancelAll(this.owner, null, false);
                        }
                        else
                        {
                            if (this.originPoint != null)
                            {
                                this.manualPoint = this.originPoint.position;
                            }
                            else if (this.avaliablePoints.Count == 0)
                            {
                                battle.gameplay.HideSelector(this.owner, false);
                            }
                            this.MoveSelectorToOrigin();
                            if (this.isNeedToHideSelector)
                            {
                                battle.gameplay.HideSelector(this.owner, false);
                            }
                            else if (this.skillElement != null)
                            {
                                // All returns true for an empty set, so with no used modifiers the
                                // origin snaps to the nearest available point; any used modifier
                                // that autoselects points skips this.
                                bool noAutoselect = (from x in this.skillElement.modificators
                                    where x.isUsed == true
                                    select x.infoBase).OfType<SkillPointModificatorInfoBase>().All<SkillPointModificatorInfoBase>(x => !x.autoselectPoints);
                                if (noAutoselect)
                                {
                                    this.originPoint = this.GetNearestAvaliablePoint(this.originPoint);
                                }
                            }
                        }
                    }
                    else if (this.skillElement == null)
                    {
                        this.InitPositions();
                        battle.gameplay.HideSelector(this.owner, false);
                    }
                };
            }
        }

        /// <summary>
        /// After a point skill ends, the selector animates back only when the origin had to be
        /// replaced, and not while a skill without a point filter is active.
        /// </summary>
        public override void OnPointSkillDeactivated()
        {
                if ((JoystickInputModule.GetLastInputSource(this.owner.localIndex) == InputSource.Joystick) && !this.CheckOriginPoint())
                {
                    if ((this.skillElement == null) || (this.skillPointsFilter != null))
                    {
                        this.MoveSelectorToOrigin();
                    }
                }
        }

        /// <summary>
        /// Cancels this strategy's pending tweens so their callbacks do not run after the game
        /// unloads.
        /// </summary>
        public override void OnGameUnloaded()
        {
            base.OnGameUnloaded();
            TweenerGlobal.gameTimeInstance.removeTweens(this.stickHoldCooldownTag);
            TweenerGlobal.gameTimeInstance.removeTweens(this.selectTargetPointTag);
            TweenerGlobal.gameTimeInstance.removeTweens(this.moveSelectorToOriginTag);
        }

        /// <summary>
        /// The list is refreshed before the origin is set so later checks use the current set.
        /// </summary>
        public override void SetOrigin(PointInfo pointInfo)
        {
            base.SetOrigin(pointInfo);
            this.RefreshAvaliablePoints();
            this.originPoint = pointInfo;
            this.MoveSelectorToOrigin();
        }

        /// <summary>
        /// Rebuilds the list and returns true if the origin is still selectable; otherwise replaces
        /// it with the nearest available point, or null if none, and returns false.
        /// </summary>
        private bool CheckOriginPoint()
        {
            this.RefreshAvaliablePoints();
                if (!this.avaliablePoints.Contains(this.originPoint))
                {
                    this.originPoint = this.GetNearestAvaliablePoint(this.originPoint);
                    return false;
                }
                return true;
        }
    }
}
