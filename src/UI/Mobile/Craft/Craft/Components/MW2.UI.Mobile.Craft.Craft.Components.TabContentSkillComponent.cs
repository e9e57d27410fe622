/*
 * Skill tab content for the skill at the given slot. It shows the skill's title and description
 * and fills a list with one parameter row per upgrade description. Each row is paired with the
 * same row of the hero's next level so it can show the change.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public class TabContentSkillComponent : TabContentComponent {
        public TextComponent caption;
        public TextComponent description;
        public ListComponent parameters;

        public override void SetInfo(IProfile profile, ProfileHero profileHero, int skillSlotIndex) {
            base.SetInfo(profile, profileHero, skillSlotIndex);
            var info = profileHero.info;
            var nextInfo = HeroesManager.GetInfo(info.clientId, profileHero.level + 1);
            // When HeroesManager returns no info for level + 1, nextSkillItem stays null and every
            // row shows only its current value.
            var nextSkillItem = nextInfo != null ? nextInfo.skills[skillSlotIndex] : null;
            var skillItem = info.skills[skillSlotIndex];
            var skill = skillItem.GetSkill();
            if (this.caption != null) {
                this.caption.SetText(skill.title);
            }
            this.description.SetText(skill.description);

            this.parameters.SetItems<SkillParameterItemComponent>(skillItem.upgradeDescriptions.Length, (item, index) => {
                // Rows 0, 2, 4 and so on get the even background.
                item.SetInfo(skillItem.upgradeDescriptions[index], nextSkillItem != null ? nextSkillItem.upgradeDescriptions[index] : null, index % 2 == 0);
            });
        }
    }
}
