/*
 * Alters the effect force on every modificator that supports it, either as a single force or as a
 * from/to range chosen by valueType. Both forms combine through the Operation.
 */
namespace MW2.Database.EnergySkills {

    public class SkillEffectForce : SkillDataModificatorBase {
        
        public ValueType valueType;
        public float force;
        public float minForce;
        public float maxForce;
        public Operation operation = Operation.Set;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableEffectForce modifiableEffectForce) {
                        // Single touches only effectForce, and Range touches only the two bound
                        // fields, so the form not chosen keeps its previous values.
                        switch (this.valueType) {
                            case ValueType.Single:
                                modifiableEffectForce.effectForce = Operate(modifiableEffectForce.effectForce, this.force, this.operation);
                                break;
                            case ValueType.Range:
                                // Each bound is computed on its own: Add with minForce 1 and
                                // maxForce 3 moves a 5 to 10 range to 6 to 13.
                                modifiableEffectForce.effectForceFromValue = Operate(modifiableEffectForce.effectForceFromValue, this.minForce, this.operation);
                                modifiableEffectForce.effectForceToValue = Operate(modifiableEffectForce.effectForceToValue, this.maxForce, this.operation);
                                break;
                        }
                    }
                }
            }
        }
        
    }

}
