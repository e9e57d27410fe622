/*
 * Lays out the campaign shop as one pack item and four episode items, each bound to one product
 * from the array given to SetInfo. Purchases from any item report to OnResult. OnResult passes the
 * result on to the caller's callback and, on success, runs SetInfo again with the stored products,
 * so every item redraws its bought state.
 */
using System;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.ShopCampaign.Components {
    using MW2.Database;
    using MW2.Managers;
    using MW2.ServerApi;

    public class ShopCampaignComponent : WindowComponent {
        
        public ShopItemPackComponent pack;
        
        public ShopItemEpisodeComponent episode1;
        
        public ShopItemEpisodeComponent episode2;
        
        public ShopItemEpisodeComponent episode3;
        
        public ShopItemEpisodeComponent episode4;
        
        private ProductCampaignTO[] products;
        
        private System.Action<bool> callback;
        
        /// <summary>
        /// The pack item is the default selection for console-key navigation.
        /// </summary>
        public IWindowNavigation GetNavigationDefault() {
            return this.pack;
        }
        
        /// <summary>
        /// Needs at least five products: index 0 feeds the pack and indexes 1 to 4 feed the
        /// episodes. Episodes 3 and 4 get comingSoon set to true, so they show disabled and without
        /// a price.
        /// </summary>
        public void SetInfo(ProductCampaignTO[] products, System.Action<bool> callback) {
            this.products = products;
            this.callback = callback;
            ProductCampaignTO product0 = products[0];
            // The pack gets no campaign map info. Only the episodes look one up by groupId.
            this.pack.SetInfo(null, product0, false, PurchasesManager.IsPurchased(product0), this.OnResult);
            ProductCampaignTO product1 = products[1];
            this.episode1.SetInfo(CampaignManager.GetCampaignMapInfoById(product1.groupId), product1, false, PurchasesManager.IsPurchased(product1), this.OnResult);
            ProductCampaignTO product2 = products[2];
            this.episode2.SetInfo(CampaignManager.GetCampaignMapInfoById(product2.groupId), product2, false, PurchasesManager.IsPurchased(product2), this.OnResult);
            ProductCampaignTO product3 = products[3];
            this.episode3.SetInfo(CampaignManager.GetCampaignMapInfoById(product3.groupId), product3, true, PurchasesManager.IsPurchased(product3), this.OnResult);
            ProductCampaignTO product4 = products[4];
            this.episode4.SetInfo(CampaignManager.GetCampaignMapInfoById(product4.groupId), product4, true, PurchasesManager.IsPurchased(product4), this.OnResult);
        }
        
        public override void OnDeinit(System.Action callback) {
            base.OnDeinit(callback);
            this.callback = null;
        }
        
        private void OnResult(bool result) {
            if (this.callback != null) this.callback.Invoke(result);
            if (result == true) this.SetInfo(this.products, this.callback);
        }
    }
}
