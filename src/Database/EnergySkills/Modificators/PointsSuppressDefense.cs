/*
 * Adds a suppress-defense coefficient to each targeted point's base module on use and subtracts
 * the same amount on deactivation. Overlapping skills therefore stack additively: two at 0.3 give
 * 0.6, and when one ends 0.3 remains.
 */
namespace MW2.Database.EnergySkills.Modificators {

    public class PointsSuppressDefense : SkillPointModificatorInfoBase, IModifiableEffectForce {

        public float supressDefenseCoefficient;

        /// <summary>
        /// All three effect-force properties read and write the one coefficient, so setting any of
        /// them changes the others too.
        /// </summary>
        public float effectForce { get => this.supressDefenseCoefficient; set => this.supressDefenseCoefficient = value; }
        public float effectForceFromValue { get => this.supressDefenseCoefficient; set => this.supressDefenseCoefficient = value; }
        public float effectForceToValue { get => this.supressDefenseCoefficient; set => this.supressDefenseCoefficient = value; }

        public PointsSuppressDefense() : base() {
        }

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsSuppressDefense info;

            public Modificator(PointsSuppressDefense info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {

                if (base.Use() == false) return false;

                for (int i = 0; i < this.points.Count; ++i) {

                    var point = this.points[i];
                    point.baseModule.suppressDefenseCoefficient += this.info.supressDefenseCoefficient;

                }

                return true;

            }

            public override bool OnDeactivate() {

                for (int i = 0; i < this.points.Count; ++i) {

                    var point = this.points[i];
                    // The subtraction happens before base deactivation, while this.points still
                    // lists the points that Use changed.
                    point.baseModule.suppressDefenseCoefficient -= this.info.supressDefenseCoefficient;

                }

                return base.OnDeactivate();

            }

        }

    }

}
