/*
 * Lowers the attack of ground units when the skill activates. Each Unit in the activated set that
 * is not in a flying group gets Disarm with attackCoefficient, which is also exposed as the
 * modifiable effect force.
 */
using System.Collections.Generic;
using MW2.Database.Skills;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators {

    public class UnitsDisarm : SkillUnitsModificatorInfoBase, IModifiableEffectForce {

        /// <summary>
        /// Passed to Unit.Disarm for each ground unit in the activated set.
        /// </summary>
        public float attackCoefficient = 0.5f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        #region IModifiableEffectForce
        public float effectForce { 
            get => this.attackCoefficient; 
            set => this.attackCoefficient = value; 
        }

        public float effectForceFromValue { get; set; }

        public float effectForceToValue { get; set; }
        #endregion

        public class Modificator : UnitsModificatorBase {

            public readonly UnitsDisarm info;
            
            public Modificator(UnitsDisarm info) : base(info) {

                this.info = info;

            }
            
            public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
                if (base.OnActivate(modifiable) == false) return false;
                this.DisarmUnits(modifiable);
                return true;
            }

            private void DisarmUnits(IEnumerable<IModifiable> modifiable) {
                foreach (var item in modifiable) {
                    var unit = item as Unit;
                    if (unit == null) continue;
                    // Units in flying groups are exempt.
                    if (unit.group.isFlying == true) continue;
                    unit.Disarm(this.info.attackCoefficient);
                }
            }

        }

    }

}
