namespace MW2.Database.EnergySkills.Modificators {

    /// <summary>
    /// While active, no units can be sent out of the affected points (Player.MoveUnits_RPC).
    /// </summary>
    public class PointsMagnet : SkillPointModificatorInfoBase {

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {
            }

        }

    }

}
