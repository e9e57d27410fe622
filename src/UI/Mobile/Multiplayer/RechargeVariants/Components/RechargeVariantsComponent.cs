/*
 * Fills a four-button panel for a hero that needs charges. The recharge button shows the gem cost,
 * each button gets the action its screen passes in, and the ads button is visible only when
 * showAds is true.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.RechargeVariants.Components
{
    public class RechargeVariantsComponent : WindowComponent
    {
        public ButtonComponent adsButton;
        public ButtonComponent rechargeButton;
        public ButtonComponent changeHeroButton;
        public ButtonComponent skipButton;

        public void SetInfo(int chargeCost, bool showAds, System.Action onAds, System.Action onRecharge, System.Action onChangeHero, System.Action onSkip)
        {
            this.rechargeButton.SetValue(chargeCost);
            this.adsButton.SetCallback(onAds);
            this.adsButton.ShowHide(showAds);
            this.rechargeButton.SetCallback(onRecharge);
            this.changeHeroButton.SetCallback(onChangeHero);
            this.skipButton.SetCallback(onSkip);
        }
    }
}
