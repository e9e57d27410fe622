/*
 * Adjusts the effect range on each modificator implementing IModifiableEffectRange, combining the
 * stored range with the configured one by Operation.
 */
namespace MW2.Database.EnergySkills {

    public class SkillEffectRange : SkillDataModificatorBase {
        
        public float range;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableEffectRange modifiableEffectRange) {
                        // Modificators of other kinds are skipped unchanged; Add with range 2 on a
                        // range of 5 gives 7.
                        modifiableEffectRange.effectRange = Operate(modifiableEffectRange.effectRange, this.range, this.operation);
                    }
                }
            }
        }
        
    }

}
