/*
 * Screen shown for a hero passed in before display. It fills the hero panel on show and, while
 * visible, treats any pointer press as the back action. The listener is added in OnShowBegin and
 * removed in OnHideBegin so presses are not handled after hiding.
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
using MW2.UI.Mobile.Craft.HeroUpgraded.Components;

namespace MW2.UI.Mobile.Craft.HeroUpgraded {
    public class HeroUpgradedScreen : HeroUpgradedScreenBase {

        private HeroComponent hero;

        private ProfileHero profileHero;

        public void OnParametersPass(ProfileHero profileHero) {
            this.profileHero = profileHero;
        }

        public override void OnInit() {
            base.OnInit();

            this.GetLayoutComponent(out this.hero);
        }

        public override void OnShowBegin() {
            base.OnShowBegin();

            WindowSystemInput.onAnyPointerDown.AddListener(this.OnAnyKeyPress);
            this.hero.SetInfo(this.profileHero);
        }

        public override void OnHideBegin() {
            base.OnHideBegin();

            WindowSystemInput.onAnyPointerDown.RemoveListener(this.OnAnyKeyPress);
        }

        /// <summary>
        /// Calls the screen's back-button behaviour, so a press anywhere acts the same as the back
        /// button.
        /// </summary>
        private void OnAnyKeyPress() {
            this.events.backButtonBehaviour.Call();
        }
    }
}
