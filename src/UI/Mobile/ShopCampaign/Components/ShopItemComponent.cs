/*
 * Base button for a single shop product. It shows the price, a bought marker and, if present, a
 * sale price with a countdown. SetInfo stores the product and result callback and sets what is
 * visible and enabled. A click runs PurchasesManager.Purchase behind the async loader and hands
 * the result to the callback. While shown, the item registers UpdateSaleTime with PurchasesManager
 * so the countdown keeps refreshing, and it unregisters when hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Plugins.Services;

namespace MW2.UI.Mobile.ShopCampaign.Components {
    using MW2.Managers;
    using MW2.Database;
    using MW2.ServerApi;
    
    public class ShopItemComponent : ButtonComponent {
        
        public WindowComponent bought;
        
        public TextComponent price;
        
        public TextComponent priceSale;
        
        public TextComponent saleTimer;
        
        /// <summary>
        /// Set by SetInfo and read by DoClick and the sale methods, so SetInfo must run before the
        /// item is shown or clicked.
        /// </summary>
        private ProductTO product;
        
        private System.Action<bool> onResult;

        public override void OnShowBegin() {
            base.OnShowBegin();
            PurchasesManager.RegisterSecondsForSale(this.UpdateSaleTime);
        }

        public override void OnHideEnd() {
            base.OnHideEnd();
            PurchasesManager.UnregisterSecondsForSale(this.UpdateSaleTime);
        }

        public void UpdateSale() {
            bool isBought = PurchasesManager.IsPurchased(this.product);
            if (isBought == false) {
                string costSale = PurchasesManager.GetCostSale(this.product);
                if (this.saleTimer != null) {
                    this.priceSale.SetText(costSale);
                    this.priceSale.Show();
                }
            }
            this.UpdateSaleTime();
        }

        public void UpdateSaleTime() {
            int seconds = PurchasesManager.GetSecondsForSale();
            if (this.saleTimer != null) {
                this.saleTimer.SetValue(seconds);
            }
            // When the remaining seconds reach zero or below, the sale price is hidden and only
            // the regular price stays.
            if (seconds <= 0) {
                if (this.priceSale != null) {
                    this.priceSale.Hide();
                }
            }
        }
        
        public virtual void SetInfo(MW2.Database.CampaignMapInfo campaignMapInfo, ProductTO product, bool comingSoon, bool bought, System.Action<bool> onResult) {
            const bool TRUE = true;
            this.onResult = onResult;
            this.product = product;
            this.bought.ShowHide(bought == TRUE);
            // A product that is bought or coming soon hides its price and disables the button. For
            // example, bought false and comingSoon true gives a hidden price, a disabled button
            // and no bought marker.
            this.price.ShowHide(!(bought == TRUE || comingSoon == TRUE));
            this.price.SetText(PurchasesManager.GetCost(product));
            this.SetEnabledState(!(bought == TRUE || comingSoon == TRUE));
            this.SetCallback(this.DoClick);
            // Sale information is drawn only for products not yet bought.
            if (bought == false) this.UpdateSale();
        }
        
        private void DoClick() {
            WindowSystem.ShowAsyncLoader(() => {
                PurchasesManager.Purchase(this.product, (result) => {
                    WindowSystem.HideAsyncLoader();
                    // onResult is invoked without a null check, so SetInfo must have been given a
                    // callback before any click.
                    this.onResult.Invoke(result);
                });
            });
        }
    }
}
