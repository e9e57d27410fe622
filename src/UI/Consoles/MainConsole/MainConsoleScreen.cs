/*
 * Drives the main console menu screen. OnInit looks up the menu and side buttons by layout tag and
 * wires their click handlers. Through SetupBackground it also wires hover handlers that switch the
 * background scene. Each time the screen shows, OnShowBegin fetches the background, marks the
 * local profile online and rebuilds the console key bindings, and OnShowEnd shows cargoes.
 * OnWindowInactive stores the selected navigation in lastNav, so GetNavigation can return to it on
 * the next show instead of the main menu default. Button callbacks hand off to flow transitions
 * for campaign, multiplayer, profile, replays, library and settings, or quit the application.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.UI.Consoles.Background;
using MW2.UI.Consoles.MainConsole.Components;
using MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection;
using MW2.UI.Menu;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Utilities;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Consoles.MainConsole
{

    public class MainConsoleScreen : MainConsoleScreenBase, IConsoleSelector
    {
        
        /// <summary>
        /// Found with LayoutTag.None, while the side buttons below each use their own tag, Tag4
        /// through Tag9.
        /// </summary>
        private MainMenuComponent mainMenu;
        private ButtonComponent profileButton;
        private ButtonComponent replaysButton;
        private ButtonComponent libraryButton;
        private ButtonComponent settingsButton;
        private ButtonComponent discordButton;
        private ButtonComponent quitButton;

        private BackgroundScreen background;

        public override void OnInit()
        {
            
            base.OnInit();

            this.GetLayoutComponent(out this.mainMenu, LayoutTag.None);
            this.GetLayoutComponent(out this.profileButton, LayoutTag.Tag4);
            this.GetLayoutComponent(out this.replaysButton, LayoutTag.Tag5);
            this.GetLayoutComponent(out this.libraryButton, LayoutTag.Tag6);
            this.GetLayoutComponent(out this.settingsButton, LayoutTag.Tag7);
            this.GetLayoutComponent(out this.quitButton, LayoutTag.Tag8);
            this.GetLayoutComponent(out this.discordButton, LayoutTag.Tag9);

            // The profile, replays, library and settings buttons are used without a null check, so
            // their tagged components must exist in the layout; quit and Discord may be absent and
            // are checked before use.
            this.profileButton.SetCallback(this.DoProfile);
            this.replaysButton.SetCallback(this.DoReplays);
            this.libraryButton.SetCallback(this.DoLibrary);
            this.settingsButton.SetCallback(this.DoSettings);
            if (this.quitButton != null)
                this.quitButton.SetCallback(this.DoQuit);

            if (discordButton != null) discordButton.SetCallback(DoDiscord);

            // The menu receives three handlers; the multiplayer mode, or the player count and map
            // mode, passed back to them is decided inside MainMenuComponent.
            this.mainMenu.SetInfo(DoCampaign, this.DoMultiplayer, this.DoLocalMultiplayer);

            if (this.quitButton != null)
                this.quitButton.showOnStart = false;
            
            // Hover handlers are registered once here, but they read the background field only
            // when a hover fires, so they use whatever OnShowBegin last assigned.
            this.SetupBackground();
            
        }

        public override void OnShowBegin()
        {
            
            base.OnShowBegin();
            
            this.background = this.FlowBackground();

            // Persists any pending preference changes whenever the main menu appears.
            PlayerPrefs.Save();

            SocialUtils.GetActive().GetLocalProfileForEdit().SetState(UserState.Online);
            
            var keys = this.GetModule<ConsoleKeys>();
            if (keys != null)
            {
                
                // Bindings are cleared first so repeated shows do not stack selectors or actions
                // from earlier visits.
                keys.Clear();
                keys.AddAction(null);

                keys.RegisterInput(() =>
                {
                    
                    // When input is active, the selector starts at the navigation kept from the
                    // last time this window went inactive, or at the menu default if none was
                    // kept.
                    keys.AddSelector(this.GetNavigation());

                });

                keys.RegisterNoInput(() =>
                {

                });

                keys.ChangeInput();
                
            }

            if (this.quitButton != null)
                this.quitButton.ShowHide(WindowSystem.GetCurrentRuntimePlatform() != RuntimePlatform.Switch);
            
        }

        public override void OnShowEnd()
        {
            
            base.OnShowEnd();

            CraftManager.ShowCargoes();

        }

        /// <summary>
        /// Remembered selection, set in OnWindowInactive and read by GetNavigation; null until the
        /// window first goes inactive with console keys present.
        /// </summary>
        private IWindowNavigation lastNav;

        public override void OnWindowInactive()
        {
            
            base.OnWindowInactive();
            
            var keys = this.GetModule<ConsoleKeys>();
            if (keys != null) {
                this.lastNav = keys.navigationSelected;
            }
            
        }

        public void SetupBackground()
        {
            
            // Each hover handler reacts only when the pointer enters (state true); leaving a
            // button does not reset the background.
            this.mainMenu.campaignButton.SetCallbackHover((state) =>
            {
                if (state == true) this.background.OnCampaign();
            });

            this.mainMenu.mpButton1.SetCallbackHover((state) =>
            {
                if (state) this.background.OnMultiplayer(1);
            });
            
            this.mainMenu.mpButton2.SetCallbackHover((state) =>
            {
                if (state) this.background.OnMultiplayer(2);
            });
            
            this.mainMenu.localButton2Players.SetCallbackHover((state) =>
            {
                if (state) this.background.OnLocalMultiplayer(2, MapInfo.Mode.FFA);
            });
            
            this.mainMenu.localButton3Players.SetCallbackHover((state) =>
            {
                if (state) this.background.OnLocalMultiplayer(3, MapInfo.Mode.FFA);
            });
            
            this.mainMenu.localButton4Players.SetCallbackHover((state) =>
            {
                if (state) this.background.OnLocalMultiplayer(4, MapInfo.Mode.FFA);
            });
            
            this.mainMenu.localButtonCoop.SetCallbackHover((state) =>
            {
                // Coop is previewed as a four-player background, the same count as the four-player
                // free-for-all but with COOP mode.
                if (state) this.background.OnLocalMultiplayer(4, MapInfo.Mode.COOP);
            });
            
           this.profileButton.SetCallbackHover((state) =>
            {
                if (state) this.background.OnProfile();
            });

            this.replaysButton.SetCallbackHover((state) =>
            {
                if (state) this.background.OnReplays();
            });

            this.libraryButton.SetCallbackHover((state) =>
            {
                if (state) this.background.OnLibrary();
            });

            this.settingsButton.SetCallbackHover((state) =>
            {
                if (state) this.background.OnSettings();
            });

        }

        /// <summary>
        /// Example: if the window went inactive while the settings button was selected, that
        /// navigation is returned here, so the selection lands on settings rather than on the menu
        /// default.
        /// </summary>
        public IWindowNavigation GetNavigation()
        {
            if (this.lastNav != null) {
                return this.lastNav;
            }
            return this.GetNavigationDefault();
        }

        public IWindowNavigation GetNavigationDefault()
        {
            return this.mainMenu.GetNavigationDefault();
        }

        #region Callbacks

        public void DoQuit()
        {
            
            Application.Quit();
            
        }
        
        public void DoProfile()
        {
            
            // Casts the active platform's local profile to the game's IProfile to read its server
            // user id; the explicit cast throws if the profile is of another type.
            this.FlowProfile(((MW2.Managers.SocialPlatforms.IProfile)SocialUtils.GetActive().GetLocalProfile()).serverUserId);
            
        }

        public void DoReplays()
        {
            
            this.FlowHideReplays();
            
        }

        public void DoLibrary()
        {

            this.FlowHideLibrary();
            
        }
        
        public void DoSettings()
        {
            
            this.FlowHideSettings();
            
        }
        
        public void DoCampaign()
        {
            
            this.FlowHideCampaignEpisodeSelection();
            
        }

        public void DoDiscord()
        {
            // The address is looked up in the localization table under the key Discord|Link rather
            // than held in code.
            Application.OpenURL(LocalizationSystem.Get("Discord|Link"));
        }

        public void DoMultiplayer(MultiplayerHeroSelectionScreen.Mode mode)
        {
            
            this.FlowHideMultiplayerHeroSelection(mode);
            
        }

        public void DoLocalMultiplayer(int players, MW2.Database.Map.Mode mode)
        {

            // Local games always use the split client type; only the player count and map mode
            // come from the menu.
            this.FlowHideLocalMultiplayerMain(players, mode, MultiplayerCustomTab.ClientType.Split);
            
        }

        #endregion

    }

}
