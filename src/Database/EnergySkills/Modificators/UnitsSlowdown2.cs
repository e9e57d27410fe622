/*
 * On use, divides each selected unit's speedCoefficient by slowdownCoefficient, with the result
 * floored at one third. It also adjusts the unit's skill counter and adds one to the
 * affected-units count per unit. unitsEffectSpeed tunes the divisor.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsSlowdown2 : SkillUnitsModificatorInfoBase, IModifiableUnitsSpeed {
        [Header("Parameters")]
        public float slowdownCoefficient;
        public float maxSlowdownCoefficient;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            readonly UnitsSlowdown2 info;
            /// <summary>
            /// The initializer 3 is inverted in the constructor, so the floor on a unit's speed
            /// coefficient is 1/3.
            /// </summary>
            readonly float maxSlowdownCoefficientInv = 3f;

            public Modificator(UnitsSlowdown2 info) : base(info) {
                this.info = info;
                this.maxSlowdownCoefficientInv = 1f / this.maxSlowdownCoefficientInv;
            }

            protected override bool Use() {
                if (base.Use() == false) {
                    return false;
                }

                this.SlowdownUnits();
                return true;
            }

            void SlowdownUnits() {
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }
                    // Divisions compound across uses. For a unit at 1 with a coefficient of 2, the
                    // first use gives 0.5 and the second would give 0.25, which the floor raises
                    // to 0.333.
                    unit.speedCoefficient /= this.info.slowdownCoefficient;
                    unit.speedCoefficient = Mathf.Max(this.maxSlowdownCoefficientInv, unit.speedCoefficient);
                    this.ApplySkillCounter(unit);
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }
            }
        }

        public float unitsEffectSpeed {
            get {
                return this.slowdownCoefficient;
            }
            set {
                this.slowdownCoefficient = value;
            }
        }
    }
}
