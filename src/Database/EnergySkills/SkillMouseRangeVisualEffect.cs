/*
 * Sets the mouse cursor effect on the visual effects of each skill item whose activation
 * conditions include a SkillModificatorConditionInstant. Other items are left alone.
 */
using MW2.Database.EnergySkills.Conditions;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills {

    public class SkillMouseRangeVisualEffect : SkillDataModificatorBase {

        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto rangeEffectResource;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                // The scan stops at the first instant condition found.
                var hasInstantCondition = false;
                foreach (var conditionInfo in item.activateConditionsInfo) {
                    if (conditionInfo is SkillModificatorConditionInstant) {
                        hasInstantCondition = true;
                        break;
                    }
                }
                if (hasInstantCondition == false) continue;
                for (int j = 0; j < item.visualEffects.Length; j++) {
                    var visualEffect = item.visualEffects[j];
                    // The same rangeEffectResource goes to each visual effect of a qualifying
                    // item, with no filtering by visibility.
                    visualEffect.mouseCursorEffectResource = this.rangeEffectResource;
                }
            }
        }
        
    }

}
