/*
 * A skill info whose modificator adds nothing to ModificatorBase; the class only supplies a Create
 * that builds that bare modificator and a CheckModifiable that accepts any input.
 */
using System.Collections.Generic;
using MW2.Database.Skills;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PositionPlaceholder : SkillPlaceHolderModificatorInfoBase
    {
        public class Modificator : ModificatorBase
        {
            public Modificator(SkillModificatorInfoBase infoBase)
                : base(infoBase)
            {
            }
        }
        public virtual bool CheckModifiable(IEnumerable<IModifiable> modifiable)
        {
            return true;
        }
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
    }
}
