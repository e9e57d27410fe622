/*
 * Sets the highlight every-object effect on the visual effects of skill items whose activation
 * conditions include a SkillModificatorConditionInstant. Other items are skipped.
 */
using MW2.Database.EnergySkills.Conditions;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills {

    public class SkillMouseEveryObjectVisualEffect : SkillVisualEffectModificatorBase {

        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto everyObjectEffectResource;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                // One instant condition anywhere in the list is enough, and the scan stops at the
                // first one found.
                var hasInstantCondition = false;
                foreach (var conditionInfo in item.activateConditionsInfo) {
                    if (conditionInfo is SkillModificatorConditionInstant) {
                        hasInstantCondition = true;
                        break;
                    }
                }
                if (hasInstantCondition == false) continue;
                // Works on the item's own visualEffects, not on modificator ones, and ignores
                // visibility filters, so every effect gets the same resource.
                for (int j = 0; j < item.visualEffects.Length; j++) {
                    var visualEffect = item.visualEffects[j];
                    visualEffect.onHilightEveryObjectEffectResource = this.everyObjectEffectResource;
                }
            }
        }
        
    }

}
