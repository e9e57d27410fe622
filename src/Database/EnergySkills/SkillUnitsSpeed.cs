/*
 * Adjusts the units effect speed on each modificator implementing IModifiableUnitsSpeed;
 * modificators of other kinds are left as they were.
 */
namespace MW2.Database.EnergySkills {

    public class SkillUnitsSpeed : SkillDataModificatorBase {
        
        public float speed;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableUnitsSpeed modifiableUnitsSpeed) {
                        // Multiply with speed 1.5 turns 4 into 6, while Set replaces the value
                        // outright.
                        modifiableUnitsSpeed.unitsEffectSpeed = Operate(modifiableUnitsSpeed.unitsEffectSpeed, this.speed, this.operation);
                    }
                }
            }
        }
        
    }

}
