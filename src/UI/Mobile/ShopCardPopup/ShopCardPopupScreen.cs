/*
 * Popup for buying one card, or a bundle of CARDS_COUNT cards, with gold, for a profile and card
 * item passed in before showing. While shown, it redraws whenever the local profile raises a
 * resources or shop change. Each buy handler checks gold first. With enough gold, it calls
 * LocalProfile.BuyCard behind the content's loader. With too little, it opens the gold exchange
 * screen for the missing amount and retries the same purchase when that screen reports a change.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using static MW2.Managers.SocialPlatforms.ProfileShop;
using MW2.UI.Mobile.ShopBuyGold;

namespace MW2.UI.Mobile.ShopCardPopup {
    using UnityEngine.UI.Windows.Plugins.Services;
    using MW2.UI.Mobile.ShopCardPopup.Components;
    
    public class ShopCardPopupScreen : ShopCardPopupScreenBase {
        
        /// <summary>
        /// Bundle size, used both for the price and for the BuyCard count. CardContentComponent
        /// reads it as well.
        /// </summary>
        public const int CARDS_COUNT = 10;

        private ButtonComponent backButton;
        
        private CardContentComponent content;
        
        private ILocalProfile profile;
        
        private CardItem data;
        
        public void OnParametersPass(ILocalProfile profile, CardItem data) {
            this.profile = profile;
            this.data = data;
        }
        
        public override void OnInit() {
            base.OnInit();
            this.GetLayoutComponent<ButtonComponent>(out this.backButton, LayoutTag.Tag7);
            this.backButton.SetCallback(new System.Action(events.backButtonBehaviour.Call));
            this.GetLayoutComponent<CardContentComponent>(out this.content, LayoutTag.Tag0);
        }
        
        public override void OnShowBegin() {
            base.OnShowBegin();
            this.UpdateAll();
            this.RegisterEvents();
        }
        
        public override void OnHideBegin() {
            base.OnHideBegin();
            this.UnregisterEvents();
        }
        
        public void RegisterEvents() {
            ILocalProfile local = SocialUtils.GetActive().GetLocalProfile();
            local.AddCallback(CallbackEventType.ResourcesChanged, new System.Action<IProfile>(this.SetInfo));
            local.AddCallback(CallbackEventType.ShopChanged, new System.Action<IProfile>(this.SetInfo));
            // The buy callbacks are bound on every show, after the first draw in UpdateAll.
            this.content.SetCallbacks(this.DoBuy10Cards, this.DoBuyCard);
        }
        
        public void UnregisterEvents() {
            ILocalProfile local = SocialUtils.GetActive().GetLocalProfile();
            local.RemoveCallback(CallbackEventType.ResourcesChanged, new System.Action<IProfile>(this.SetInfo));
            local.RemoveCallback(CallbackEventType.ShopChanged, new System.Action<IProfile>(this.SetInfo));
        }
        
        public void UpdateAll() {
            // The first draw after showing passes immediately as true, so prices appear without
            // animation. Later profile events pass false.
            this.SetInfo(this.profile, true);            
        }
        
        public void SetInfo(IProfile profile) {
            this.SetInfo(profile, false);
        }

        /// <summary>
        /// The profile argument is not read. The content always draws from the profile and card
        /// stored by OnParametersPass.
        /// </summary>
        public void SetInfo(IProfile profile, bool immediately) {
            this.content.SetInfo(this.profile, this.data, immediately);
        }
        
        public void DoBuy10Cards() {
            int cost = this.data.GetPrice(CARDS_COUNT);
            if (this.profile.resources.gold >= cost) {
                this.content.SetDisabled();
                // The stored profile is cast to LocalProfile to buy. The content stays disabled
                // until BuyCard's callback runs, whatever the result.
                LocalProfile local = this.profile as LocalProfile;
                local.BuyCard(this.data, CARDS_COUNT, (result) => {
                    this.content.SetEnabled();
                });
            } else {
                WindowSystem.Show<ShopBuyGoldScreen>((instance) => {
                    // Example: with a price of 500 gold and 320 held, the exchange screen opens
                    // for 180 gold. gotoShopIfNoGems is true, so that screen can open the gems
                    // shop. Its onChanged runs this method again, which checks the balance again.
                    instance.OnParametersPass(cost - this.profile.resources.gold, true, () => {
                        this.DoBuy10Cards();
                    });
                });
            }
        }
        
        public void DoBuyCard() {
            int cost = this.data.GetPrice();
            if (this.profile.resources.gold >= cost) {
                this.content.SetDisabled();
                LocalProfile local = this.profile as LocalProfile;
                local.BuyCard(this.data, 1, (result) => {
                    this.content.SetEnabled();
                });
            } else {
                WindowSystem.Show<ShopBuyGoldScreen>((instance) => {
                    // The same fallback as the bundle purchase, using the single-card price.
                    instance.OnParametersPass(cost - this.profile.resources.gold, true, () => {
                        this.DoBuyCard();
                    });
                });
            }
        }
    }
}
