/*
 * Offer buy button whose price label shows the offer's price for a given key.
 * OfferButtonComponentParameters adds nothing to ButtonComponentParameters.
 */
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferButtonComponent : ButtonComponent
    {
        public OfferPriceComponent offerPriceComponent;

        public void SetInfo(string key)
        {
            this.offerPriceComponent.ApplyValue(key);
        }
    }
    
    public class OfferButtonComponentParameters : ButtonComponentParameters {}
}
