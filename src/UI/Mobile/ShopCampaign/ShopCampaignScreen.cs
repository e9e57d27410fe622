/*
 * Hosts the campaign shop component and reports to the caller, when hiding begins, whether a
 * purchase succeeded during this showing. OnShowBegin resets the result, runs a first-open step,
 * fills the component with campaign products and sends an analytics event. A successful purchase
 * sets the result to true and hides the screen, while the back button sets it to false. OnShowEnd
 * sets up console-key navigation starting from the component's default item.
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
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.Services;

using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;

namespace MW2.UI.Mobile.ShopCampaign {
    using MW2.ServerApi;
    using MW2.UI.Mobile.ShopCampaign.Components;
    
    public class ShopCampaignScreen : ShopCampaignScreenBase {
        
        private ShopCampaignComponent shopCampaignComponent;
        
        private ButtonComponent backButton;
        
        private System.Action<bool> callback;

        /// <summary>
        /// Reset on every show, written by DoResult and reported by OnHideBegin, so it holds only
        /// the outcome of the current showing.
        /// </summary>
        private bool result;

        public void OnParametersPass(System.Action<bool> callback) {
            this.callback = callback;
        }
        
        /// <summary>
        /// Showing without parameters clears any callback left over from an earlier show.
        /// </summary>
        public override void OnEmptyPass() {
            base.OnEmptyPass();
            this.callback = null;
        }
        
        public override void OnHideEnd() {
            base.OnHideEnd();
            this.callback = null;
        }
        
        public override void OnInit() {
            base.OnInit();
            this.GetLayoutComponent<ButtonComponent>(out this.backButton, LayoutTag.Tag0);
            this.backButton.SetCallback(new System.Action(events.backButtonBehaviour.Call));
            this.GetLayoutComponent<ShopCampaignComponent>(out this.shopCampaignComponent, LayoutTag.Tag0);
        }
        
        public override void OnDeinit(System.Action callback) {
            base.OnDeinit(callback);
            this.callback = null;
        }
        
        public override void OnBackButtonAction() {
            base.OnBackButtonAction();
            this.DoResult(false);
        }
        
        public override void OnShowBegin() {
            base.OnShowBegin();
            this.result = false;
            // Runs only while no purchase exists and the PlayerPrefs flag is still 0. The flag is
            // set first, so the block runs once until the flag is cleared. It then tells the
            // server the shop opened and starts a sale countdown of 24*60*60 = 86400 seconds.
            if (PurchasesManager.IsAnyPurchase() == false && PlayerPrefs.GetInt("Temp.OpenShop", 0) == 0) {
                PlayerPrefs.SetInt("Temp.OpenShop", 1);
                NetworkManager.OpenShop();
                PurchasesManager.SetSecondsForSale(24 * 60 * 60);
            }
            this.shopCampaignComponent.SetInfo(PurchasesManager.GetProductsCampaign(), this.DoResult);
            Analytics.SendEvent("Shop", "Shop Opened");
        }

        public override void OnHideBegin() {
            base.OnHideBegin();
            // The callback sees result as it stands at hide time: true after a successful
            // purchase, otherwise false.
            if (this.callback != null) this.callback.Invoke(this.result);
        }

        public override void OnShowEnd() {
            base.OnShowEnd();
            ConsoleKeys keys = this.GetModule<ConsoleKeys>();
            if (keys != null) {
                keys.Clear(true);
                keys.AddBackButton();
                keys.AddAction();
                // The default selector is added in the callback given to RegisterInput. The
                // callback given to RegisterNoInput does nothing.
                keys.RegisterInput(() => {
                    keys.AddSelector(this.shopCampaignComponent.GetNavigationDefault());
                });
                keys.RegisterNoInput(() => { });
                keys.ChangeInput();
            }
        }
        
        public void DoResult(bool result) {
            this.result = result;
            if (result == true) this.Hide();
        }
    }
}
