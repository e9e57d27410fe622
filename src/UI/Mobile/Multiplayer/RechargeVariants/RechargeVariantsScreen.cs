/*
 * Offers the player four ways to go on when the active hero needs charges: watch an ad, pay gems
 * to recharge, pick another hero, or skip. Callers hand in two continuations through
 * OnParametersPass before showing. OnShowBegin reads the local profile's current hero and wires
 * the buttons to the Do methods. Every choice except changing hero ends in DoSkip, which runs the
 * stored continuation and hides the screen.
 */
using System;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.Multiplayer.RechargeVariants.Components;
using UnityEngine.UI.Windows.Plugins.Ads;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.RechargeVariants
{
    public class RechargeVariantsScreen : RechargeVariantsScreenBase
    {
        private RechargeVariantsComponent rechargeVariantsComponent;
        private HeroChargesInfoComponent heroChargesInfoComponent;
        private Action onHeroChange;
        private Action callback;

        public void OnParametersPass(Action onHeroChange, Action callback)
        {
            this.onHeroChange = onHeroChange;
            this.callback = callback;
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();
            // The continuations are dropped once the screen is hidden, so each showing needs
            // OnParametersPass again; without it the buttons only hide the screen.
            this.onHeroChange = null;
            this.callback = null;
        }

        public override void OnInit()
        {
            base.OnInit();
            this.GetLayoutComponent(out this.rechargeVariantsComponent);
            this.GetLayoutComponent(out this.heroChargesInfoComponent);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            ILocalProfile userData = SocialUtils.GetActive().GetLocalProfile(0);
            ProfileHero hero = userData.GetHeroItem();
            // The gem cost depends on how many charges remain. The ads button stays hidden when
            // ads can't be shown or the hero has unlimited charges.
            rechargeVariantsComponent.SetInfo(
                CraftManager.GetGemsPerCharge(hero.charges.GetRemaining()),
                Ads.CanShow() && !hero.charges.IsUnlimited(),
                DoAds,
                DoRecharge,
                DoChangeHero,
                DoSkip
            );
            heroChargesInfoComponent.SetInfo(userData, hero);
        }

        public void DoAds()
        {
            WindowSystem.ShowAsyncLoader();
            ILocalProfile userData = SocialUtils.GetActive().GetLocalProfile(0);
            ProfileHero hero = userData.GetHeroItem();
            // The first callback reports the watched video for this hero to the server and, once
            // it answers, adds the video charge count locally; the other two callbacks only
            // continue. Every path hides the loader shown above.
            Ads.Show("video", null, () => NetworkManager.OnVideoChargesAdFinished(hero.info.clientId, delegate (ResponseData<ModelTO> resp)
            {
                hero.charges.AddCount(CraftManager.GetVideoCharges());
                this.DoSkip();
                WindowSystem.HideAsyncLoader();
            }), () =>
            {
                this.DoSkip();
                WindowSystem.HideAsyncLoader();
            }, () =>
            {
                this.DoSkip();
                WindowSystem.HideAsyncLoader();
            });
        }

        public void DoRecharge()
        {
            LocalProfile userInfo = SocialUtils.GetActive().GetLocalProfileForEdit(0);
            ProfileHero hero = userInfo.GetHeroItem();
            // The first delegate shows a loader while the recharge runs; the second continues
            // through DoSkip and then hides the loader.
            CraftManager.DoRecharge(userInfo, hero, delegate
            {
                WindowSystem.ShowAsyncLoader();
            }, delegate
            {
                this.DoSkip();
                WindowSystem.HideAsyncLoader();
            });
        }

        public void DoChangeHero()
        {
            if (this.onHeroChange != null)
            {
                this.onHeroChange();
            }
            this.Hide();
        }

        public void DoSkip()
        {
            if (this.callback != null)
            {
                this.callback();
            }
            this.Hide();
        }
    }
}
