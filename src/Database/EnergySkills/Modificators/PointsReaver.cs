namespace MW2.Database.EnergySkills.Modificators {

    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Modules.Units;

    /// <summary>
    /// Each unit that an affected tower kills leaves no soul and joins the tower's garrison as
    /// unitsPerKill units (TowerModule.OnUnitKill).
    /// </summary>
    public class PointsReaver : SkillPointModificatorInfoBase {

        public float unitsPerKill = 1f;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsReaver info;

            public Modificator(PointsReaver info) : base(info) {
                this.info = info;
            }

            public void OnUnitKilled(PointInfo point, Unit unit) {

                if (this.isUsed == false) return;

                point.baseModule.Add(this.info.unitsPerKill);

            }

        }

    }

}
