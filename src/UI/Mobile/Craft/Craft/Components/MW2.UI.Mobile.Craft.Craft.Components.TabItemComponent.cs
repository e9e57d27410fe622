/*
 * A tab button that shows the hero's level badge, found through a linker. For skill tabs it also
 * shows the skill's icon, at the size set in skillIconSize, and the skill's title.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public class TabItemComponent : ButtonComponent {

        public LinkerComponent heroLevelLinker;
        public IconSize skillIconSize = IconSize.Normal;

        private HeroLevelComponent heroLevel;

        public void SetInfo(IProfile profile, ProfileHero profileHero, int skillSlotIndex = -1) {
            var info = profileHero.info;
            var currentLevel = profileHero.level;
            if (this.heroLevelLinker != null) {
                // Get fills heroLevel through ref; the badge is updated only when one is found.
                this.heroLevelLinker.Get(ref this.heroLevel);
                if (this.heroLevel != null) {
                    var isUpgradeAvailable = profileHero.IsUpgradeAvailable();
                    this.heroLevel.SetInfo(info, currentLevel, isUpgradeAvailable);
                }
            }
            // A negative index, such as the default -1 used for the hero tab, leaves the button's
            // image and text unchanged.
            if (skillSlotIndex >= 0) {
                var skill = info.skills[skillSlotIndex].GetSkill();
                this.SetImage(skill.GetIcon(this.skillIconSize));
                this.SetText(skill.title);
            }
        }
    }
}
