/*
 * Adjusts rangeVelocity only on items whose filter is a SkillUnitsFilter, combining the old and
 * configured values by Operation; other items are skipped.
 */
using MW2.Database.EnergySkills.Filters;

namespace MW2.Database.EnergySkills {

    public class SkillRangeVelocity : SkillDataModificatorBase {
        
        public float velocity;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                if (item.filter is SkillUnitsFilter unitsFilter) {
                    // Add with velocity 1 turns 2 into 3.
                    unitsFilter.rangeVelocity = Operate(unitsFilter.rangeVelocity, this.velocity, this.operation);
                }
            }
        }
        
    }

}
