/*
 * Changes the energy cost of the whole skill, not of its items, by setting, adding to or scaling
 * it.
 */
namespace MW2.Database.EnergySkills {

    public class SkillEnergyCost : SkillDataModificatorBase {
        
        public float energy;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            skill.energy = Operate(skill.energy, this.energy, this.operation);
        }

    }

}
