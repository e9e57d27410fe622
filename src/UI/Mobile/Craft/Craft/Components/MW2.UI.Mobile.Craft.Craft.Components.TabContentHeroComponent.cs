/*
 * Hero tab content: fills a caption and a description with the hero's title and description. The
 * skill slot index it receives is only passed on to the base.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public class TabContentHeroComponent : TabContentComponent {
        public TextComponent caption;
        public TextComponent description;

        public override void SetInfo(IProfile profile, ProfileHero profileHero, int skillSlotIndex) {
            base.SetInfo(profile, profileHero, skillSlotIndex);
            var info = profileHero.info;
            this.caption.SetText(info.title);
            this.description.SetText(info.description);
        }
    }
}
