/*
 * Shared base for skill modificator components: each subclass edits a SkillData in Apply. The
 * Operate helpers decide how a configured value combines with the current one.
 */
using UnityEngine;

namespace MW2.Database.EnergySkills {
    
    public abstract class SkillDataModificatorBase : MonoBehaviour, ISkillDataModificator {
        public abstract void Apply(SkillData skill);

        public enum Operation {

            Add,
            Set,
            Multiply,

        }

        /// <summary>
        /// Range makes subclasses edit both bounds of a value instead of the single one.
        /// </summary>
        public enum ValueType {
            
            Single,
            Range,

        }

        /// <summary>
        /// Set 3 on origin 2 gives 3, Add gives 5 and Multiply gives 6; an Operation outside the
        /// enum leaves origin unchanged.
        /// </summary>
        protected static float Operate(float origin, float modificator, Operation operation) {
            switch (operation) {
                case Operation.Set:
                    return modificator;
                case Operation.Add:
                    return origin + modificator;
                case Operation.Multiply:
                    return origin * modificator;
            }
            return origin;
        }

        protected static int Operate(int origin, int modificator, Operation operation) {
            switch (operation) {
                case Operation.Set:
                    return modificator;
                case Operation.Add:
                    return origin + modificator;
                case Operation.Multiply:
                    return origin * modificator;
            }
            return origin;
        }
        
    }

}
