/*
 * Fills the hero-upgraded panel with the hero's title, its movie texture, which starts playing
 * once loaded, and the new level shown through a localized key.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.UI.Mobile.ShopBuyGold;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;

namespace MW2.UI.Mobile.Craft.HeroUpgraded.Components {
    public class HeroComponent : WindowComponent {

        public TextComponent header;
        public ImageComponent image;

        public TextComponent level;

        public LocalizationKey keyNewLevel;

        public void SetInfo(ProfileHero profileHero) {

            this.header.SetText(profileHero.info.title);
            this.image.SetImage(profileHero.info.movieTextureResource, () => {
                // The load callback can arrive after this component or its image is destroyed, so
                // both are checked with Unity's null test before playing.
                if (this != null && this.image != null) {
                    this.image.Play();
                }
            });
            this.level.SetText(this.keyNewLevel, profileHero.level);

        }

    }
}
