/*
 * For each point the skill holds, estimates how many units hostile groups could bring against it,
 * given the point's defense. The estimate runs once when the skill is used, then again each time
 * the timer runs out, for as long as isUsed stays true. For a point, it adds up GetAiDamageValue
 * of every unit group whose owner is not allied with the point's owner. It then divides that sum
 * by the point's full defense coefficient. The constructor seeds the timer, and the timer is
 * refilled after each tick-driven recalculation.
 */
using C5;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Database.Values;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PointsDefenseCalculation : SkillPointModificatorInfoBase
    {
        /// <summary>
        /// Seconds between recalculations while the skill is in use; SetupTimer adds this to the
        /// timer each time it refills it.
        /// </summary>
        public float recalculateCooldown = 0.3f;

        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public readonly PointsDefenseCalculation info;

            private float recalculateTimer;

            public Modificator(PointsDefenseCalculation info) : base(info)
            {
                this.info = info;
                SetupTimer();
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                UpdateCalculateTimer(deltaTime);
            }

            protected override bool Use()
            {
                if (!base.Use()) return false;
                CalculatePointsDefense();
                return true;
            }

            void SetupTimer()
            {
                // Adds instead of assigning, so an overshoot below zero carries over: with a 0.3
                // cooldown and the timer at -0.05, the next recalculation comes 0.25 seconds
                // later.
                recalculateTimer += info.recalculateCooldown;
            }

            void UpdateCalculateTimer(float deltaTime)
            {
                if (!isUsed) return;
                recalculateTimer -= deltaTime;
                if (recalculateTimer > 0f) return;
                CalculatePointsDefense();
                SetupTimer();
            }

            void CalculatePointsDefense()
            {
                for (var i = 0; i < points.Count; ++i)
                {
                    CalculatePointDefense(points[i]);
                }
            }

            void CalculatePointDefense(PointInfo point)
            {
                var cachedUnitGroup = Battle.current.units.groups.first;
                var playersModule = Battle.current.players;
                var powerOfUnitsGroupsNeededForCapture = 0f;
                var player = point.GetOwner();
                while (cachedUnitGroup != null)
                {
                    var currentUnitGroup = cachedUnitGroup;
                    // The next link is read before the alliance check, so skipping an allied group
                    // with continue still moves the walk along the linked list of groups.
                    cachedUnitGroup = cachedUnitGroup.next;
                    if (playersModule.InAlliance(player, currentUnitGroup.owner)) continue;
                    powerOfUnitsGroupsNeededForCapture += currentUnitGroup.GetAiDamageValue();
                }

                var coeff = point.baseModule.GetFullDefenseCoefficient();
                // Rounds up: a hostile power of 25 against a coefficient of 10 gives 2.5, so 3
                // units.
                var unitsCount = Mathf.CeilToInt(powerOfUnitsGroupsNeededForCapture / coeff);
                Debug.Log($"########## unitsCount: {unitsCount}");
            }
        }
    }
}
