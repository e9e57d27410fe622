/*
 * Decides when a skill element counts as ready. Each configuration component creates a fresh
 * runtime condition through Create, and Init binds that condition to a SkillElement. Callers then
 * drive the condition through AdvanceTick, Update and OnMouseDown. Every assignment to isReady
 * reports back to the bound element through OnConditionChanged. The instant variant becomes ready
 * on the first tick, or when the drag state matches its touch control. The map-click variant
 * becomes ready on pointer input, weighed against its ActivateCondition. The timeout variant
 * counts a timer down to zero.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

using MW2.Database;
using MW2.Gameplay;
using static MW2.Gameplay.Battle;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Database.EnergySkills.Filters;

namespace MW2.Database.EnergySkills.Conditions
{
    public class SkillModificatorConditionInstant : SkillModifyConditionInfoBase
    {
        public override SkillModifyCondition Create()
        {
            return new Condition(this);
        }

        public class Condition : SkillModifyCondition
        {
            public Condition(SkillModificatorConditionInstant info) : base(info)
            {
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                // Returning once ready means isReady is assigned only one time, so the element
                // gets a single OnConditionChanged call rather than one on every tick.
                if (isReady)
                {
                    return;
                }
                // Touch casts become ready only when drag state matches the configured control:
                // while dragging for DragBegin, after release for DragEnd. Other casts become ready on
                // the first tick.
                var se = skillElement;
                if (se.isActivatedByTouch)
                {
                    if (se.owner.isSkillDragging && se.element.touchControl == SkillDataElement.TouchActivationControl.DragBegin)
                    {
                        isReady = true;
                    }
                    else if (!se.owner.isSkillDragging && se.element.touchControl == SkillDataElement.TouchActivationControl.DragEnd)
                    {
                        isReady = true;
                    }
                }
                else
                {
                    isReady = true;
                }
            }
        }
    }

    [Serializable]
    public class SkillModificatorConditionMapClick : SkillModifyConditionInfoBase
    {
        [Header("Activetion details")]
        public ActivateCondition activateCondition;
        public bool cancelOnRightClick = true;

        public override SkillModifyCondition Create()
        {
            return new Condition(this);
        }

        public class Condition : SkillModifyCondition
        {
            public Condition(SkillModificatorConditionMapClick info) : base(info)
            {
                this.info = info;
            }

            /// <summary>
            /// A typed handle to the same configuration the base stores as conditionInfo, so fields
            /// such as activateCondition and cancelOnRightClick can be read without a cast.
            /// </summary>
            public new SkillModificatorConditionMapClick info { get; private set; }
            /// <summary>
            /// Map clicks always need a cursor target, whatever the base rule for touch activation
            /// would say.
            /// </summary>
            public override bool needInCursor { get { return true; } }

            public override void Update(float deltaTime)
            {
                base.Update(deltaTime);
                UpdateDrag();
            }

            /// <summary>
            /// For touch activation, a drag that is no longer in progress counts as a left click.
            /// It is fired on every Update, but OnMouseDown returns early once the condition is
            /// ready.
            /// </summary>
            void UpdateDrag()
            {
                var se = skillElement;
                if (!se.isActivatedByTouch)
                {
                    return;
                }
                if (se.owner.isSkillDragging)
                {
                    return;
                }
                OnMouseDown(PointerEventData.InputButton.Left);
            }

            /// <summary>
            /// The return value reports whether the element can go ahead. For an activated,
            /// uncancelled element that spends energy, it returns areActivationConditionsReady.
            /// Otherwise it returns true only when the element is not activated, not cancelled, not
            /// complete, and its activation conditions are ready.
            /// </summary>
            public override bool OnMouseDown(PointerEventData.InputButton button)
            {
                base.OnMouseDown(button);
                if (isReady)
                {
                    return false;
                }
                // A right click cancels the skill before any activateCondition is evaluated, and
                // it returns true at once.
                if (button == PointerEventData.InputButton.Right && info.cancelOnRightClick)
                {
                    skillElement.skillItem.Cancel(false);
                    return true;
                }

                List<Skills.IModifiable> modificatorsList = null;
                switch (info.activateCondition)
                {
                    case ActivateCondition.AnywayByClick: isReady = true; break;
                    case ActivateCondition.IfFilterHasMatched:
                        // A null or empty filter result leaves the condition not ready, so a later
                        // click gets another try.
                        modificatorsList = skillElement.element.filter.GetObjects(skillElement);
                        if (modificatorsList != null && modificatorsList.Count > 0)
                            isReady = true;
                        break;
                    case ActivateCondition.CancelIfMissed:
                        modificatorsList = skillElement.element.filter.GetObjects(skillElement);
                        // Here a miss cancels the whole skill instead of waiting for another
                        // click.
                        if (modificatorsList == null || modificatorsList.Count == 0)
                        {
                            skillElement.skillItem.Cancel(false);
                        }
                        else
                        {
                            isReady = true;
                        }
                        break;
                }

                if (skillElement.isActivated && skillElement.isCancelled == false
                    && skillElement.element.isSpendsEnergy)
                {
                    return skillElement.areActivationConditionsReady;
                }
                return !skillElement.isActivated
                    && !skillElement.isCancelled
                    && !skillElement.isComplete
                    && skillElement.areActivationConditionsReady;
            }
        }

        /// <summary>
        /// Chooses how a click is judged: any click, only a click whose filter finds targets, or a
        /// click that cancels the skill when nothing matches.
        /// </summary>
        public enum ActivateCondition
        {
            AnywayByClick,
            IfFilterHasMatched,
            CancelIfMissed,
        }
    }

    public class SkillModificatorConditionTimeout : SkillModifyConditionInfoBase
    {
        [Header("Time")]
        public float time;

        public override SkillModifyCondition Create()
        {
            return new Condition(this);
        }

        public class Condition : SkillModifyCondition
        {
            public Condition(SkillModificatorConditionTimeout info) : base(info)
            {
                this.info = info;
                // The countdown starts at the configured time. With time 2 and ticks of 0.5 the
                // timer reaches 0 on the fourth tick, and the condition becomes ready there. A
                // time of zero or less makes it ready on the first tick.
                timer = info.time;
            }

            /// <summary>
            /// A timeout never needs a cursor, even for touch-activated elements.
            /// </summary>
            public override bool needInCursor { get { return false; } }
            public new SkillModificatorConditionTimeout info { get; private set; }
            public float timer { get; private set; }

            /// <summary>
            /// The base Clone goes through Create, and Create resets the timer to info.time, so the
            /// remaining time has to be copied afterwards. The result is null if Create produced
            /// some other condition type.
            /// </summary>
            public override SkillModifyCondition Clone()
            {
                var clone = base.Clone() as Condition;
                if (clone == null) return null;
                clone.timer = timer;
                return clone;
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                if (isReady)
                {
                    return;
                }
                timer -= deltaTime;
                if (timer <= 0)
                {
                    isReady = true;
                }
            }
        }
    }

    /// <summary>
    /// The configuration lives as a MonoBehaviour component. Create builds separate runtime state
    /// each time, so conditions made from one component share no readiness or timer.
    /// </summary>
    [Serializable]
    public abstract class SkillModifyConditionInfoBase : MonoBehaviour, ISkillModifyCondition
    {
        public abstract SkillModifyCondition Create();
    }

    public abstract class SkillModifyCondition
    {
        public SkillModifyCondition(SkillModifyConditionInfoBase conditionInfo)
        {
            this.conditionInfo = conditionInfo;
        }

        public SkillModifyConditionInfoBase conditionInfo { get; private set; }

        /// <summary>
        /// A value of -1 means no element is bound. The id, not the cached reference, is what Clone
        /// carries over.
        /// </summary>
        private int skillElementId = -1;
        private SkillElement _skillElement;
        public SkillElement skillElement
        {
            // The element is resolved lazily from the current battle by id. If the lookup fails,
            // the id is reset to -1, so later reads return null straight away without looking
            // again.
            get
            {
                if (skillElementId == -1)
                {
                    return null;
                }
                if (_skillElement == null)
                {
                    _skillElement = current.skills.GetSkillElement(skillElementId);
                }
                if (_skillElement == null)
                {
                    skillElementId = -1;
                }
                return _skillElement;
            }
            private set
            {
                _skillElement = value;
                if (value == null)
                {
                    skillElementId = -1;
                }
                else
                {
                    skillElementId = value.uniqueId;
                }
            }
        }
        /// <summary>
        /// Requires a bound element, because it reads straight through skillElement.
        /// </summary>
        public Vector2 mousePosition { get { return skillElement.mousePosition; } }

        private bool _isReady;
        public virtual bool isReady
        {
            get { return _isReady; }
            // Notifies the element on every assignment, even when the value does not change, so an
            // element must be bound before readiness is set.
            protected set
            {
                _isReady = value;
                skillElement.OnConditionChanged(this);
            }
        }
        /// <summary>
        /// Sets readiness without calling OnConditionChanged, so the element is not told about it.
        /// </summary>
        public void SetReadyInstant()
        {
            _isReady = true;
        }

        /// <summary>
        /// By default, only touch-activated elements need a cursor.
        /// </summary>
        public virtual bool needInCursor { get { return skillElement.isActivatedByTouch == true; } }

        public void Init(SkillElement skillElement)
        {
            this.skillElement = skillElement;
        }
        /// <summary>
        /// The clone gets the id rather than the cached element, so it resolves the element on
        /// first access. Readiness is copied into the field directly, so the copy sends no
        /// notification.
        /// </summary>
        public virtual SkillModifyCondition Clone()
        {
            var clone = conditionInfo.Create();
            clone.skillElementId = skillElementId;
            clone._isReady = _isReady;
            return clone;
        }
        public virtual void AdvanceTick(float deltaTime) { }
        public virtual void OnMouseMove() { }
        public virtual bool OnMouseDown(PointerEventData.InputButton button) { return false; }
        public virtual void Update(float deltaTime) { }
    }
}
