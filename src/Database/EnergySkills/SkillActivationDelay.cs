/*
 * Overwrites the additional activation delay on every modificator of every skill item with one
 * configured value. Unlike its sibling modificators it takes no Operation, so earlier values are
 * simply replaced.
 */
namespace MW2.Database.EnergySkills {
    
    public class SkillActivationDelay : SkillDataModificatorBase {
    
        public float activationDelay;
    
        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                for (int j = 0; j < item.modificators.Length; j++) {
                    var modificatorInfo = item.modificators[j];
                    modificatorInfo.additionalActivationDelay = this.activationDelay;
                }
            }
        }
        
    }

}
