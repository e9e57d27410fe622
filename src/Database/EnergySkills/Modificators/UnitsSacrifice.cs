/*
 * On use, marks every unit the filter selects by setting its sacrificerSkill to this info.
 * Sacrifice adds moralePointsPerUnits to a unit's owner, one call per unit. The effect-force
 * properties tune that morale amount.
 */
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;
using UnityEngine;
using MW2.Gameplay;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsSacrifice : SkillUnitsModificatorInfoBase, IModifiableEffectForce {
        public float moralePointsPerUnits = 1f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        /// <summary>
        /// Each call adds the full amount once. For example, three units sacrificed at 1.0 each
        /// give their owner 3 morale points.
        /// </summary>
        public void Sacrifice(Unit unit) {
            unit.owner.AddMoralePoints(this.moralePointsPerUnits);
        }

        public class Modificator : UnitsModificatorBase {

            readonly UnitsSacrifice info;

            public Modificator(UnitsSacrifice info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {
                if (base.Use() == false) {
                    return false;
                }

                this.SacrificeUnits();
                return true;
            }

            /// <summary>
            /// Use only marks the units. Other code decides whether Sacrifice is called for a
            /// marked unit.
            /// </summary>
            void SacrificeUnits() {
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }
                    
                    unit.sacrificerSkill = this.info;
                }
            }
        }

        /// <summary>
        /// The effect force maps onto moralePointsPerUnits. The From and To values are plain stored
        /// properties.
        /// </summary>
        public float effectForce {
            get { return this.moralePointsPerUnits; }
            set { this.moralePointsPerUnits =  value; }
        }
        public float effectForceFromValue { get; set; }
        public float effectForceToValue { get; set; }
    }
}
