/*
 * Gives every modificator that accepts a special visual effect the resource held in the configured
 * VisualEffectData.
 */
namespace MW2.Database.EnergySkills {

    public class SkillSpecialVisualEffectModificator : SkillVisualEffectModificatorBase {

        public VisualEffectData effectResource;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    if (modificatorInfo is IModifiableSpecialVisualEffect specialVisualEffect) {
                        // Only the entry's effectResource is read; its visibleFilter is not
                        // consulted here.
                        specialVisualEffect.specialEffectResource = this.effectResource.effectResource;
                    }
                }
            }
        }
        
    }

}
