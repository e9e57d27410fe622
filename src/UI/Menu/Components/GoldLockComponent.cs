using System;
using MW2.Database;
using MW2.Managers;
using MW2.UI.Mobile.Craft.Craft;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.Components
{
    /// <summary>
    /// Caption shown instead of the go button while the chosen hero cannot be played: one button
    /// leaves for the campaign, where the hero is unlocked, the other opens the hero's purchase.
    /// When the purchase window closes, onBought runs if the hero became playable, else onClosed.
    /// </summary>
    public class GoldLockComponent : WindowComponent
    {
        public TextComponent caption;
        public ButtonComponent campaignButton;
        public ButtonComponent buyButton;

        public void SetInfo(HeroInfo heroInfo, Action onCampaign, Action onBought, Action onClosed)
        {
            this.caption.SetText(heroInfo.title);
            this.campaignButton.SetCallback(onCampaign);
            this.buyButton.SetCallback(() =>
            {
                var hero = SocialUtils.GetActive().GetLocalProfile(0).GetHeroItem(heroInfo);
                var craft = WindowSystem.Show<CraftScreen>(x => x.OnParametersPass(hero));
                craft.events.RegisterOnce(WindowEventType.OnHideEnd, () =>
                {
                    var playable = SocialUtils.GetActive().GetLocalProfile(0).GetHeroItem(heroInfo).CanPlay();
                    var callback = playable == true ? onBought : onClosed;
                    if (callback != null) callback();
                });
            });
        }
    }
}
