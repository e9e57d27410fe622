/*
 * Changes the inRange distance of points and units filters on each skill item. Items with other
 * filters, such as player filters, are left unchanged.
 */
using MW2.Database.EnergySkills.Filters;

namespace MW2.Database.EnergySkills {

    public class SkillRange : SkillDataModificatorBase {
        
        public float range;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                if (item.filter is SkillPointsFilter skillPointsFilter) {
                    // Set with range 4 gives 4; Multiply with 2 turns 3 into 6.
                    skillPointsFilter.inRange = Operate(skillPointsFilter.inRange, this.range, this.operation);
                } else if (item.filter is SkillUnitsFilter unitsFilter) {
                    unitsFilter.inRange = Operate(unitsFilter.inRange, this.range, this.operation);
                }
            }
        }
        
    }

}
