/*
 * Base window for purchase offers. OnParametersPass records the offer's client id and looks up the
 * hero info that the Offer child components read, while the offer itself is fetched from the local
 * profile on each access. OnInit wires the close button to hide the window, and wires either a set
 * of keyed buy buttons or a single buy button to Do. While visible, the window hides itself once
 * the offer is gone or its time runs out, and Do hides it after a successful purchase.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Offers.Components;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Offers
{
    public class OffersContainer : OffersContainerBase
    {
        private int offerId;
        [Serializable]
        public struct DoButton
        {
            public LayoutTag tag;
            public string key;
            private OfferButtonComponent button;

            public void Init(OffersContainer window)
            {
                window.GetLayoutComponent(out this.button, this.tag);
                this.button.SetInfo(this.key);
            }

            public OfferButtonComponent GetButton()
            {
                return this.button;
            }
        }
        public DoButton[] doButtons;
        private OfferButtonComponent doButton;
        private OfferCloseButtonComponent closeButton;

        /// <summary>
        /// Returns null once the profile no longer has an offer with this id, which LateUpdate
        /// treats as expired.
        /// </summary>
        public IProfileOffer offer => SocialUtils.GetActive().GetLocalProfile(0).offers.GetItem(this.offerId);
        public HeroInfo heroInfo { get; private set; }

        public void OnParametersPass(IProfileOffer offer, int heroId)
        {
            this.offerId = offer.clientId;
            this.heroInfo = HeroesManager.GetInfo(heroId);
        }

        public override void OnInit()
        {
            base.OnInit();
            this.GetLayoutComponent(out this.closeButton);
            this.closeButton.SetCallback(this.Minimize);

            // With doButtons configured, each tagged button shows and buys the price for its own
            // key, an empty key meaning the default; otherwise one untagged button buys with no
            // key.
            if (this.doButtons.Length > 0)
            {
                for (var i = 0; i < this.doButtons.Length; i++)
                {
                    var scopeButton = this.doButtons[i];
                    // The key is held in a local so each click handler keeps its own button's key.
                    var key = scopeButton.key;
                    scopeButton.Init(this);
                    scopeButton.GetButton().SetCallback(() => this.Do(!string.IsNullOrEmpty(key) ? key : null));
                }
            }
            else
            {
                this.GetLayoutComponent(out this.doButton);
                this.doButton.SetCallback(() => this.Do(null));
            }
        }

        public void LateUpdate()
        {
            if (!base.IsVisible()) return;
            IProfileOffer offerObject = this.offer;
            if (offerObject == null)
            {
                this.Hide();
                return;
            }
            int endTime = offerObject.GetSeconds();
            if (endTime <= 0)
            {
                this.Hide();
            }
        }

        public void Minimize()
        {
            this.Hide();
        }

        public void Do(string fairKey = null)
        {
            Debug.Log($"Offer::Do() {offer} (key: {fairKey})");
            // The result arrives through the local OnFinished, and a failed result leaves the
            // window open.
            OffersManager.Do(this.offer, fairKey, OnFinished);
            return;

            void OnFinished(bool result)
            {
                Debug.Log($"Offer::Do()'result: {result}");
                if (result) {
                    // Runs before Hide; the hero offer screens override it to open a follow-up
                    // screen.
                    OnOfferSuccess();
                    Hide();
                }
            }
        }
        
        public virtual void OnOfferSuccess()
        {}
    }
}
