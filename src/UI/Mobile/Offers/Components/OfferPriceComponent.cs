/*
 * Shows the gem price of the window's offer, looked up again in the local profile by the offer's
 * client id.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferPriceComponent : TextComponent
    {
        private OffersContainer offers;
        public bool setPriceOnShow = true;

        public override void OnInit()
        {
            base.OnInit();
            this.offers = this.GetWindow<OffersContainer>();
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            // Clearing setPriceOnShow leaves the price to an explicit ApplyValue(key) call, as
            // OfferButtonComponent makes, so a keyed price isn't overwritten by the default one on
            // show.
            if (setPriceOnShow)
            {
                this.ApplyValue();
            }
        }

        public void ApplyValue(string key = null)
        {
            IProfileOffer offer = this.offers.offer;
            ILocalProfile userInfo = SocialUtils.GetActive().GetLocalProfile(0);
            int gems = userInfo.offers.GetItem(offer.clientId).GetPrice(key);
            this.SetValue(gems);
        }
    }
}
