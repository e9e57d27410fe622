/*
 * Content panel of the soul popup: a soul item preview, a single-soul buy button and a bulk
 * button. The bulk count is capped by how many souls the hero can still take. The buttons come
 * from linkers in OnInit. SetDisabled locks both buttons and shows the loader unless told not to,
 * and SetEnabled hides the loader and unlocks them.
 */
using System;
using UnityEngine;

namespace MW2.UI.Mobile.ShopSoulPopup.Components {
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using MW2.Managers.SocialPlatforms;
    using MW2.Managers;
    using static MW2.Managers.SocialPlatforms.ProfileShop;
    using MW2.UI.Mobile.MainMenu.Components.Shop;
    using MW2.Database;
    
    public class SoulContentComponent : WindowComponent {
        
        public LinkerComponent buy10CardsLinker;
        
        private BuySoulButtonComponent buy10Cards;

        public LinkerComponent buyCardLinker;

        private BuySoulButtonComponent buyCard;

        public WindowComponent loader;
        
        public ShopSoulItemComponent card;
        
        public override void OnInit() {
            base.OnInit();
            this.buy10CardsLinker.Get<BuySoulButtonComponent>(ref this.buy10Cards);
            this.buyCardLinker.Get<BuySoulButtonComponent>(ref this.buyCard);
        }
        
        /// <summary>
        /// Passing false locks the buttons without showing the loader.
        /// </summary>
        public void SetDisabled(bool showLoader = true) {
            this.loader.ShowHide(showLoader);
            this.buy10Cards.SetDisabled();
            this.buyCard.SetDisabled();
        }
        
        public void SetEnabled() {
            this.loader.Hide();
            this.buy10Cards.SetEnabled();
            this.buyCard.SetEnabled();
        }
        
        public void SetInfo(ILocalProfile profile, SoulItem data, bool immediately) {
            this.card.SetInfo(profile, data, immediately);
            ProfileHero profileHero = profile.GetHeroItem(data.heroId);
            // Room left for the hero, never below zero. Example: soulsMax 50 and souls 46 give max
            // 4, so the bulk count is min(4, SOULS_COUNT) and is priced with GetPrice of that
            // count. With no room left, the bulk button shows x0.
            int max = Mathf.Max(0, profileHero.soulsMax - profileHero.souls);
            int count = Mathf.Min(max, ShopSoulPopupScreen.SOULS_COUNT);
            int cost10 = data.GetPrice(count);
            int cost1 = data.GetPrice();
            this.buy10Cards.SetInfo(count, cost10, immediately);
            this.buyCard.SetInfo(1, cost1, immediately);
        }
        
        public void SetCallbacks(System.Action onBuy10Cards, System.Action onBuyCard) {
            this.buy10Cards.SetCallback(onBuy10Cards);
            this.buyCard.SetCallback(onBuyCard);
        }        
    }
}
