/*
 * Alters the effect duration on every modificator that supports it, either as one time or as a
 * from/to pair. The configured Operation is used for both forms.
 */
namespace MW2.Database.EnergySkills {

    public class SkillEffectDuration : SkillDataModificatorBase {
        
        /// <summary>
        /// Chooses whether time or minTime/maxTime is applied; the fields of the form not chosen
        /// are ignored.
        /// </summary>
        public ValueType valueType;
        public float time;
        public float minTime;
        public float maxTime;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableEffectDuration modifiableEffectDuration) {
                        switch (this.valueType) {
                            case ValueType.Single:
                                modifiableEffectDuration.effectDuration = Operate(modifiableEffectDuration.effectDuration, this.time, this.operation);
                                break;
                            case ValueType.Range:
                                // Both bounds use the same Operation but are computed
                                // independently. Multiply with minTime 2 and maxTime 1.5 turns a 4
                                // to 6 range into 8 to 9.
                                modifiableEffectDuration.effectDurationFromValue = Operate(modifiableEffectDuration.effectDurationFromValue, this.minTime, this.operation);
                                modifiableEffectDuration.effectDurationToValue = Operate(modifiableEffectDuration.effectDurationToValue, this.maxTime, this.operation);
                                break;
                        }
                    }
                }
            }
        }
        
    }

}
