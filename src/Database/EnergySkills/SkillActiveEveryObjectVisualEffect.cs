/*
 * Assigns every-object effect resources to the visual effects of energy-spending skill items. Each
 * effect is paired with the configured entry whose visibleFilter matches its own.
 */
using System.Linq;
using MW2.Database.EnergySkills.Modificators;

namespace MW2.Database.EnergySkills {

    public class SkillActiveEveryObjectVisualEffect : SkillVisualEffectModificatorBase {

        public VisualEffectData[] visualEffects;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                if (item.isSpendsEnergy == false) continue;
                foreach (var modificatorInfo in item.modificators) {
                    foreach (var visualEffect in modificatorInfo.visualEffects) {
                        // The first entry with an equal visibleFilter wins, so later duplicates in
                        // the array are never used; an effect with no match keeps its current
                        // resource.
                        var data = visualEffects.FirstOrDefault(x => x.visibleFilter == visualEffect.visibleFilter);
                        if (data == null) continue;
                        visualEffect.everyObjectEffectResource = data.effectResource;
                    }
                }
            }
        }
        
    }

}
