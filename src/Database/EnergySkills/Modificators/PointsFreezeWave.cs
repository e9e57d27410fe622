/*
 * Replaces the first units transfer out of a held point with a freeze wave that travels along the
 * route. OnPreUnitsMovedFrom cancels the move while the skill is used and no wave has been sent,
 * unless the source point has a PointsPanic modificator. MoveWave then starts one SplineWalker per
 * sub-spline of the unlocked route, and the next tick deactivates the skill. The walkers get this
 * info object as their handler, which supplies velocity, testPeriod and the effect view.
 * HandleWalker freezes the units the filter finds at a walker's position. The effect view is
 * loaded once and instantiated inactive.
 */
using System.Linq;
using UnityEngine.UI.Windows;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Modules.Routes;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Database.Values;
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.Extensions;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PointsFreezeWave : SkillPointModificatorInfoBase, ILoadableObject, ILoadableResource, IResourceReference, ISplineWalkerHandler, IModifiableEffectDuration
    {
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto freezeEffectResource;
        [System.NonSerialized]
        private ResourceAuto tempResource;
        public SkillFilterBase freezeFilter;
        public float waveVelocity;
        public float minFreezeDuration = 10f;
        public float maxFreezeDuration = 14f;
        public float checkFreezeTimeout;

        [Header("Aura")]
        public SkillEffectInfo.EffectType auraType = SkillEffectInfo.EffectType.Freeze;
        
        public SkillVisualEffect freezeEffectView { get; private set; }
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public override void OnLoad(System.Action callback)
        {
            System.Action onLoadSequenceComplete = () =>
            {
                base.OnLoad(callback);
            };

            int index = 0;
            ME.Utilities.CallInSequence(onLoadSequenceComplete, true, (item, continueCall) =>
            {
                this.tempResource = item;

                ++index;

                WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, (asset) =>
                {
                    // Only the first sequenced resource sets up the view; with the single
                    // freezeEffectResource passed in, index is 1 when this callback runs.
                    if (index != 1) return;

                    if (this.freezeEffectView == null)
                    {
                        this.freezeEffectView = WindowSystem.Instantiate(asset, true);
                        this.freezeEffectView.gameObject.SetActive(false);
                    }

                    this.tempResource = null;

                    continueCall?.Invoke();

                }, () =>
                {
                    this.tempResource = null;

                    // Reached when loading fails; the sequence still continues, so base.OnLoad
                    // runs without a view.
                    continueCall?.Invoke();

                }, true);

            }, this.freezeEffectResource);
        }

        public override void OnUnload()
        {
            base.OnUnload();
            
            if (this.freezeEffectView != null)
            {
                this.freezeEffectView.ClearPool();
                WindowSystem.Destroy(this.freezeEffectView);
            }

            // Cleared after destroying, so the null check in OnLoad sees no view and a later load
            // creates a fresh one.
            this.freezeEffectView = null;
        }

        public override void OnLoadLate()
        {
            base.OnLoadLate();

            // Releases this object's hold on the effect resource once late loading runs; the
            // instantiated freezeEffectView is kept until OnUnload.
            WindowSystemResources.Unload(this, this.freezeEffectResource, false);
        }

        public void Validate()
        {
            
        }

        public void CreatePool()
        {
            var root = Battle.current.GetRoot().GetWindow().transform;
            // Builds a pool of one effect instance under the battle window's root; MoveWave calls
            // this every time a wave starts.
            this.freezeEffectView.CreatePool(1, root);
        }

        public ResourceBase GetResource()
        {
            return this.tempResource;
        }

        public float testPeriod
        {
            get
            {
                return this.checkFreezeTimeout;
            }
        }
        
        public float velocity
        {
            get
            {
                return this.waveVelocity;
            }
        }

        public SkillVisualEffect splineWalkerEffectSource
        {
            get
            {
                return this.freezeEffectView;
            }
        }
        
        /// <summary>
        /// effectDuration has no backing value: it reads 0 and ignores writes, and the freeze range
        /// lives in the from and to properties.
        /// </summary>
        public float effectDuration
        {
            get
            {
                return 0f;
            }
            set
            {
                
            }
        }
        
        public float effectDurationFromValue
        {
            get
            {
                return this.minFreezeDuration;
            }
            set
            {
                this.minFreezeDuration = value;
            }
        }
        
        public float effectDurationToValue
        {
            get
            {
                return this.maxFreezeDuration;
            }
            set
            {
                this.maxFreezeDuration = value;
            }
        }
        
        public void HandleWalker(SplineWalker splineWalker)
        {
            // Only walkers on sub-spline 0 apply the freeze; walkers on other sub-splines return
            // here.
            if (splineWalker.splineIndex != 0) return;
            
            var filter = this.freezeFilter as SkillUnitsFilter;
            if (filter == null) return;

            // Units are picked by the filter at the walker's exact position, with its range at time
            // zero.
            var units = filter.GetUnits(splineWalker.player, splineWalker.position, time: 0f);
            
            // Each unit is frozen with the walker's own random source and the min and max
            // durations from the settings.
            var random = splineWalker.random;
            for (int i = 0; i < units.Count; ++i)
            {
                var unit = units[i] as Unit;
                UnitsFreeze.FreezeUnit(unit, random, this.minFreezeDuration, this.maxFreezeDuration, this.auraType);
            }
        }
        
        public class Modificator : PointsModificatorBase
        {
            private readonly PointsFreezeWave info;
            
            /// <summary>
            /// Set once the wave leaves; it stops later moves from being replaced and makes the
            /// next tick end the skill.
            /// </summary>
            public bool isWaveSent { get; private set; }
            
            public Modificator(PointsFreezeWave info)
                : base(info)
            {
                this.info = info;
            }

            public override ModificatorBase Clone()
            {
                if (base.Clone() is PointsFreezeWave.Modificator copy)
                {
                    copy.isWaveSent = this.isWaveSent;
                    return copy;
                }

                return null;
            }

            public override bool OnPreUnitsMovedFrom(PointInfo from, PointInfo to, int count,
                Player sender = null)
            {
                if (!base.OnPreUnitsMovedFrom(from, to, count, sender))
                    return false;

                // A point under panic keeps its normal transfer, and no wave is sent for it.
                if (from.HasAnyModificator<PointsPanic.Modificator>())
                    return true;

                if (this.isWaveSent) return true;
                
                if (this.isUsed == false) return true;

                this.MoveWave(@from, to, sender);
                
                // The move is reported as not allowed, just as when the base check fails, and the
                // wave goes in place of the units.
                return false;
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);

                if (this.isWaveSent == false) return;

                // Deactivation waits for the tick after the wave is sent, not the move hook that
                // sent it.
                this.skillElement.Deactivate(this);
            }

            private void MoveWave(PointInfo from, PointInfo to, Player sender)
            {
                this.isWaveSent = true;
                
                this.info.CreatePool();

                var route = Battle.current.routes.FindUnlocked(@from, to, out var reversed);
                // One walker per sub-spline, indexed from 0: a route with 3 sub-splines starts
                // walkers 0, 1 and 2, and only walker 0 freezes units in HandleWalker.
                for (byte i = (byte)route.spline.subSplines.Length, index = 0; index < i; ++index)
                {
                    new SplineWalker(this.info, sender, reversed, route, index);
                }
            }
        }
    }
}
