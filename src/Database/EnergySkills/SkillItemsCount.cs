/*
 * Adjusts the items count on each modificator implementing IModifiableItemsCount, combining the
 * values through Operation.
 */
using UnityEngine;

namespace MW2.Database.EnergySkills {
    
    public class SkillItemsCount : SkillDataModificatorBase {
        
        public Operation operation = Operation.Set;

        /// <summary>
        /// Because this is a float, the float overload of Operate is used; the default 3 with Set
        /// gives 3, and with Multiply it triples the count.
        /// </summary>
        public float count = 3f;
        
        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableItemsCount modifiableItemsCount) {
                        modifiableItemsCount.itemsCount = Operate(modifiableItemsCount.itemsCount, this.count, this.operation);
                    }
                }
            }
        }
        
    }

}
