/*
 * Shows one list item per hero from HeroesManager whose client id is positive and tracks which
 * item is selected. OnInit registers profile callbacks so that buying or levelling a hero rebuilds
 * the list, and OnDeinit removes them and drops the owner's callbacks. Clicking an item either
 * opens the unlock offer for a locked hero, when that offer is available, or selects the hero
 * through DoSelectHero. DoSelectHero moves the highlight and reports the hero to the onChange
 * callback set by SetCallbacks.
 */
using System;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser.Components
{
    public class HeroesChooserComponent : ListComponent
    {
        public ButtonComponent closeButton;

        /// <summary>
        /// Set by SetCallbacks and cleared in UnregisterEvents.
        /// </summary>
        private Action onClose;
        private Action<HeroesManager.HeroItem> onChange;
        
        /// <summary>
        /// Index of the highlighted item, or -1 when none is highlighted.
        /// </summary>
        private int previousIndex = -1;

        public override void OnInit()
        {
            base.OnInit();

            this.RegisterEvents();
            
            this.SetInfo(SocialUtils.GetActive().GetLocalProfile());
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);
            
            this.UnregisterEvents();
        }

        public void RegisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            // The one-argument UpdateHeroView passes -1 as selectedId. That matches no hero, since
            // only positive client ids are listed, so a rebuild from these events highlights no
            // item.
            profile.AddCallback(CallbackEventType.HeroBought, this.UpdateHeroView);
            profile.AddCallback(CallbackEventType.HeroLevelChanged, this.UpdateHeroView);

            if (this.closeButton != null)
            {
                this.closeButton.SetCallback(this.DoClose);
            }
        }

        public void UnregisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.RemoveCallback(CallbackEventType.HeroBought, this.UpdateHeroView);
            profile.RemoveCallback(CallbackEventType.HeroLevelChanged, this.UpdateHeroView);

            this.onChange = null;
            this.onClose = null;
        }

        public void SetInfo(IProfile profile)
        {
            this.UpdateHeroView(profile);
        }

        public void SetInfo(IProfile profile, int selectedId)
        {
            this.UpdateHeroView(profile, selectedId);
        }

        public void UpdateHeroView(IProfile profile)
        {
            this.UpdateHeroView(profile, -1);
        }

        public void UpdateHeroView(IProfile profile, int selectedId)
        {
            var heroes = HeroesManager.GetItems(x => x.info.clientId > 0);
            
            this.SetItems<HeroesChooserItemComponent>(heroes.Length, (item, index) =>
            {
                var heroItem = heroes[index];

                // Clears earlier callbacks so that after a rebuild the item holds only the
                // callback set below.
                item.RemoveAllCallbacks();

                // Offer availability is read while the item is built and captured by the click
                // handler, so it does not change until the next rebuild.
                var offerAvailable = OffersManager.IsOfferAvailableByType(OffersManager.WindowType.HeroUnlockNow);

                // A click callback is attached only when SetInfo returns true.
                if (item.SetInfo(profile, heroItem, alwaysOpened: false, offerAvailable) == true)
                {
                    item.SetCallback(() =>
                    {
                        // Records the click and hero in OffersManager.currentInput before any
                        // branch runs.
                        OffersManager.currentInput.clicked = true;
                        OffersManager.currentInput.clickedHero = heroItem.info;

                        var profileHero = profile.GetHeroItem(heroItem.info);

                        if (offerAvailable == true)
                        {
                            // A hero is locked when the profile lacks it or it cannot be played. A
                            // successful offer rebuilds the list with the same selectedId; either
                            // way the click does not select the hero.
                            if (profileHero == null || profileHero.CanPlay() == false)
                            {
                                OffersManager.Activate(OffersManager.WindowType.HeroUnlockNow,
                                    result =>
                                    {
                                        if (result == true)
                                        {
                                            this.UpdateHeroView(profile, selectedId);
                                        }
                                    });
                                
                                return;
                            }
                        }

                        this.DoSelectHero(index, heroItem);
                    });
                }

                // Marks the selection directly without calling DoSelectHero, so onChange does not
                // fire during a rebuild.
                if (heroItem.info.clientId == selectedId)
                {
                    this.previousIndex = index;
                    this.GetItem<HeroesChooserItemComponent>(index).SetSelectedState(true);
                }
            });
        }

        /// <summary>
        /// Relies on ForEach visiting items in the same order as GetItems returns heroes. For
        /// heroes locked, playable, playable, only item 1 is clicked; if none is playable, item 0
        /// is clicked.
        /// </summary>
        public void ClickOnFirstAvailable(IProfile profile)
        {
            var found = false;
            var heroes = HeroesManager.GetItems(x => x.info.clientId > 0);
            this.ForEach<HeroesChooserItemComponent>((item, index) =>
            {
                var heroItem = heroes[index];
            
                var profileHero = profile.GetHeroItem(heroItem.info.clientId);

                if (profileHero != null && profileHero.CanPlay() && found == false)
                {
                    item.Click();
                    
                    found = true;
                }
            });

            if (found == false)
            {
                this.GetItem<HeroesChooserItemComponent>(0).Click();
            }
        }

        /// <summary>
        /// Selecting the already highlighted index does nothing. For example, with previousIndex 2,
        /// clicking item 2 neither changes the highlight nor fires onChange.
        /// </summary>
        public void DoSelectHero(int index, HeroesManager.HeroItem heroItem)
        {
            if (this.previousIndex == index)
            {
                return;
            }

            if (this.previousIndex >= 0)
            {
                this.GetItem<HeroesChooserItemComponent>(this.previousIndex).SetSelectedState(false);
            }
            
            this.GetItem<HeroesChooserItemComponent>(index).SetSelectedState(true);

            this.previousIndex = index;

            if (this.onChange != null) this.onChange(heroItem);
        }

        public void DoClose()
        {
            if (this.onClose != null) this.onClose();
        }

        public void SetCallbacks(Action onClose, Action<HeroesManager.HeroItem> onChange)
        {
            this.onClose = onClose;
            this.onChange = onChange;
        }
    }
}
