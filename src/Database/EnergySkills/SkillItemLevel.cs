/*
 * Adjusts the item level on each modificator that supports it, using the int overload of Operate.
 */
namespace MW2.Database.EnergySkills {

    public class SkillItemLevel : SkillDataModificatorBase {

        /// <summary>
        /// The default level 5 with Set makes every supporting modificator level 5; with Add it
        /// raises level 2 to 7.
        /// </summary>
        public int level = 5;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableItemLevel modifiableItem) {
                        modifiableItem.itemLevel = Operate(modifiableItem.itemLevel, this.level, this.operation);
                    }
                }
            }
        }
        
    }

}
