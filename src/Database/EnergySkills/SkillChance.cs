/*
 * Changes the effect chance of each skill modificator that exposes one, combining the old chance
 * with the configured value through the chosen Operation.
 */
namespace MW2.Database.EnergySkills {

    public class SkillChance : SkillDataModificatorBase {
        
        public float chance;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableEffectChance modifiableEffectChance) {
                        // With the default Set the old chance is discarded; Multiply with 0.5
                        // turns 0.8 into 0.4.
                        modifiableEffectChance.effectChance = Operate(modifiableEffectChance.effectChance, this.chance, this.operation);
                    }
                }
            }
        }
        
    }

}
