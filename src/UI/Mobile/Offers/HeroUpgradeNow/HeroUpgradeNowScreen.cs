/*
 * Hero upgrade offer that, once the purchase succeeds, opens the hero-upgraded screen with the
 * local profile's entry for the offer's hero.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Craft.HeroUpgraded;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Offers.HeroUpgradeNow
{
    public class HeroUpgradeNowScreen : HeroUpgradeNowScreenBase
    {
        public override void OnOfferSuccess()
        {
            ILocalProfile userInfo = SocialUtils.GetActive().GetLocalProfile(0);
            ProfileHero hero = userInfo.GetHeroItem(this.heroInfo);
            WindowSystem.Show<HeroUpgradedScreen>(x => x.OnParametersPass(hero));
        }
    }
}
