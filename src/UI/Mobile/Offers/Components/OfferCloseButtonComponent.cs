/*
 * Close button that finds its OffersContainer window on init and, when clicked, runs that window's
 * Do with no key.
 */
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferCloseButtonComponent : ButtonComponent
    {
        private OffersContainer offers;

        public override void OnInit()
        {
            base.OnInit();
            this.offers = this.GetWindow<OffersContainer>();
            this.SetCallback(this.Do);
        }

        public void Do()
        {
            this.offers.Do(null);
        }
    }
}
