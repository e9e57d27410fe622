namespace MW2.Database.EnergySkills.Modificators {

    /// <summary>
    /// Puts the affected points in panic: units sent from them go out as usual even when a freeze
    /// wave would replace the move (PointsFreezeWave.OnPreUnitsMovedFrom).
    /// </summary>
    public class PointsPanic : SkillPointModificatorInfoBase {

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {
            }

        }

    }

}
