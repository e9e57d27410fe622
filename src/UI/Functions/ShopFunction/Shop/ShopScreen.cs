/*
 * Picks the product array by layout each time the window starts showing and builds one button per
 * product. The window stays open across purchases, so several products can be bought in a row.
 * Each purchase result goes to onResult, and closing runs the optional onClose before returning
 * from the function.
 */
namespace MW2.UI.Functions.ShopFunction.Shop {

    using System;
    using MW2.Managers;
    using MW2.ServerApi;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Function window listing the store products of a layout with their prices. A click buys the
    /// product through the store and reports the result; close returns from the function (route 0).
    /// </summary>
    public class ShopScreen : Container {

        private ListComponent list;
        private ButtonComponent closeButton;

        private ShopLayout layout;
        private Action<bool> onResult;
        private Action onClose;

        /// <summary>
        /// Leaves onClose null, so closing only hides the window and returns route 0.
        /// </summary>
        public void OnParametersPass(ShopLayout layout, Action<bool> onResult) {

            this.OnParametersPass(layout, onResult, null);

        }

        public void OnParametersPass(ShopLayout layout, Action<bool> onResult, Action onClose) {

            this.layout = layout;
            this.onResult = onResult;
            this.onClose = onClose;

        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.list);
            this.GetLayoutComponent(out this.closeButton);

            this.closeButton.SetCallback(this.OnClose);
            this.events.backButtonBehaviour.SetCallback(this.OnClose);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // Only the Campaign layout lists campaign products; every other layout lists gem
            // products.
            ProductTO[] products = this.layout == ShopLayout.Campaign ? (ProductTO[])PurchasesManager.GetProductsCampaign() : PurchasesManager.GetProductsGems();
            // A null product array becomes empty, so the list is built with no buttons.
            if (products == null) products = new ProductTO[0];

            this.list.SetItems<ButtonComponent>(products.Length, (button, index) => {

                // Each button's callback captures its own product, so clicks buy the product shown
                // on that button.
                var product = products[index];
                button.SetText(PurchasesManager.GetCost(product));
                button.SetEnabledState(product.enabled);
                button.SetCallback(() => this.OnBuy(product));

            });

        }

        private void OnBuy(ProductTO product) {

            PurchasesManager.Purchase(product, result => {

                // The result is reported once the store's callback runs; the window stays open
                // either way, and a null onResult is skipped.
                if (this.onResult != null) this.onResult(result);

            });

        }

        private void OnClose() {

            this.Hide();
            if (this.onClose != null) this.onClose();
            // onClose runs after the hide and before the function returns on route 0.
            WindowSystem.CallFunction(this, 0);

        }

    }

}
