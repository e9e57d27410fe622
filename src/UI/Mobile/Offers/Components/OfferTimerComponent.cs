/*
 * Shows the seconds left on an offer as a timer, refreshed every frame while visible. Inside an
 * OffersContainer it follows the window's offer; elsewhere it follows the profile offer with
 * customOfferId.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferTimerComponent : TextComponent
    {
        public int customOfferId;
        private OffersContainer offers;

        /// <summary>
        /// Looked up again on each access, so it reflects the profile's current offers.
        /// </summary>
        private IProfileOffer customOffer => SocialUtils.GetActive().GetLocalProfile(0).offers.GetItem(this.customOfferId);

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

        public void LateUpdate()
        {
            if (!IsVisible()) return;
            this.ApplyValue();
        }

        public void ApplyValue()
        {
            IProfileOffer offerData = null;
            if (this.offers != null)
            {
                offerData = this.offers.offer;
            }
            else
            {
                offerData = this.customOffer;
            }
            // When no offer is found the text is left as it was, and a negative seconds value
            // below does the same.
            if (offerData == null) return;
                
            int btnHealthCost = offerData.GetSeconds();
            if (btnHealthCost >= 0)
            {
                this.SetValue(btnHealthCost, TextValueFormat.Timer);
            }
        }
    }
}
