/*
 * Shows the gem products in a list and runs a purchase when the player taps one. The caller learns
 * the outcome through a bool callback. OnParametersPass stores the callback before the screen
 * shows. OnInit looks up the list and close button once, and OnShowBegin wires the close button
 * and refills the list from PurchasesManager.GetProductsGems on every show. A successful purchase
 * and the close button both report through the callback and hide the screen. OnHideEnd drops the
 * callback, so a later show without parameters reports to nobody.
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

namespace MW2.UI.Mobile.ShopBuyGems {
    using ServerApi;
    
    public class ShopBuyGemsScreen : ShopBuyGemsScreenBase {
        
        private ListComponent list;
        
        private ButtonComponent closeButton;
        
        /// <summary>
        /// Set by OnParametersPass and cleared in OnHideEnd. It can be null, so every invoke checks
        /// it first.
        /// </summary>
        private System.Action<bool> callback;
        
        public void OnParametersPass(System.Action<bool> callback) {
            this.callback = callback;
        }
        
        public override void OnHideEnd() {
            base.OnHideEnd();
            this.callback = null;
        }
        
        public override void OnInit() {
            base.OnInit();
            this.GetLayoutComponent<ListComponent>(out this.list, LayoutTag.Tag0);
            this.GetLayoutComponent<ButtonComponent>(out this.closeButton, LayoutTag.Tag4);
        }
        
        public override void OnShowBegin() {
            base.OnShowBegin();
            this.closeButton.SetCallback(new System.Action(this.DoClose));
            ProductGemsTO[] items = PurchasesManager.GetProductsGems();
            // Each row copies its product into a local, so the buy callback bound here still
            // points at that row's item when it is tapped later.
            this.list.SetItems<MW2.UI.Mobile.MainMenu.Components.Shop.ShopGemsItemComponent>(items.Length, (item, index) => {
                ProductGemsTO product = items[index];
                item.SetInfo(product);
                item.SetCallback(() => {
                    this.DoGemsBuy(product);
                });
            });
        }
        
        public void DoGemsBuy(ProductGemsTO product) {
            // In offline mode the flow stops before the loader appears, and the callback is not
            // invoked.
            if (SocialUtils.IsOfflineMode() == true) {
                OfflineManager.instance.ShowNoInternet();
                return;
            }
            WindowSystem.ShowAsyncLoader(() => {
                PurchasesManager.Purchase(product, (result) => {
                    WindowSystem.HideAsyncLoader();
                    // The callback gets every result, true or false. The screen hides only on
                    // success, so after a failed purchase the player can pick another product.
                    if (this.callback != null) this.callback.Invoke(result);
                    if (result == true) {
                        this.Hide();
                    }
                });
            });
        }
        
        public void DoClose() {
            // The close button always reports false before hiding.
            if (this.callback != null) this.callback.Invoke(false);
            this.Hide();
        }
    }
}
