/*
 * Offers to trade gems for a given amount of gold. It shows the gem cost on its button and
 * completes the trade through NetworkManager. The caller passes the gold amount, whether to fall
 * back to the gems shop when gems run short, and an onChanged callback. OnShowBegin draws the
 * current state and subscribes SetInfo to resource changes on the local profile, and OnHideBegin
 * unsubscribes. When the server answers, the gem cost is subtracted and the gold added on the
 * editable local profile, then onChanged runs and the screen hides.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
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

namespace MW2.UI.Mobile.ShopBuyGold {
    using ServerApi;
    
    public class ShopBuyGoldScreen : ShopBuyGoldScreenBase {
        
        public LocalizationKey keyQuestion;
        
        public LocalizationKey gotoShopText;
        
        private ButtonComponent backButton;
        
        private TextComponent text;
        
        private ButtonComponent button;
        
        /// <summary>
        /// Amount of gold to buy. Its gem price is worked out again from this with Math.GoldToGems
        /// each time SetInfo or DoChange needs it.
        /// </summary>
        private int gold;
        
        private bool gotoShopIfNoGems;
        
        private System.Action onChanged;
        
        public void OnParametersPass(int gold, bool gotoShopIfNoGems, System.Action onChanged) {
            this.gotoShopIfNoGems = gotoShopIfNoGems;
            this.gold = gold;
            this.onChanged = onChanged;
        }
        
        public override void OnInit() {
            base.OnInit();
            this.GetLayoutComponent<TextComponent>(out this.text, LayoutTag.Tag0);
            this.GetLayoutComponent<ButtonComponent>(out this.backButton, LayoutTag.Tag7);
            // The back button goes through the screen's shared back behaviour instead of calling
            // Hide directly.
            this.backButton.SetCallback(new System.Action(events.backButtonBehaviour.Call));
            this.GetLayoutComponent<ButtonComponent>(out this.button, LayoutTag.Tag5);
            this.button.SetCallback(new System.Action(this.DoChange));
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
        }
        
        public void UnregisterEvents() {
            ILocalProfile local = SocialUtils.GetActive().GetLocalProfile();
            local.RemoveCallback(CallbackEventType.ResourcesChanged, new System.Action<IProfile>(this.SetInfo));
            // Clearing onChanged here means that if the server reply arrives after hiding has
            // begun, DoChange still updates resources but does not notify the caller.
            this.onChanged = null;
        }
        
        public void UpdateAll() {
            ILocalProfile local = SocialUtils.GetActive().GetLocalProfile();
            this.SetInfo(local);
        }
        
        public void SetInfo(IProfile profile) {
            // The cast result is read without a null check, so this works only when the profile
            // passed in is an ILocalProfile.
            ILocalProfile local = profile as ILocalProfile;
            int costGems = Math.GoldToGems(this.gold);
            this.text.SetText(this.keyQuestion, this.gold);
            this.button.SetValue(costGems);
            // With gotoShopIfNoGems set, the button stays enabled even when gems are short, so
            // DoChange can open the gems shop. Otherwise it is enabled only when the profile holds
            // at least the gem cost.
            this.button.SetEnabledState(this.gotoShopIfNoGems == true || local.resources.gems >= costGems);
        }
        
        public void DoChange() {
            int gems = Math.GoldToGems(this.gold);
            LocalProfile profile = SocialUtils.GetActive().GetLocalProfileForEdit();
            // The balance is checked again here because, with gotoShopIfNoGems, the button is
            // enabled whatever the balance.
            if (profile.resources.gems >= gems) {
                WindowSystem.ShowAsyncLoader(() => {
                    NetworkManager.BuyShopGold(this.gold, (resp) => {
                        WindowSystem.HideAsyncLoader();
                        // Resources change only after the server reply arrives: first the gem cost
                        // is subtracted, then the gold is added.
                        profile.SubtractResources(new CostResources() { gems = gems, });
                        profile.AddResources(new CostResources() { gold = this.gold, });
                        if (this.onChanged != null) this.onChanged.Invoke();
                        this.Hide();
                    });
                });
            } else {
                if (this.gotoShopIfNoGems == true) {
                    // After a successful gem purchase, DoChange runs again from the top and reads
                    // the balance again. If gems are still short, it opens the gems shop again.
                    PurchasesManager.ShowGemsPopup((result) => {
                        if (result == true) this.DoChange();
                    });
                }
            }
        }
    }
}
