/*
 * Hands one configured list of 2D positions to every modificator that accepts positions, replacing
 * whatever list each one had.
 */
using UnityEngine;

namespace MW2.Database.EnergySkills {
    
    public class SkillEffectPositions : SkillDataModificatorBase {
        
        public Vector2[] modifiablePositions;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableEffectPositions modifiableEffectPositions) {
                        // The array reference is shared, so every receiving modificator and this
                        // component hold the same array object.
                        modifiableEffectPositions.modifiablePositions = this.modifiablePositions;
                    }
                }
            }
        }
        
    }

}
