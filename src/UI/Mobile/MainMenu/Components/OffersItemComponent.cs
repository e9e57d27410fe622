/*
 * Offer button that connects its linked timer component to one offer by setting the timer's offer
 * id.
 */
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Offers.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components
{
    public class OffersItemComponent : ButtonComponent
    {
        public LinkerComponent timerLinker;
        private OfferTimerComponent timer;
        
        public void SetInfo(IProfileOffer offer)
        {
            // Resolves the timer through its linker before the offer id is assigned.
            this.timerLinker.Get(ref this.timer);
            this.timer.customOfferId = offer.clientId;
        }
    }
}
