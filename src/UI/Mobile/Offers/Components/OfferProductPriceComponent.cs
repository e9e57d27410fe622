/*
 * Shows a store price for the offer's product, scaled by factor, while keeping the store's
 * currency formatting around the number.
 */
using System.Text.RegularExpressions;
using MW2.Managers;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferProductPriceComponent : TextComponent
    {
        private OffersContainer offers;
        public string productId;
        public float factor = 1;

        public override void OnInit()
        {
            base.OnInit();
            this.offers = this.GetWindow<OffersContainer>();
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            this.ApplyValue();
        }

        public void ApplyValue()
        {
            // A productId set on the component overrides the product tied to the offer.
            string productId = string.IsNullOrEmpty(this.productId) ? PurchasesManager.GetOffer(offers.offer.clientId).id : this.productId;
            string cost = PurchasesManager.GetCost(new ProductTO() {id = productId});
            decimal costDecimal = PurchasesManager.GetCostDecimal(new ProductTO() {id = productId});
            costDecimal *= (decimal)factor;
            // When both separators appear, the comma is treated as a thousands separator and
            // removed: "$1,299.99" becomes "$1299.99".
            if (cost.Contains(",") && cost.Contains("."))
            {
                cost = cost.Replace(",", string.Empty);
            }
            // Each numeric run is replaced by the scaled decimal; with factor 2 and a decimal cost
            // of 1299.99, "$1299.99" becomes "$2599.98".
            string replaced = new Regex(@"(\d[\d\s]*[,\.]?\d*)").Replace(cost, match => costDecimal.ToString());
            Debug.Log($"OfferProductPrice: {productId}, {costDecimal}, {cost} = {replaced}");
            this.SetText(replaced);
        }
    }
}
