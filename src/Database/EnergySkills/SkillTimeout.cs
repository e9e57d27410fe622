/*
 * Adjusts the time of every timeout deactivation condition on energy-spending items, combining it
 * with the configured time by Operation.
 */
using System.Linq;
using MW2.Database.EnergySkills.Conditions;

namespace MW2.Database.EnergySkills {
    
    public class SkillTimeout : SkillDataModificatorBase {
        
        public float time;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            // Items that spend no energy keep their timeouts.
            var energySpendableItems = skill.items.Where(x => x.isSpendsEnergy == true).ToList();
            for (var i = 0; i < energySpendableItems.Count; ++i) {
                var item = energySpendableItems[i];
                // Other deactivation condition types are skipped; Add with time 2 turns a timeout
                // of 5 into 7.
                var conditions = item.deactivateConditionsInfo.OfType<SkillModificatorConditionTimeout>().ToList();
                for (int j = 0; j < conditions.Count; ++j) {
                    var cond = conditions[j];
                    cond.time = Operate(cond.time, this.time, this.operation);
                }
            }
        }

    }

}
