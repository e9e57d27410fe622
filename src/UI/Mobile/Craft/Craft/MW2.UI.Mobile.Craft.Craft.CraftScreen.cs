/*
 * Drives the craft screen for the single hero passed in before showing. OnInit looks up the layout
 * components and wires the back and shop buttons. OnShowBegin may start a hero-upgrade offer,
 * refreshes everything and subscribes SetInfo to the local profile's level, charge, souls and
 * resource events; OnHideBegin removes those subscriptions. SetInfo recomputes gold cost and
 * experience from the hero's level, fills the craft panel and craft button, and switches between a
 * souls view at level 0 and a cards view otherwise. DoCraft checks the online state and the gold,
 * sends the player to the gold shop if short, and otherwise upgrades the hero behind a loader.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.UI.Mobile.ShopBuyGold;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using System;
using MW2.UI.Mobile.Craft.Craft.Components;

namespace MW2.UI.Mobile.Craft.Craft {
    public class CraftScreen : CraftScreenBase {

        public LocalizationKey keyButtonUpgrade;
        public LocalizationKey keyButtonBuy;
        public LocalizationKey keyTextCards;
        public LocalizationKey keyTextSouls;

        [NonSerialized]
        public ButtonComponent backButton;
        private ShopButtonComponent resourcesButton;
        [NonSerialized]
        public CraftComponent craftComponent;
        [NonSerialized]
        public CostButtonComponent craftButton;
        [NonSerialized]
        public SoulsComponent souls;

        private TextComponent text;
        private CardsComponent cards;

        private HeroViewComponent heroView;

        /// <summary>
        /// Set through OnParametersPass. OnShowBegin and SetInfo dereference it, so it must be set
        /// before the screen shows.
        /// </summary>
        public ProfileHero profileHero;

        public void OnParametersPass(ProfileHero profileHero) {
            this.profileHero = profileHero;
        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent<ButtonComponent>(out this.backButton, LayoutTag.DEFAULT);
            this.backButton.SetCallback(() => this.events.backButtonBehaviour.Call());
            this.GetLayoutComponent(out this.craftButton);
            this.GetLayoutComponent(out this.resourcesButton);
            this.GetLayoutComponent(out this.craftComponent);
            this.GetLayoutComponent(out this.heroView);
            this.GetLayoutComponent(out this.text);
            this.GetLayoutComponent(out this.cards);
            this.GetLayoutComponent(out this.souls);

            // These start hidden; SetInfo decides from the hero's level whether they appear.
            this.text.showOnStart = false;
            this.craftButton.showOnStart = false;
            this.souls.showOnStart = false;
            this.resourcesButton.immediately = true;
            this.resourcesButton.SetCallback(this.DoOpenShop);
        }

        public override void OnShowBegin() {
            base.OnShowBegin();

            // The offer is given the hero through the static OffersManager.currentInput, and a
            // true result refreshes the screen again.
            var isAvailable = OffersManager.IsOfferAvailableByType(OffersManager.WindowType.HeroUpgradeNow);
            if (isAvailable == true) {
                OffersManager.currentInput.clicked = true;
                OffersManager.currentInput.clickedHero = this.profileHero.info;
                OffersManager.Activate(OffersManager.WindowType.HeroUpgradeNow, (result) => {
                    if (result == true) {
                        this.UpdateAll();
                    }
                });
            }

            // Runs whether or not an offer was started, so the screen is filled straight away.
            this.UpdateAll();
            // Subscribed here and removed in OnHideBegin, so the same method references are added
            // and removed in pairs.
            this.RegisterEvents();
        }

        public override void OnHideBegin() {
            base.OnHideBegin();

            this.UnregisterEvents();
        }

        public void RegisterEvents() {

            // The local profile is looked up again both here and in UnregisterEvents, and both
            // must return the same profile for the removal to match.
            var myProfile = SocialUtils.GetActive().GetLocalProfile();
            myProfile.AddCallback(CallbackEventType.HeroLevelChanged, this.SetInfo);
            myProfile.AddCallback(CallbackEventType.HeroChargeChanged, this.SetInfo);
            myProfile.AddCallback(CallbackEventType.HeroSoulsChanged, this.SetInfo);
            myProfile.AddCallback(CallbackEventType.ResourcesChanged, this.SetInfo);

        }

        public void UnregisterEvents() {

            var myProfile = SocialUtils.GetActive().GetLocalProfile();
            myProfile.RemoveCallback(CallbackEventType.HeroLevelChanged, this.SetInfo);
            myProfile.RemoveCallback(CallbackEventType.HeroChargeChanged, this.SetInfo);
            myProfile.RemoveCallback(CallbackEventType.HeroSoulsChanged, this.SetInfo);
            myProfile.RemoveCallback(CallbackEventType.ResourcesChanged, this.SetInfo);

        }

        public void UpdateAll() {
            this.SetInfo(SocialUtils.GetActive().GetLocalProfile());
        }

        public void SetInfo(IProfile profile) {

            // Null when the profile is not an ILocalProfile. It is used only for the cards view
            // and the craft callback.
            var myProfile = profile as ILocalProfile;

            // Cost and experience come from the current level and are captured by the craft
            // callback. A level change therefore needs another SetInfo, which the HeroLevelChanged
            // subscription provides.
            var craftGoldCost = CraftManager.GetGoldCost(this.profileHero.level);
            var craftExpReceive = CraftManager.GetExp(this.profileHero.level);
            this.heroView.SetInfo(this.profileHero.info, null);

            this.craftComponent.SetInfo(profile, this.profileHero);
            this.craftButton.SetInfo(craftGoldCost);
            this.craftButton.SetText(this.profileHero.level <= 0 ? this.keyButtonBuy : this.keyButtonUpgrade);
            this.craftButton.SetCallback(() => {
                this.DoCraft(myProfile as LocalProfile, craftExpReceive, craftGoldCost);
            });
            this.craftButton.SetEnabledState(this.profileHero.IsUpgradeAvailable() == true);

            // Level 0 shows the souls progress and hides the cards, the text and the craft button.
            // Any other level shows the cards with the cards caption, and shows the craft button
            // only when the gold cost is zero or more.
            if (this.profileHero.level == 0) {
                this.souls.Show();
                this.cards.Hide();
                this.souls.SetInfo(this.profileHero);
                this.text.Hide();
                this.craftButton.Hide();
            } else {
                this.cards.Show();
                this.souls.Hide();
                this.cards.SetInfo(myProfile, this.profileHero);
                this.text.SetText(this.keyTextCards);
                this.text.Show();
                this.craftButton.ShowHide(craftGoldCost >= 0);
            }
        }

        public void DoOpenShop() {
            // Hides this screen, then asks the open main menu to move to its shop.
            this.Hide();

            var mainMenu = WindowSystem.FindOpened<MainMenuScreen>();
            mainMenu.MoveToShop();
        }

        public void DoCraft(LocalProfile myProfile, int craftExpReceive, int craftGoldCost) {
            // When offline, only the no-internet notice is shown and nothing is spent.
            if (SocialUtils.IsOfflineMode() == true) {
                OfflineManager.instance.ShowNoInternet(1f);
            } else {
                // When short of gold, the gold-buying screen is asked for the missing amount; for
                // example, a cost of 500 with 320 gold asks for 180. On change it calls DoCraft
                // again with the same arguments, so the gold check repeats.
                if (myProfile.resources.gold < craftGoldCost) {
                    //need more gold
                    WindowSystem.Show<ShopBuyGoldScreen>((x) => {
                        x.OnParametersPass(craftGoldCost - myProfile.resources.gold, gotoShopIfNoGems: true, onChanged: () => {
                            this.DoCraft(myProfile, craftExpReceive, craftGoldCost);
                        });
                    });
                } else {
                    WindowSystem.ShowAsyncLoader(() => {
                        HeroesManager.UpgradeHero(this.profileHero, (result) => {

                            // The loader is hidden on both outcomes; only success refreshes the
                            // screen.
                            WindowSystem.HideAsyncLoader();

                            if (result == true) {
                                this.UpdateAll();
                            }

                        });
                    });
                }
            }
        }

    }
}
