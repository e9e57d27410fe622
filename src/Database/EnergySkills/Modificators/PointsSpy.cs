/*
 * Hides the shown value of every targeted point when the skill is used, and hides it again on each
 * point the base class reports as deactivated.
 */
namespace MW2.Database.EnergySkills.Modificators {

    using MW2.Gameplay.Modules.Gameplay;

    public class PointsSpy : SkillPointModificatorInfoBase {

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {
            }

            protected override bool Use() {

                if (base.Use() == false) return false;

                for (int i = 0; i < this.points.Count; ++i) this.points[i].ShowHideValue(false);

                return true;

            }

            /// <summary>
            /// Runs the same hide call that Use applies, for a single point.
            /// </summary>
            protected override void OnPointDeactivated(PointInfo point) {

                point.ShowHideValue(false);

            }

        }

    }

}
