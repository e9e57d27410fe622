/*
 * Lifts the units selected at use into the air, holds them for a random time and drops them, with
 * a chance that each one is marked to die. Use, through DropUnits, sets each unit's timers and
 * points its gravitySkill at this info. After that, HandleUnit is fed the tick delta for each unit
 * and walks the timers through takeoff, flight and drop. GetHeight and GetAngle read the same
 * timers to pick a phase and sample that phase's curves. The effect properties expose the kill
 * chance and the flight-time range for tuning.
 */
using MW2.Database.EnergySkills.Filters;
using ME;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.GameData;
using Random = MW2.Gameplay.Modules.Random;
using MW2.Database.EnergySkills;
using MW2.Gameplay.Scene;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsGravity : SkillUnitsModificatorInfoBase, IModifiableEffectChance, IModifiableEffectDuration {
        public float heightMultiplier = 100f;
        public float angleMultiplier = 1f;

        public float takeoffDuration = 0.3f;
        public float minFlyDuration = 2f;
        public float maxFlyDuration = 4f;
        public float dropDuration = 1f;

        public float killProbality = 0.5f;

        public UnitAnimation takeoffAnimation;
        public UnitAnimation flyAnimation;
        public UnitAnimation dropAnimation;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        /// <summary>
        /// Units held by a different gravity info are ignored. Phases run in order: takeoff counts
        /// unitGravityTimer down to zero, flight counts specialSkillTimer down, drop pushes
        /// unitGravityTimer below zero, and once it has gone past -dropDuration the unit is
        /// released.
        /// </summary>
        public void HandleUnit(Unit unit, float deltaTime) {
            if (unit.gravitySkill != this) {
                return;
            }

            if (unit.unitGravityTimer > 0) {
                // Clamping at zero makes the drop start from exactly 0, so the whole dropDuration
                // plays. For example, a timer of 0.05 with a delta of 0.1 becomes 0, not -0.05.
                unit.unitGravityTimer = Mathf.Max(0f, unit.unitGravityTimer - deltaTime);
            }
            else if (unit.specialSkillTimer > 0) {
                unit.specialSkillTimer -= deltaTime;
            }
            else if (unit.unitGravityTimer >= -dropDuration) {
                // The check is >=, so the unit is only released on the tick that finds the timer
                // already past the limit. With dropDuration 1 and ticks of 0.25 the timer goes 0,
                // -0.25, -0.5, -0.75, -1.0, -1.25, and the release happens on the following tick.
                unit.unitGravityTimer -= deltaTime;
            }
            else {
                // skillSpecialFlag is the kill roll made in DropUnits. Clearing gravitySkill makes
                // later HandleUnit calls return at once.
                if (unit.skillSpecialFlag) {
                    unit.killerSkill = this;
                }
                unit.gravitySkill = null;
            }
        }

        float GetValue(AnimationCurve animationCurve, float timer, float multiplier = 1f) {
            return animationCurve.Evaluate(timer) * multiplier;
        }

        public float GetHeight(Unit unit) {
            if (unit.unitGravityTimer > 0) {
                // The takeoff curve is sampled with the remaining takeoff time, so it is read
                // backward from takeoffDuration to 0 as the unit rises.
                float timer = Mathf.Clamp(unit.unitGravityTimer, 0f, this.takeoffDuration);
                return GetValue(this.takeoffAnimation.height, timer, this.heightMultiplier);
            }
            
            if (unit.specialSkillTimer > 0) {
                // The flight curve is sampled with the remaining flight time, for example from 3.3
                // down to 0, without clamping.
                return GetValue(this.flyAnimation.height, unit.specialSkillTimer, this.heightMultiplier);
            }
            
            {
                // Negating the timer gives the elapsed drop time from 0 to dropDuration. The clamp
                // holds it at dropDuration on the ticks where the timer has overshot.
                float timer = Mathf.Clamp(-unit.unitGravityTimer, 0f, this.dropDuration);
                return GetValue(this.dropAnimation.height, timer, heightMultiplier);
            }
        }
        
        /// <summary>
        /// Chooses the phase with the same timer tests as GetHeight and samples the angle curves
        /// with the same timer values.
        /// </summary>
        public float GetAngle(Unit unit, float prevAngle) {
            if (unit.unitGravityTimer > 0) {
                float timer = Mathf.Clamp(unit.unitGravityTimer, 0f, this.takeoffDuration);
                // The angle is scaled by angleMultiplier.
                return GetValue(this.takeoffAnimation.angle, timer, this.angleMultiplier);
            }
            
            if (unit.specialSkillTimer > 0) {
                return GetValue(this.flyAnimation.angle, unit.specialSkillTimer, this.angleMultiplier);
            }
            
            {
                float timer = Mathf.Clamp(-unit.unitGravityTimer, 0f, this.dropDuration);
                return GetValue(this.dropAnimation.angle, timer, this.angleMultiplier);
            }
        }

        /// <summary>
        /// The kill chance reads and writes killProbality, which DropUnits compares against its
        /// roll.
        /// </summary>
        public float effectChance {
            get {
                return this.killProbality;
            }
            set {
                this.killProbality = value;
            }
        }

        public float effectDuration { get; set; }

        /// <summary>
        /// The duration range maps onto minFlyDuration and maxFlyDuration, the bounds DropUnits
        /// draws the flight time from.
        /// </summary>
        public float effectDurationFromValue {
            get {
                return this.minFlyDuration;
            }
            set {
                this.minFlyDuration = value;
            }
        }

        public float effectDurationToValue {
            get {
                return this.maxFlyDuration;
            }
            set {
                this.maxFlyDuration = value;
            }
        }

        public class Modificator : UnitsModificatorBase {

            public readonly UnitsGravity info;
            readonly C5.C5Random random;
            
            public Modificator(UnitsGravity info) : base(info) {
                this.info = info;
                // The generator is seeded with the current battle tick. Clone calls CopyFrom on
                // the clone's generator with this one after the base clone.
                this.random = new C5.C5Random(Battle.current.GetTick());
            }

            public override ModificatorBase Clone() {
                Modificator mod = base.Clone() as Modificator;
                if (mod == null) {
                    return null;
                }
                mod.random.CopyFrom(this.random);
                return mod;
            }

            protected override bool Use() {
                if (base.Use() == false) {
                    return false;
                }
                
                this.DropUnits();
                return true;
            }

            void DropUnits() {
                var filter = this.element.filter as SkillUnitsFilter;
                if (filter == null) {
                    return;
                }

                // The filter must be a SkillUnitsFilter. Any other filter makes DropUnits do
                // nothing.
                List<IModifiable> units = filter.GetUnits(this.skillElement, false, 0f);
                
                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    // Units flagged with another special move are skipped, so their timers are not
                    // overwritten.
                    if (unit == null || unit.hasSpecialMoveSkill == true) {
                        continue;
                    }

                    unit.gravitySkill = this.info;
                    // Takeoff time is added because specialSkillTimer is not decremented during
                    // takeoff. With min 2, max 4, a draw of 3.0 and takeoff 0.3, specialSkillTimer
                    // is 3.3 and unitGravityTimer is 0.3, giving 0.3 s of takeoff followed by 3.3
                    // s of flight.
                    unit.specialSkillTimer = Random.GetFloat(this.info.minFlyDuration, this.info.maxFlyDuration, this.random) + this.info.takeoffDuration;
                    unit.unitGravityTimer = this.info.takeoffDuration;

                    // A roll at or below killProbality marks the unit. At 0.5 that is about half
                    // of the units, and a value of 1 or more marks every unit. The player's kill
                    // statistic is counted here at the roll, not when the unit lands.
                    if (Random.GetFloat(0f, 1f, this.random) <= this.info.killProbality) {
                        this.skillElement.owner.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerSkills, 1f);
                        unit.skillSpecialFlag = true;
                    } else {
                        unit.skillSpecialFlag = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Pairs the height and angle curves used for one phase.
        /// </summary>
        [System.Serializable]
        public class UnitAnimation {
            public AnimationCurve height;
            public AnimationCurve angle;

        }
    }
}
