/*
 * On activation, replaces each Unit's speedCoefficient with the result of the configured
 * FloatValue evaluated on its current coefficient. Each unit also gets its skill counter adjusted
 * and adds one to the affected-units count. unitsEffectSpeed reads and writes the FloatValue's
 * inner value.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsSpeedCoefficient : SkillUnitsModificatorInfoBase, IModifiableUnitsSpeed {

        [Header("UnitSpeed")]
        public MW2.Database.Values.FloatValue value = new MW2.Database.Values.FloatValue();

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            public Modificator(UnitsSpeedCoefficient info) : base(info) {
                this.info = info;
            }

            public UnitsSpeedCoefficient info {
                get; private set;
            }

            /// <summary>
            /// The base activation attaches the modificator first. If it fails, no unit's speed is
            /// changed.
            /// </summary>
            public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
                if (base.OnActivate(modifiable) == false) {
                    return false;
                }

                var enumerator = modifiable.GetEnumerator();
                while (enumerator.MoveNext() == true) {
                    var unit = enumerator.Current as Unit;
                    if (unit == null) {
                        continue;
                    }

                    // The new coefficient is computed from the unit's current one, so repeated
                    // activations build on each other.
                    unit.speedCoefficient = this.info.value.Eval(unit.speedCoefficient);
                    this.ApplySkillCounter(unit);
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }

                return true;
            }
        }

        public float unitsEffectSpeed {
            get {
                return this.value.value;
            }
            set {
                this.value.value = value;
            }
        }
    }
}
