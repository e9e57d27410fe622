/*
 * Base of every skill modificator: a runtime object made from an info asset that binds to a
 * SkillElement, takes a uniqueId from the battle's skills module and drives the shared cycle of
 * activate, delay, use and deactivate. OnActivate starts the scene and HUD effects and sets a use
 * timer. AdvanceTick is called each tick; it counts the timer down and then calls the one-shot
 * Use, and if Use fails the element's energy is restored and the element is deactivated. Visual
 * effects are picked from the info's list by player relations, pooled under the battle window and
 * started with this instance as owner, so StopVisualEffects ends them together. Clone rebuilds an
 * instance through the info factory and copies the runtime state, and subclasses extend it for
 * their own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Modules.VisualEffects;
using UnityEngine;
using UnityEngine.Extensions;

namespace MW2.Database.EnergySkills.Modificators
{

    [Serializable]
    public abstract class ModificatorBase : IVisualEffectOwner
    {

        #region Public Properties
        public readonly SkillModificatorInfoBase infoBase;

        /// <summary>
        /// Stays -1 until Init or Register stores the id returned by the skills module; Unregister
        /// hands this same value back.
        /// </summary>
        public int uniqueId = -1;
        #endregion

        #region Protected Members
        /// <summary>
        /// Id of the bound skill element, where a negative value means none. The cached reference
        /// beside it can be dropped, because the id alone is enough to find the element again.
        /// </summary>
        private int skillElementId;
        private SkillElement _skillElement;
        protected float useTimer;
        #endregion

        #region Constructors
        public ModificatorBase(SkillModificatorInfoBase infoBase)
        {
            this.infoBase = infoBase;
            creationTick = Battle.current.GetTick();
            effectOwnerId = -1;

            ME.WeakReferenceInfo.Register(this);
        }
        #endregion

        #region Public Members

        public SkillDataElement element { get; private set; }
        
        public long creationTick { get; private set; }
        
        public int effectOwnerId { get; set; }

        public Player player => owner;

        public Player owner => skillElement.owner;

        public virtual bool hasHalo => false;

        public virtual Color haloColor => Color.black;

        public bool isUsed { get; private set; }
        public bool isDeactivated { get; private set; }
        
        public virtual float timeShift => 0;

        /// <summary>
        /// Is this modificator can be exchanged with another with calling Deactivate and Activate methods
        /// </summary>
        public virtual bool canBeSwapped => true;
        
        public SkillElement skillElement
        {
            // Resolves lazily: when the cache is null and the id is valid, the element is looked
            // up in the skills module, which is how clones and unloaded instances get their
            // element back. A failed lookup sets the id to -1, so later reads return null without
            // searching again.
            get
            {
                if (skillElementId < 0)
                    return null;
                
                if (_skillElement == null)
                {
                    _skillElement = Battle.current.skills.GetSkillElement(skillElementId);
                    if (_skillElement == null)
                        skillElementId = -1;
                }
                return _skillElement;
            }
            private set
            {
                _skillElement = value;
                skillElementId = value != null
                                     ? value.uniqueId
                                     : -1;
            }
        }


        public void PrepareEffectPools()
        {
            for (int i = 0; i < infoBase.visualEffects.Length; i++)
            {
                var view = infoBase.visualEffects[i].GetRangeEffectView();
                if (view == null)
                    continue;
                
                view.CreatePool(1, Battle.current.GetRoot().GetWindow().transform);
            }
        }

        public virtual bool CheckModifiable(IEnumerable<IModifiable> modifiable) => modifiable != null;
        
        /// <summary>
        /// In a replay the owner's relation to itself is tested; otherwise the owner's relation to
        /// any local player is tested. The first entry whose visibleFilter gives true wins, and a
        /// null or false result counts as no match. With no match the method returns null, which
        /// makes the effect getters below return null too.
        /// </summary>
        public SkillModificatorInfoBase.VisualEffects GetVisualEffects()
        {
            var battle = Battle.current;
            if (battle.HasMode(Battle.Mode.Replay))
            {
                return infoBase.visualEffects
                               .FirstOrDefault(
                                   x => Battle.current.players.CompareMyRelations(owner, owner, x.visibleFilter) ==
                                        true);
            }

            
            var visualEffect = infoBase.visualEffects
                                   .FirstOrDefault(
                                       x => Battle.current.players.CompareMyRelationsToAnyLocal(
                                                owner,
                                                x.visibleFilter) ==
                                            true);

            return visualEffect;

        }
        
        public virtual bool OnActivate(IEnumerable<IModifiable> modifiable)
        {
            bool isModifiable = CheckModifiable(modifiable);
            if (!isModifiable)
                return false;

            if (skillElement != null)
            {
                StartSceneVisualEffect(skillElement.mousePosition);
                StartHudVisualEffect();
            }

            var visualEffect = GetVisualEffects();

            // A non-negative additionalActivationDelay overrides the effect's delay. For example,
            // -1 with a chosen effect whose useDelay is 0.5 gives a timer of 0.5, and -1 with no
            // effect gives 0.
            if (infoBase.additionalActivationDelay >= 0)
            {
                useTimer = infoBase.additionalActivationDelay;
            }
            else
            {
                useTimer = visualEffect != null ? visualEffect.useDelay : 0;
            }


            // The affected counter is reset here, so counts that subclasses add after calling
            // base, as UnitsAttackCoefficient does, cover only this activation.
            Battle.current.skills.ClearAffectedCount();
            return true;
        }

        protected virtual bool Use()
        {
            // One-shot guard: a second call returns false without notifying the skills module
            // again.
            if (isUsed)
                return false;
            isUsed = true;

            Battle.current.skills.OnModificatorUsed(this);
            return true;
        }

        public virtual bool OnDeactivate()
        {
            isDeactivated = true;
            StopVisualEffects();
            return true;
        }


        public virtual ModificatorBase Clone()
        {
            if (infoBase == null)
                return null;

            // The copy is built through the info factory, so it has the same subclass and runs the
            // constructor; the assignments below then replace the constructor's tick and ids. Only
            // the element id is copied, and the element reference is resolved on first read.
            var modif = infoBase.Create();
            modif.element = element;
            modif.skillElementId = skillElementId;
            modif.uniqueId = uniqueId;
            modif.creationTick = creationTick;
            modif.useTimer = useTimer;
            modif.isUsed = isUsed;
            modif.effectOwnerId = effectOwnerId;
            modif.isDeactivated = isDeactivated;
            
            return modif;
        }

        public virtual void AdvanceTick(float deltaTime)
        {
            if (isUsed)
                return;

            // The timer is checked before it is decremented, so Use runs one tick after the timer
            // reaches zero or below. With a timer of 0.5 and ticks of 0.3, the timer goes 0.5,
            // 0.2, -0.1 and Use runs on the third tick; a timer already at 0 uses on the first
            // tick.
            var useDelay = useTimer > 0;
            useTimer -= deltaTime;

            if (useDelay)
                return;


            //Use it

            if (!Use())
            {
                // Reached only when an overriding Use refuses, since isUsed was already checked
                // above: the spent energy goes back and the element is deactivated.
                skillElement.RestoreBackEnergy();
                skillElement.Deactivate();
            }
            else
            {
                Battle.current.skills.RegisterLastUsedSkill(owner, skillElement.skillItem.skillData, skillElement.index);
            }
        }

        public virtual void Init(SkillElement skillElement)
        {
            // Binds the skill element and its data, then registers for a new uniqueId. The
            // argument is dereferenced, so a null element throws.
            this.skillElement = skillElement;
            element = skillElement.element;
            uniqueId = Battle.current.skills.RegisterModificator(this);
        }

        public virtual void Cancel()
        {
            StopVisualEffects();
        }

        /// <summary>
        /// Remove the modificator from battle
        /// </summary>
        public virtual void Unregister()
        {
            Battle.current.skills.UnregisterModificator(uniqueId);
        }
        
        public virtual void Register()
        {
            uniqueId = Battle.current.skills.RegisterModificator(this);
        }

        public float maxDuration
        {
            get
            {
                // With no bound element the duration is unbounded.
                if (skillElement == null)
                    return float.PositiveInfinity;

                return skillElement.maxDuration;
            }
        }
        
        /// <summary>
        /// Returns visual effect that is enabled when your object will be modified by this modificator.
        /// </summary>
        public SkillVisualEffect GetEveryObjectEffect()
        {
            var visualEffect = GetVisualEffects();
            if (visualEffect == null)
                return null;

            return visualEffect.GetEveryObjectEffectView();
        }
        
        /// <summary>
        /// Returns visual effect that is enabled when player his use mouse while this modificator is activated.
        /// </summary>
        public SkillVisualEffect GetEveryEffect()
        {
            var visualEffect = GetVisualEffects();
            if (visualEffect == null)
                return null;

            return visualEffect.GetRangeEffectView();
        }

        
        public SkillVisualEffect GetHudEffect()
        {
            var visualEffect = GetVisualEffects();
            if (visualEffect == null)
                return null;
            return visualEffect.GetHudEffectView();
        }

        protected virtual void StartVisualEffects(IEnumerable<IModifiable> objects, SkillVisualEffect exchangeVisualEffect = null)
        {
            // An exchange effect passed by the caller takes precedence over the info's per-object
            // effect. Nothing starts when there is no effect or no object.
            var visualEffect = exchangeVisualEffect ?? GetEveryObjectEffect();
            if (visualEffect == null)
                return;

            if (objects == null || !objects.Any())
                return;

            // A pool of 5 is prepared under the battle window. Each object then gets its own
            // effect at its position plus an offset chosen by the skill's botSkill type, lasting
            // for the element's maxDurationByDeactivation.
            visualEffect.CreatePool(5, Battle.current.GetRoot().GetWindow().transform);

            var mSkillElement = skillElement;
            var mSkillItem = mSkillElement.skillItem;

            var visualEffectsModule = Battle.current.visualEffects;

            foreach (var obj in objects)
            {
                var skillType = mSkillItem.skillData.botSkill;
                
                var iconPosition = obj.position + obj.GetEffectOffset(skillType);
                visualEffectsModule.StartVisualEffect(this, visualEffect, iconPosition, mSkillElement.maxDurationByDeactivation, false);
            }
        }

        protected virtual void StartSceneVisualEffect(Vector2 position)
        {
            var visualEffect = GetEveryEffect();
            if (visualEffect == null)
                return;

            visualEffect.CreatePool(1, Battle.current.GetRoot().GetWindow().transform);
            Battle.current.visualEffects.StartVisualEffect(this,
                                            visualEffect,
                                            position,
                                            skillElement.maxDurationByDeactivation,
                                            repetition: false);
        }

        protected virtual void StartHudVisualEffect()
        {
            var visualEffect = GetHudEffect();
            if (visualEffect == null)
                return;

            visualEffect.CreatePool(1, Battle.current.GetRoot().GetWindow().transform);
            // HUD effects start at the default position rather than at the mouse.
            Battle.current.visualEffects.StartVisualEffect(this,
                                            visualEffect,
                                            default,
                                            skillElement.maxDurationByDeactivation,
                                            repetition: false);
        }

        protected virtual void StopVisualEffects()
        {
            Battle.current.visualEffects.StopVisualEffects(this);
        }
        
        public void MoveEffects()
        {
            // Moves the effects owned by this instance to the element's current mouse position.
            Battle.current.visualEffects.SetEffectPosition(this, skillElement.mousePosition);
        }
        #endregion

        public virtual void OnUnload()
        {
            // Only the cached references are dropped; skillElementId is kept, so the skillElement
            // getter can look the element up again.
            element = null;
            _skillElement = null;
        }

        public virtual void OnUnitsLost(float count, PlayerStatistic.Key reason)
        { }

        public virtual void OnAnotherModificatorUsed(ModificatorBase modificator)
        { }

        public virtual bool TestFilter(SkillElement element)
        {
            return true;
        }

    }

}
