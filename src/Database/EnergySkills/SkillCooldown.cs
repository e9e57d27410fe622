/*
 * Replaces, adds to or scales the skill cooldown, reading it and writing the result back through
 * ForceSet.
 */
namespace MW2.Database.EnergySkills {

    public class SkillCooldown : SkillDataModificatorBase {
        
        public float time;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            skill.cooldown.ForceSet(Operate(skill.cooldown.Get(), this.time, this.operation));
        }

    }

}
