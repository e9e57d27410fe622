namespace MW2.Database.EnergySkills.Modificators {

    /// <summary>
    /// Stops production at the affected points once they hold maxUnitProductionLimit units; with
    /// several limits on one point the lowest wins (HouseModule.CanIncreaseCount).
    /// </summary>
    public class PointsProductionLimit : SkillPointModificatorInfoBase {

        public int maxUnitProductionLimit = 10;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsProductionLimit info;

            public Modificator(PointsProductionLimit info) : base(info) {
                this.info = info;
            }

        }

    }

}
