/*
 * The main menu window that keeps a swipeable carousel of tab pages and a tab bar on the same
 * page. The selected tab is stored in a static field, so a menu opened without parameters returns
 * to the last tab. Each tab change also shows or hides an offers list. OnInit wires the two
 * components to each other, and OnShowBegin subscribes to hero events on the profile to keep an
 * upgrade badge current. For profiles in test variant A, OnShowBegin also builds a guided tutorial
 * from chained click waits; some steps call PrepareATest again to move to the next stage.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;
using MW2.Database;
using MW2.UI.Mobile.MainMenu.Components;
using UnityEngine.UI.Windows.Plugins.Services;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.UI.Mobile.MainMenu.Components.Heroes;
using Heroes = MW2.UI.Mobile.MainMenu.Components.Heroes;
using CarouselComponent = MW2.UI.Mobile.MainMenu.Components.CarouselComponent;

namespace MW2.UI.Mobile.MainMenu {

    /// <summary>
    /// The tab index fields below are positions shared by the carousel and the tab bar, so the same
    /// number picks the same page in both.
    /// </summary>
    public class MainMenuScreen : MW2.Menu.Other.MainMenuScreenBase {

        #region ModalWindows API Methods
        /// <summary>
        /// shopIndex is used by MoveToShop and by the offline notice in SaveTab; heroesIndex picks
        /// the tab whose badge UpdateHeroCount sets and the tab the hero-upgrade tutorial clicks.
        /// </summary>
        public int shopIndex = 5;
        public int heroesIndex = 1;
        public int mpTabIndex = 2;
        public int campaignTabIndex = 3;
        public int defaultTabIndex = 2;
        /// <summary>
        /// Shared by every instance, with -1 meaning no tab has been chosen yet; SaveTab writes it
        /// on each change and OnEmptyPass reads it.
        /// </summary>
        public static int currentTabIndex = -1;

        /// <summary>
        /// Only stores the index; the move happens later in OnWindowLayoutComplete, once the
        /// carousel and tabs are laid out.
        /// </summary>
        public void OnParametersPass(int tabIndex) {
            this.tabIndex = tabIndex;
        }

        /// <summary>
        /// Example: on the first show currentTabIndex is -1, so defaultTabIndex 2 is used; after
        /// the user moved to tab 5, showing the menu again without parameters restores tab 5.
        /// </summary>
        public override void OnEmptyPass() {
            // Default parameters
            this.tabIndex = MainMenuScreen.currentTabIndex < 0 ? this.defaultTabIndex : MainMenuScreen.currentTabIndex;
        }

        /// <summary>
        /// The three components must be fetched here, because SaveTab, UpdateHeroCount and
        /// PrepareATest use them with no null check.
        /// </summary>
        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent<CarouselComponent>(out this.carouselComponent);
            this.GetLayoutComponent<TabsComponent>(out this.tabsComponent);
            this.GetLayoutComponent<OffersListComponent>(out this.offersList);

            // A swipe reports to DoChangeTabBySlide, which moves the tab bar, and a tab tap
            // reports to DoChangeTabByTab, which moves the carousel; each handler moves only the
            // other component.
            this.carouselComponent.SetCallback(this.DoChangeTabBySlide);
            this.tabsComponent.Init(this.DoChangeTabByTab);
        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // Subscribing first and then refreshing once makes the badge correct right away, even
            // if no hero event arrives while the menu is shown.
            this.RegisterEvents();
            this.UpdateHeroCount(SocialUtils.GetActive().GetLocalProfile());
            PlayerPrefs.Save();
            SocialUtils.GetActive().GetLocalProfileForEdit().SetState(UnityEngine.SocialPlatforms.UserState.Online);

            // Runs on every show, so the guided step is rebuilt from the profile's current
            // progress each time the menu returns.
            this.PrepareATest();
        }

        public override void OnHideBegin() {

            base.OnHideBegin();
            // Pairs with RegisterEvents, so each show adds the three callbacks and each hide
            // removes them again.
            this.UnregisterEvents();
        }

        public override void OnShowEnd() {

            base.OnShowEnd();

            // Cargo drops, news and offer activation wait until the show animation has finished.
            this.ShowDrops();
            this.ShowNewNews();

            OffersManager.TryToActivateAllOffers();
        }

        public override void OnBackButtonAction() {

            base.OnBackButtonAction();

            // The back button asks for confirmation first; only Button1 quits the application, and
            // any other result leaves the menu open.
            WindowSystem.Show<UI.Mobile.RequestPopup.RequestPopupScreen>((screen) => {
                screen.OnParametersPass(
                    UI.Mobile.RequestPopup.RequestPopupScreen.Buttons.Button1 | UI.Mobile.RequestPopup.RequestPopupScreen.Buttons.Button2,
                    this.keyQuitHeader, this.keyQuitText,
                    this.keyQuitButtonYes, this.keyQuitButtonNo,
                    (result) => {
                        if (result == UI.Mobile.RequestPopup.RequestPopupScreen.Buttons.Button1) {
                            Application.Quit();
                        }
                    }
                );
            });
        }

        public override void OnManualEvent<T>(T data) {

            base.OnManualEvent<T>(data);
            
            // Only offline-mode change events are forwarded here; other manual event data is
            // handled by the base class alone.
            if (data is Managers.SocialPlatforms.IOfflineModeChanged) this.OnOfflineModeChanged((data as Managers.SocialPlatforms.IOfflineModeChanged).offlineMode);
        }

        public void OnOfflineModeChanged(Boolean offlineMode) {}

        public LocalizationKey keyQuitHeader;
        public LocalizationKey keyQuitText;
        public LocalizationKey keyQuitButtonYes;
        public LocalizationKey keyQuitButtonNo;

        public OffersListComponent offersList;
        public CarouselComponent carouselComponent;
        private TabsComponent tabsComponent;
        /// <summary>
        /// Tab indexes in which SaveTab hides the offers list.
        /// </summary>
        public Int32[] hideOffersInTabs;
        public Int32 tabIndex;
        /// <summary>
        /// Invoked by SaveTab with the new index on every tab change, whether it came from a swipe,
        /// a tap or MoveTo.
        /// </summary>
        public Action<Int32> onTabChanged;
        #endregion

        #region Base Methods
        private static float lastReconnectTimestamp = 0;

        /// <summary>
        /// All three hero events go to UpdateHeroCount, because buying a hero, changing its level
        /// or changing its cards can each alter the number of upgradable heroes.
        /// </summary>
        public void RegisterEvents() {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.AddCallback(Managers.SocialPlatforms.CallbackEventType.HeroBought, this.UpdateHeroCount);
            profile.AddCallback(Managers.SocialPlatforms.CallbackEventType.HeroLevelChanged, this.UpdateHeroCount);
            profile.AddCallback(Managers.SocialPlatforms.CallbackEventType.HeroCardsChanged, this.UpdateHeroCount);
        }

        public void UnregisterEvents() {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.RemoveCallback(Managers.SocialPlatforms.CallbackEventType.HeroBought, this.UpdateHeroCount);
            profile.RemoveCallback(Managers.SocialPlatforms.CallbackEventType.HeroLevelChanged, this.UpdateHeroCount);
            profile.RemoveCallback(Managers.SocialPlatforms.CallbackEventType.HeroCardsChanged, this.UpdateHeroCount);
        }

        public override void OnWindowLayoutComplete() {
            base.OnWindowLayoutComplete();

            // Jumps without animation to the tab chosen in OnParametersPass or OnEmptyPass;
            // through MoveTo this also runs SaveTab, so the offers list visibility matches the
            // starting tab.
            this.MoveTo(this.tabIndex, immediately: true);

            // Applies the offline state once at layout, because OnManualEvent only reports later
            // changes.
            this.OnOfflineModeChanged(SocialUtils.IsOfflineMode());
        }
        #endregion

        /// <summary>
        /// Static, so the campaign tutorial starts at most once for as long as this field lives, no
        /// matter how many times the menu is shown.
        /// </summary>
        private static Boolean firstCampaignMissionTutorialPlayed;

        /// <summary>
        /// Checks which of the three first maps and the first campaign map are completed at any
        /// complexity, then queues the click chain for the current stage. Each
        /// WaitForClickOnElement callback registers the next wait, and waitId numbers the steps.
        /// </summary>
        private void PrepareATest() {
            {
                var profile = SocialUtils.GetActive().GetLocalProfile();
                if (profile.testVariant == MW2.User.TestVariant.A) {
                    // Indexes 0 to 2 are read below, so GetFirstMaps must return at least three
                    // ids.
                    int[] mapIds = FirstStartManager.GetFirstMaps();
                    var campaign = CampaignManager.GetCampaignMapInfoById(FirstStartManager.GetGroupId());
                    var map = MapsManager.instance.GetMap(mapIds[0]);
                    Boolean hasCompleted1 = CampaignManager.IsCompleted(campaign, map, AIComplexity.Any);
                    map = MapsManager.instance.GetMap(mapIds[1]);
                    Boolean hasCompleted2 = CampaignManager.IsCompleted(campaign, map, AIComplexity.Any);
                    map = MapsManager.instance.GetMap(mapIds[2]);
                    Boolean hasCompleted3 = CampaignManager.IsCompleted(campaign, map, AIComplexity.Any);
                    map = MapsManager.instance.GetMap(FirstStartManager.GetFirstCampaignMapId());
                    Boolean hasCompletedFirstCampaignMap = CampaignManager.IsCompleted(campaign, map, AIComplexity.Any);
                    var ratingTab = this.carouselComponent.FindItem<MpRatingComponent>();
                    var heroesTab = this.carouselComponent.FindItem<Heroes.HeroesComponent>();
                    var campaignTab = this.carouselComponent.FindItem<Components.Campaign.CampaignComponent>();

                    WindowSystemInput.RegisterWindowsWaitingForClicks(
                        typeof(Craft.StartChest.StartChestScreen),
                        typeof(Craft.OpenChest.OpenChestScreen),
                        typeof(UI.Mobile.MainMenu.MainMenuScreen),
                        typeof(Craft.Craft.CraftScreen),
                        typeof(Campaign.Campaign.CampaignScreen),
                        typeof(Campaign.CampaignMapInfo.CampaignMapInfoScreen)
                    );

                    // The campaign tutorial needs at least this many defeats in the profile stats
                    // before it starts.
                    var defeatsCount = GameDataSystem.Get("Tutorial|GoToCampaign|DefeatsCount");

                    // Campaign stage: all three first maps are done, the first campaign map is
                    // not, and there are enough defeats. The chain is campaign tab (13), first
                    // campaign item (14), the first campaign map point once CampaignScreen opens
                    // (15), then the go button (16).
                    if (hasCompleted1) {
                        if (hasCompleted2) {
                            if (hasCompleted3 == true && hasCompletedFirstCampaignMap == false && profile.stat.defeatCount >= defeatsCount && MainMenuScreen.firstCampaignMissionTutorialPlayed == false) {
                                MainMenuScreen.firstCampaignMissionTutorialPlayed = true;
                                var button = this.tabsComponent.items[this.campaignTabIndex].GetButton();
                                WindowSystemInput.WaitForClickOnElement(button, () => {
                                    // Click to item
                                    var campaignComponentItem = campaignTab.items[0].item;
                                    WindowSystemInput.WaitForClickOnElement(campaignComponentItem, () => {
                                        // Click to map compoent
                                        Action<WindowBase> onOpened = null;
                                        // The handler keeps a reference to itself so it can
                                        // unsubscribe, but it only does so when a CampaignScreen
                                        // opens; any other window that opens is ignored and the
                                        // handler stays subscribed.
                                        onOpened = (w) => {
                                            if (w is Campaign.Campaign.CampaignScreen) {
                                                var window = w as Campaign.Campaign.CampaignScreen;
                                                // Map scrolling is turned off so the highlighted
                                                // point stays in place while the tutorial waits for
                                                // the click on it.
                                                window.map.scrollRect.enabled = false;
                                                var point = window.map.points.FirstOrDefault(x => x.map.mapId == FirstStartManager.GetFirstCampaignMapId());
                                                WindowSystemInput.WaitForClickOnElement(point.button, () => {
                                                    // Click on button on map components
                                                    var campaignMapInfoWindow = WindowSystem.FindOpened<Campaign.CampaignMapInfo.CampaignMapInfoScreen>();
                                                    // The complexity buttons are passed along with the
                                                    // go button; the chain ends with the reset when step
                                                    // 16 completes.
                                                    WindowSystemInput.WaitForClickOnElement(campaignMapInfoWindow.goButton, campaignMapInfoWindow.complexityComponent.items.Select(x => x.GetButton()).ToList(), () => {
                                                        // Completed, start the game!
                                                        WindowSystemInput.ResetWindowsWaitingForClicks();
                                                    }, waitId: 16);
                                                }, waitId: 15);
                                                WindowSystem.onWindowOpened -= onOpened;
                                            }
                                        };
                                        WindowSystem.onWindowOpened += onOpened;
                                    }, waitId: 14);
                                }, waitId: 13);
                            }
                        }
                    }

                    // Second stage: the first map is done and the second is not. Profile chest
                    // slot 1 corresponds to UI slot index 0. If that chest is neither started nor
                    // ready, the user is led to start it, and PrepareATest runs again when the
                    // start screen hides; otherwise the user is led to the battle button.
                    if (hasCompleted1 && hasCompleted2 == false) {
                        var chest1 = SocialUtils.GetActive().GetLocalProfile().chests.GetSlotChest(1);
                        if (chest1 != null && chest1.started == false && chest1.ready == false) {
                            var chest1Slot = ratingTab.chests.slots[0];
                            WindowSystemInput.WaitForClickOnElement(chest1Slot, () => {
                                var chest1StartCraftScreen = WindowSystem.FindOpened<Craft.StartChest.StartChestScreen>();
                                chest1StartCraftScreen.events.RegisterOnce(WindowEventType.OnHideEnd, this.PrepareATest);
                                WindowSystemInput.WaitForClickOnElement(chest1StartCraftScreen.openButton, () => {
                                    // done, need to wait
                                }, waitId: 2);
                            }, waitId: 1);
                        } else {
                            WindowSystemInput.WaitForClickOnElement(ratingTab.goBattleButton, () => {
                                WindowSystemInput.ResetWindowsWaitingForClicks();
                            }, waitId: 3);
                        }
                    }

                    // Third stage: maps one and two are done and map three is not. The checks run
                    // in order: open the ready chest 1, start chest 2 with gems, go to battle if
                    // hero 1 is still level 1, or else upgrade a hero.
                    if (hasCompleted1 == true) {
                        if (hasCompleted2 == true && hasCompleted3 == false) {
                            var chest1 = SocialUtils.GetActive().GetLocalProfile().chests.GetSlotChest(1);
                            var chest2 = SocialUtils.GetActive().GetLocalProfile().chests.GetSlotChest(2);
                            if (chest1 != null && chest1.ready == true) {
                                var chest1Slot = ratingTab.chests.slots[0];
                                WindowSystemInput.WaitForClickOnElement(chest1Slot, () => {
                                    var chest1OpenCraftScreen = WindowSystem.FindOpened<Craft.OpenChest.OpenChestScreen>();
                                    chest1OpenCraftScreen.events.RegisterOnce(WindowEventType.OnHideEnd, this.PrepareATest);
                                }, waitId: 4);
                            } else if (chest2 != null) {
                                var chest2Slot = ratingTab.chests.slots[1];
                                WindowSystemInput.WaitForClickOnElement(chest2Slot, () => {
                                    var chest2StartCraftScreen = WindowSystem.FindOpened<Craft.StartChest.StartChestScreen>();
                                    // The open screen is looked up only after the start screen has
                                    // hidden, and PrepareATest runs again once the open screen
                                    // hides as well.
                                    chest2StartCraftScreen.events.RegisterOnce(WindowEventType.OnHideEnd, () => {
                                        var chest2OpenCraftScreen = WindowSystem.FindOpened<Craft.OpenChest.OpenChestScreen>();
                                        chest2OpenCraftScreen.events.RegisterOnce(WindowEventType.OnHideEnd, this.PrepareATest);
                                    });
                                    WindowSystemInput.WaitForClickOnElement(chest2StartCraftScreen.openButtonByGems, () => {
                                        // need wait
                                    }, waitId: 6);
                                }, waitId: 5);
                            } else if (SocialUtils.GetActive().GetLocalProfile().heroClientId == 1 && SocialUtils.GetActive().GetLocalProfile().GetHeroItem().level == 1) {
                                // no need to improve hero. Let us start a battle!
                                var mainMenu = WindowSystem.FindOpened<MainMenuScreen>();
                                // Removes itself on its first call, so the battle-button wait is
                                // registered once. It runs immediately if the menu is already
                                // active, and otherwise waits for the menu's next activation.
                                UnityEngine.Events.UnityAction onWindowActive = null;
                                onWindowActive = () => {
                                    mainMenu.events.onEveryInstance.onWindowActive.RemoveListener(onWindowActive);
                                    WindowSystemInput.WaitForClickOnElement(ratingTab.goBattleButton, () => {
                                        WindowSystemInput.ResetWindowsWaitingForClicks();
                                    }, waitId: 12);
                                };
                                if (mainMenu.GetActiveState() == ActiveState.Active) {
                                    onWindowActive();
                                } else mainMenu.events.onEveryInstance.onWindowActive.AddListener(onWindowActive);
                            } else {
                                // Hero upgrade chain: heroes tab (7), first hero (8), craft button
                                // with the craft tab buttons (9), back (10), multiplayer tab (11).
                                // After the last step PrepareATest is called again to pick the
                                // next stage.
                                var button = this.tabsComponent.items[this.heroesIndex].GetButton();
                                WindowSystemInput.WaitForClickOnElement(button, delegate () {
                                    var hero = heroesTab.list.GetItem<HeroItemComponent>(0);
                                    WindowSystemInput.WaitForClickOnElement(hero, delegate () {
                                        var screen = WindowSystem.FindOpened<Craft.Craft.CraftScreen>();
                                        WindowSystemInput.WaitForClickOnElement(screen.craftButton, screen.craftComponent.tabs.items.Select(x => x.button).ToList(), delegate () {
                                            WindowSystemInput.WaitForClickOnElement(screen.backButton, () => {
                                                button = this.tabsComponent.items[this.mpTabIndex].GetButton();
                                                WindowSystemInput.WaitForClickOnElement(button, () => {
                                                    this.PrepareATest();
                                                }, waitId: 11);
                                            }, waitId: 10);
                                        }, waitId: 9);
                                    }, waitId: 8);
                                }, waitId: 7);
                            }
                        }
                    }

                    // While any click wait is pending, swiping is locked so the user cannot leave
                    // the highlighted page; with no wait pending, swiping is enabled again and the
                    // registered windows are cleared.
                    if (WindowSystemInput.HasWaitForClickOnElement() == true) {
                        this.carouselComponent.draggable = false;
                        this.carouselComponent.scrollable = false;
                    } else {
                        this.carouselComponent.draggable = true;
                        this.carouselComponent.scrollable = true;
                        WindowSystemInput.ResetWindowsWaitingForClicks();
                    }
                }
            }
        }

        #region ILocalProfile Callbacks Implementation
        /// <summary>
        /// Sets the heroes tab badge to the number of heroes that currently have an upgrade
        /// available.
        /// </summary>
        public void UpdateHeroCount(Managers.SocialPlatforms.IProfile profile) {
            var heroCount = profile.GetHeroesUpgradeAvailableCount();
            this.tabsComponent.SetCount(this.heroesIndex, heroCount);
        }
        #endregion

        #region TabsComponent & CarouselComponent Callbacks Implementation
        /// <summary>
        /// A tap has already moved the tab bar, so only the carousel needs to follow.
        /// </summary>
        private void DoChangeTabByTab(Int32 tabIndex) {
            
            this.SaveTab(tabIndex);
            this.carouselComponent.MoveTo(tabIndex);
        }

        /// <summary>
        /// A swipe has already moved the carousel, so only the tab bar needs to follow.
        /// </summary>
        private void DoChangeTabBySlide(Int32 tabIndex) {
            
            this.SaveTab(tabIndex);
            this.tabsComponent.MoveTo(tabIndex);
        }

        /// <summary>
        /// Assigning null drops every earlier onItemSelected subscriber, so only this request's
        /// handler remains. That handler fires once, when the carousel reports the requested index,
        /// and unwraps a LinkerComponent before passing the page to onSelected. SaveTab then runs
        /// before both components move.
        /// </summary>
        public void MoveTo(Int32 tabIndex, Boolean immediately, Action<WindowComponent> onSelected = null) {
            this.carouselComponent.onItemSelected = null;
            Action<Int32, WindowComponent> onSelectedInternal = null;
            onSelectedInternal = (index, comp) => {
                if (index == tabIndex) {
                    this.carouselComponent.onItemSelected -= onSelectedInternal;
                    if (comp is LinkerComponent) comp = (comp as LinkerComponent).Get<WindowComponent>();
                    if (onSelected != null) onSelected(comp);
                }
            };
            this.carouselComponent.onItemSelected += onSelectedInternal;

            this.SaveTab(tabIndex);

            this.carouselComponent.MoveTo(tabIndex, immediately);
            this.tabsComponent.MoveTo(tabIndex, immediately);
        }

        public void MoveToDefault() {
            // Used as a reset, so the jump is immediate.
            this.MoveTo(this.defaultTabIndex, immediately: true);
        }

        public void MoveToShop(Action<WindowComponent> onSelected = null) {
            // Animates to the shop page; onSelected receives the shop's page component once the
            // carousel reaches it.
            this.MoveTo(this.shopIndex, immediately: false, onSelected: onSelected);
        }

        /// <summary>
        /// Example: with hideOffersInTabs holding 5 and shopIndex 5, moving to tab 5 hides the
        /// offers list, and in offline mode it also shows the no-internet notice with 3f. Moving to
        /// any other tab shows the list.
        /// </summary>
        private void SaveTab(Int32 tabIndex) {
            
            MainMenuScreen.currentTabIndex = tabIndex;
            this.offersList.ShowHide(!this.hideOffersInTabs.Contains(tabIndex));

            if (OfflineManager.IsOfflineMode() == true) {
                if (tabIndex == this.shopIndex) {
                    // no offers in offline
                    OfflineManager.instance.ShowNoInternet(3f);
                }
            }
            
            if (this.onTabChanged != null) this.onTabChanged(tabIndex);
        }
        #endregion

        #region Some Screens
        /// <summary>
        /// The seenIndex value for which the news screen was last opened by this instance; it
        /// starts at 0.
        /// </summary>
        private Int32 newShownIndex;
        public void ShowNewNews() {

            if (OfflineManager.IsOfflineMode()) return;

            // Show new news
            {
                // Example: seenIndex 4 with newShownIndex 0 opens the news screen and stores 4; a
                // later show with the same seenIndex 4 does not open it again.
                Int32 neverShownIndex = NewsManager.GetFirst().seenIndex;
                if (NewsManager.HasNew() && neverShownIndex != this.newShownIndex) {
                    this.newShownIndex = neverShownIndex;

                    WindowSystem.Show<UI.Mobile.NewNews.NewNewsScreen>();
                }
            }
        }

        /// <summary>
        /// Cargo display is left entirely to CraftManager and, unlike ShowNewNews, is not skipped
        /// in offline mode.
        /// </summary>
        public void ShowDrops() {
            
            // Show crafts
            CraftManager.ShowCargoes();
        }
        #endregion
    }

}
