/*
 * Each tick, hands this info to ThrowBack on every unit the filter selects. HandleUnit then turns
 * the unit's speed factor negative, scaled by timeBack over duration, and counts down the unit's
 * specialSkillTimer. When that timer runs out, it releases the unit by clearing throwBackSkill.
 * All three effect-duration properties read and write timeBack.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using System.Collections.Generic;
using MW2.Database.Skills;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsThrowBack : SkillUnitsModificatorInfoBase, IModifiableEffectDuration {
        public float timeBack = 3f;
        public float duration = 0.5f;
        public float unitAlpha = 0.5f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {
            public readonly UnitsThrowBack info;

            public Modificator(UnitsThrowBack info) : base(info) {
                this.info = info;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.ThrowUnits();
            }

            void ThrowUnits() {
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }
                    unit.ThrowBack(this.info);
                }
            }
        }

        /// <summary>
        /// The duration and both range bounds all map to timeBack, so setting any one of them
        /// changes the other two.
        /// </summary>
        public float effectDuration {
            get {
                return this.timeBack;
            }
            set {
                this.timeBack = value;
            }
        }

        public float effectDurationFromValue {
            get {
                return this.timeBack;
            }
            set {
                this.timeBack = value;
            }
        }

        public float effectDurationToValue {
            get {
                return this.timeBack;
            }
            set {
                this.timeBack = value;
            }
        }

        /// <summary>
        /// Returns the reversed, scaled speed factor. With speedCoef 1, timeBack 3 and duration
        /// 0.5, the result is -6, so in 0.5 s the unit moves back the distance it would cover in 3
        /// s going forward. The timer decides when the unit is released.
        /// </summary>
        public float HandleUnit(Unit unit, float speedCoef, float deltaTime) {
            speedCoef = -speedCoef * (timeBack / duration);
            unit.specialSkillTimer -= deltaTime;
            if (unit.specialSkillTimer <= 0f) {
                unit.throwBackSkill = null;
            }

            return speedCoef;
        }
    }
}
