/*
 * Content panel of the card popup: a card preview plus two buy buttons, one for a single card and
 * one for a bundle of ShopCardPopupScreen.CARDS_COUNT cards. The buttons are taken from linkers in
 * OnInit, so they can be used only after init. SetDisabled shows the loader and locks both buttons
 * while a purchase runs, and SetEnabled undoes that.
 */
using System;
using UnityEngine;

namespace MW2.UI.Mobile.ShopCardPopup.Components {
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using MW2.Managers.SocialPlatforms;
    using static MW2.Managers.SocialPlatforms.ProfileShop;
    using MW2.UI.Mobile.MainMenu.Components.Shop;
    
    public class CardContentComponent : WindowComponent {
        
        public LinkerComponent buy10CardsLinker;

        /// <summary>
        /// Taken from buy10CardsLinker in OnInit. It stays null until then.
        /// </summary>
        private BuyCardButtonComponent buy10Cards;
        
        public LinkerComponent buyCardLinker;

        private BuyCardButtonComponent buyCard;
        
        public WindowComponent loader;
        
        public ShopCardItemComponent card;
        
        public override void OnInit() {
            base.OnInit();
            this.buy10CardsLinker.Get<BuyCardButtonComponent>(ref this.buy10Cards);
            this.buyCardLinker.Get<BuyCardButtonComponent>(ref this.buyCard);
        }
        
        public void SetDisabled() {
            this.loader.Show();
            this.buy10Cards.SetDisabled();
            this.buyCard.SetDisabled();
        }
        
        public void SetEnabled() {
            this.loader.Hide();
            this.buy10Cards.SetEnabled();
            this.buyCard.SetEnabled();
        }
        
        public void SetInfo(ILocalProfile profile, CardItem data, bool immediately) {
            this.card.SetInfo(profile, data, immediately);
            // The bundle price comes from GetPrice called with the count of 10. It is not computed
            // here as ten single prices.
            int cost10 = data.GetPrice(ShopCardPopupScreen.CARDS_COUNT);
            int cost1 = data.GetPrice();
            this.buy10Cards.SetInfo(ShopCardPopupScreen.CARDS_COUNT, cost10, immediately);
            this.buyCard.SetInfo(1, cost1, immediately);
        }
        
        public void SetCallbacks(System.Action onBuy10Cards, System.Action onBuyCard) {
            this.buy10Cards.SetCallback(onBuy10Cards);
            this.buyCard.SetCallback(onBuyCard);
        }        
    }
}
