/*
 * Collects units lost to attacks at the held points and deals them as damage to other points
 * nearby. For the first collectUnitsDuration seconds of ticks, the modificator adds up units
 * reported lost with reason UnitsDeadByAttack while the skill is used. When the timer reaches that
 * duration it explodes once. The explosion splits the collected count, scaled by damagePercent,
 * across up to count of the closest points that pass the damage filter and are not held by the
 * skill. The info object loads one visual effect through a sequenced load and plays it on each
 * point hit.
 */
using MW2.Database.Skills;
using MW2.Gameplay.Modules.VisualEffects;
using UnityEngine;
using UnityEngine.Extensions;

namespace MW2.Database.EnergySkills.Modificators
{
    using System.Linq;
    using UnityEngine.UI.Windows;
    using MW2.Database.EnergySkills.Filters;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules.Gameplay;

    public class PointsEvilSouls : SkillPointModificatorInfoBase, ILoadableObject, ILoadableResource, IResourceReference, IModifiableItemsCount, IModifiableEffectForce
    {
        /// <summary>
        /// Most points hit by one explosion; also the size of the effect pool built before each
        /// effect starts.
        /// </summary>
        public int count = 3;

        public SkillFilterBase damageFilter;
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto affectionResource;
        [System.NonSerialized]
        private ResourceAuto tempResource;

        public float collectUnitsDuration = 5f;
        /// <summary>
        /// Percent of the collected units dealt in total: 100 passes the full count on, 50 passes
        /// half.
        /// </summary>
        public float damagePercent = 100f;
        
        public SkillVisualEffect affectionView { get; private set; }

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

            // index counts the resources handed to the sequence; the asset callback only sets up
            // affectionView while index is 1.
            int index = 0;
            ME.Utilities.CallInSequence(onLoadSequenceComplete, true, (item, continueCall) =>
            {
                // GetResource returns this field, so it points at the resource being loaded until
                // a load callback clears it.
                this.tempResource = item;

                ++index;

                WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, (asset) =>
                {
                    if (index != 1) return;

                    if (this.affectionView == null)
                    {
                        // Kept inactive as a template; StartAffectionEffect builds a pool from it
                        // before starting the effect.
                        this.affectionView = WindowSystem.Instantiate(asset, true);
                        this.affectionView.gameObject.SetActive(false);
                    }

                    this.tempResource = null;

                    // Both the success callback and the failure callback continue the sequence, so
                    // a failed load still lets OnLoad finish through base.OnLoad.
                    continueCall?.Invoke();

                }, () =>
                {
                    this.tempResource = null;

                    continueCall?.Invoke();

                }, true);

            }, this.affectionResource);
        }

        public override void OnUnload()
        {
            base.OnUnload();

            if (this.affectionView != null)
            {
                this.affectionView.ClearPool();
                WindowSystem.Destroy(this.affectionView);
            }
        }

        public void Validate()
        {
            
        }

        public ResourceBase GetResource()
        {
            return this.tempResource;
        }

        public void StartAffectionEffect(Vector2 position, Player owner)
        {
            // Without a loaded view no effect is shown; the damage in Explode is applied anyway.
            if (this.affectionView == null) return;

            this.affectionView.CreatePool(this.count);
            var effectsModule = Battle.current.visualEffects;
            effectsModule.StartVisualEffect(owner, this.affectionView, position, -1f);
        }

        public class Modificator : PointsModificatorBase
        {
            public readonly PointsEvilSouls info;

            /// <summary>
            /// Units lost to attacks during the collection window.
            /// </summary>
            private float accumulatedUnits;
            /// <summary>
            /// Seconds ticked since creation; it stops growing once it reaches
            /// collectUnitsDuration.
            /// </summary>
            private float timer;
            
            public Modificator(PointsEvilSouls info) : base(info)
            {
                this.info = info;
            }
            
            public override ModificatorBase Clone()
            {
                if (base.Clone() is PointsEvilSouls.Modificator copy)
                {
                    copy.accumulatedUnits = this.accumulatedUnits;
                    copy.timer = this.timer;
                    return copy;
                }

                return null;
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);

                this.UpdateTimer(deltaTime);
            }

            void UpdateTimer(float deltaTime)
            {
                // After the timer reaches the duration it no longer advances, so Explode runs on
                // the single tick that crosses the threshold: with a 5 second duration and 0.4
                // second ticks, it runs on the 13th tick at 5.2 seconds.
                if (this.timer >= this.info.collectUnitsDuration) return;

                this.timer += deltaTime;
                if (this.timer < this.info.collectUnitsDuration) return;
                
                this.Explode();
            }

            public override void OnUnitsLost(float count, MW2.Gameplay.PlayerStatistic.Key reason)
            {
                base.OnUnitsLost(count, reason);
                // Only deaths caused by attacks count, and only while the skill is in use and the
                // window is open.
                if (reason != PlayerStatistic.Key.UnitsDeadByAttack)
                    return;

                if (this.isUsed == false) return;

                if (this.timer > this.info.collectUnitsDuration) return;

                this.accumulatedUnits += count;
            }

            void Explode()
            {
                this.StopVisualEffects();
                
                // Nothing is dealt when there are no held points, no collected units, or a damage
                // filter that is not a points filter; the visual effects are stopped in every
                // case.
                if (this.points.Count == 0) return;

                if (this.accumulatedUnits <= 0f) return;

                var pointsFilter = this.info.damageFilter as SkillPointsFilter;
                if (pointsFilter == null) return;

                var battle = Battle.current;
                
                // Candidates are all points in the battle outside the skill's own points that the
                // filter accepts for this owner against the point's owner.
                var pointsBuffer = battle.gameplay.points
                    .Where(x => this.points.Contains(x) == false &&
                                pointsFilter.TestPoint(x.baseModule.buildingInfo, this.owner,
                                    x.GetOwner()) == true);
                
                if (pointsBuffer.Count() == 0) return;

                var points = pointsBuffer    //Sort by distance to closest origin point
                    .OrderBy(x => this.points.Min(y => (x.position - y.position).sqrMagnitude))
                    .ToList();

                var pointsCount = Mathf.Min(points.Count, this.info.count);
                // The collected units are split evenly and then scaled: 12 units over 3 points at
                // 100 percent gives 4 per point, and at 50 percent gives 2. If only 2 points
                // qualify while count is 3, each point takes 6 at 100 percent.
                var unitsCountPerPoint = this.accumulatedUnits / pointsCount * this.info.damagePercent / 100f;
                
                Player hitPlayer = this.owner;
                for (int i = 0; i < pointsCount; ++i)
                {
                    var point = points[i];
                    // Passed as a modificator hit, so the owner is not recorded as attacking.
                    point.baseModule.Attack(unitsCountPerPoint, this.owner, 1f, out _, sourceModificator: this, ignorePlayerDamage: false);
                    this.info.StartAffectionEffect(point.GetPosition(), hitPlayer);
                }
            }
        }

        /// <summary>
        /// itemsCount truncates on set; effectForce maps to damagePercent, and the from and to
        /// values are plain stored properties that this class never reads.
        /// </summary>
        public float itemsCount { get { return this.count; } set { this.count = (int)value; } }
        public float effectForce { get { return this.damagePercent; } set { this.damagePercent = value; } }
        public float effectForceFromValue { get; set; }
        public float effectForceToValue { get; set; }
    }
}
