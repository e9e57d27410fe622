/*
 * Declares a point skill whose modificator adds only a constructor to PointsModificatorBase.
 */
namespace MW2.Database.EnergySkills.Modificators {

    public class PointsStopTower : SkillPointModificatorInfoBase {

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {
            }

        }

    }

}
