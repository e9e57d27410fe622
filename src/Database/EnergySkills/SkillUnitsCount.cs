/*
 * Adjusts the units count of each supporting modificator, either as the single count or as the
 * from/to pair that valueType selects. Both forms go through the configured Operation.
 */
namespace MW2.Database.EnergySkills {

    public class SkillUnitsCount : SkillDataModificatorBase {
        
        /// <summary>
        /// Single uses count, and Range uses minCount and maxCount; the fields of the form not
        /// chosen are ignored.
        /// </summary>
        public ValueType valueType;
        public float count;
        public float minCount;
        public float maxCount;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableUnitsCount modifiableUnitsCount) {
                        switch (this.valueType) {
                            case ValueType.Single:
                                modifiableUnitsCount.effectUnitsCount = Operate(modifiableUnitsCount.effectUnitsCount, this.count, this.operation);
                                break;
                            case ValueType.Range:
                                // Both bounds take the same Operation but are computed separately:
                                // Multiply with minCount 2 and maxCount 3 makes a 1 to 4 range 2
                                // to 12.
                                modifiableUnitsCount.effectUnitsCountFromValue = Operate(modifiableUnitsCount.effectUnitsCountFromValue, this.minCount, this.operation);
                                modifiableUnitsCount.effectUnitsCountToValue = Operate(modifiableUnitsCount.effectUnitsCountToValue, this.maxCount, this.operation);
                                break;
                        }
                    }
                }
            }
        }
        
    }

}
