/*
 * Shared base for the modificators that act on units. On activation it attaches itself to every
 * modifiable it is given, but only after the base activation succeeds. It reports a halo whenever
 * its info is a SkillUnitsModificatorInfoBase with an aura type other than None. ApplySkillCounter
 * moves a unit's positiveSkillsCount according to the skill's affect type.
 */
using ME;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;

namespace MW2.Database.EnergySkills.Modificators {
    public abstract class UnitsModificatorBase : ModificatorBase {
        public UnitsModificatorBase(SkillModificatorInfoBase infoBase) : base(infoBase) {

        }

        /// <summary>
        /// If the info is not a SkillUnitsModificatorInfoBase, the answer comes from the base
        /// class.
        /// </summary>
        public override bool hasHalo {
            get {
                var info = this.infoBase as SkillUnitsModificatorInfoBase;
                if (info == null) {
                    return base.hasHalo;
                }

                return info.auraType != SkillEffectInfo.EffectType.None;
            }
        }

        /// <summary>
        /// If the base activation fails, it returns false before any modifiable gets the
        /// modificator attached.
        /// </summary>
        public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
            if (base.OnActivate(modifiable) == false) {
                return false;
            }

            var enumerator = modifiable.GetEnumerator();
            while (enumerator.MoveNext() == true) {
                enumerator.Current.AddModificator(this);
            }

            return true;
        }

        /// <summary>
        /// Positive skills add one and Negative skills subtract one, so positiveSkillsCount holds a
        /// net balance. Other affect types leave it unchanged.
        /// </summary>
        public void ApplySkillCounter(Unit unit) {
            var skillData = this.skillElement.skillItem.skillData;
            switch (skillData.affectType) {
                case AISkillAssistant.AffectType.Positive:
                    unit.positiveSkillsCount += 1;
                    break;
                case AISkillAssistant.AffectType.Negative:
                    unit.positiveSkillsCount -= 1;
                    break;
            }
        }
    }

}
