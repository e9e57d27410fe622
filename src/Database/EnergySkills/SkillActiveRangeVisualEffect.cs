/*
 * Runs the same matching pass as the every-object variant but writes the range effect resource.
 * Only energy-spending items are touched, and each visual effect is paired with the configured
 * entry for its visibleFilter.
 */
using System.Linq;
using MW2.Database.EnergySkills.Modificators;
using UnityEngine;

namespace MW2.Database.EnergySkills {

    public class SkillActiveRangeVisualEffect : SkillVisualEffectModificatorBase {

        [SerializeField]
        public VisualEffectData[] visualEffects;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                // Items that spend no energy keep their range effects untouched.
                if (item.isSpendsEnergy == false) continue;
                foreach (var modificatorInfo in item.modificators) {
                    foreach (var visualEffect in modificatorInfo.visualEffects) {
                        var data = visualEffects.FirstOrDefault(x => x.visibleFilter == visualEffect.visibleFilter);
                        // When no entry has a matching filter, the existing resource stays.
                        if (data == null) continue;
                        visualEffect.rangeEffectResource = data.effectResource;                        
                    }
                }
            }
        }
        
    }

}
