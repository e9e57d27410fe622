/*
 * Sets which players a skill item targets by writing the configured PlayersFilter into the item's
 * filter, whichever of the three known filter kinds it is.
 */
using MW2.Database.EnergySkills.Filters;
using MW2.Gameplay.Modules;

namespace MW2.Database.EnergySkills {

    public class SkillOwnerFilter : SkillDataModificatorBase {

        public PlayersModule.PlayersFilter filter;

        public override void Apply(SkillData skill) {
            for (var i = 0; i < skill.items.Length; ++i) {
                var item = skill.items[i];
                // Only the first matching type is handled; a null filter or another filter kind
                // fails every test and stays unchanged.
                if (item.filter is SkillPointsFilter skillPointsFilter) {
                    skillPointsFilter.ownerFilter = this.filter;
                } else if (item.filter is SkillUnitsFilter skillUnitsFilter) {
                    skillUnitsFilter.ownerFilter = this.filter;
                } else if (item.filter is SkillPlayersFilter skillPlayersFilter) {
                    skillPlayersFilter.playerFilter = this.filter;
                }
            }
        }
        
    }

}
