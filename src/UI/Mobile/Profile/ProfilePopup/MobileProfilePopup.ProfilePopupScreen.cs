/*
 * Shows a player's profile in a popup. The target is given before showing through one of the
 * OnParametersPass overloads: a server user id, a social-info record, or an already loaded
 * profile. Each time the window begins showing, DoLoad decides what to display. It uses the
 * profile in hand, swapping in the local player's own profile when the id matches. Otherwise it
 * fetches the profile from UsersManager while a loader shows, and offers a retry button on
 * failure. The profile component then gets ten action callbacks: adding a friend, and opening
 * settings, news, friends, replays, name and avatar editing, statistics, leagues and things
 * windows, several of which pass the current profile along.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Menu.Components;
using MW2.UI.Mobile.Common.Friends;
using MW2.UI.Mobile.Common.News;
using MW2.UI.Mobile.Common.Settings;
using MW2.UI.Mobile.MainMenu.Components.Profile;
using MW2.UI.Mobile.Profile.Avatars;
using MW2.UI.Mobile.Profile.Replays;
using MW2.UI.Mobile.Profile.Statistics;
using MW2.UI.Social.Username;
using System;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Extensions;

using MW2.UI.Mobile.Profile.Things;
using MW2.UI.Mobile.Common.Leagues;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Mobile.Components;

namespace MW2.UI.Mobile.Profile.ProfilePopup
{
    public class ProfilePopupScreen : ProfilePopupScreenBase
    {
        private ProgressComponent loader;
        private ProfileComponent profileComponent;
        private ButtonComponent backButton;
        private RepeatButtonComponent repeatButton;

        /// <summary>
        /// Either this is set and userId is -1, or it is null and userId names the user to fetch. A
        /// successful DoLoad fills it in.
        /// </summary>
        private IProfile profile;
        private long userId;

        public ProfilePopupScreen()
        {

        }

        public void OnParametersPass(UserInfoSocialBaseTO serverInfo)
        {
            this.userId = serverInfo.userId;
            this.profile = null;
        }

        public void OnParametersPass(long userId)
        {
            this.userId = userId;
            this.profile = null;
        }

        public void OnParametersPass(IProfile profile)
        {
            // -1 means no fetch is needed, since a profile is already given. DoLoad only compares
            // this value against the local player's server id.
            this.userId = -1;
            this.profile = profile;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(LayoutTag.Content, out this.backButton);
            this.backButton.SetCallback(() => this.events.backButtonBehaviour.Call());

            this.GetLayoutComponent(LayoutTag.Content, out this.profileComponent);
            this.GetLayoutComponent(LayoutTag.Content, out this.loader);
            this.GetLayoutComponent(LayoutTag.Content, out this.repeatButton);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.DoLoad();
        }

        public void DoLoad()
        {
            // Passing the local player's own id reuses the local profile instead of sending a
            // server request.
            if (userId == ((IProfile)SocialUtils.GetActive().GetLocalProfile(0)).serverUserId)
            {
                this.profile = SocialUtils.GetActive().GetLocalProfile(0);
            }

            // All three states are hidden first, so a repeated call (for example from the retry
            // button) starts from a clean view.
            this.loader.Hide();
            this.repeatButton.Hide();
            this.profileComponent.Hide();

            if (this.profile == null)
            {
                this.loader.Show();

                UsersManager.LoadUserInfo(this.userId, (profile) =>
                {
                    // The reply can arrive after the window is gone. Stop here if the screen then
                    // compares equal to null.
                    if (this == null) return;

                    this.loader.Hide();

                    this.profile = profile;
                    // False is passed as the own-profile flag because the local player's id never
                    // reaches this branch: the check above already replaced it with the local
                    // profile.
                    this.profileComponent.SetInfo(this.profile, false);
                    this.profileComponent.Show();
                },
                (res) =>
                {
                    if (this == null) return;

                    this.loader.Hide();
                    this.repeatButton.Show();
                    // Retry reruns the whole DoLoad, which hides this button again before the next
                    // attempt.
                    this.repeatButton.SetCallback(DoLoad);
                });
            }
            else
            {
                // The second argument is true only when the shown profile's server user id equals
                // the local player's.
                profileComponent.SetInfo(this.profile, this.profile.serverUserId == ((IProfile)SocialUtils.GetActive().GetLocalProfile(0)).serverUserId);
                profileComponent.Show();
            }

            // Registered on every load, even before an asynchronous fetch returns. The handlers
            // read this.profile at click time.
            profileComponent.SetCallbacks(DoShowSettings, DoShowNews, DoFriendAdd, DoShowFriends, DoShowMatchesHistory, DoChangeName, DoChangeAvatar, DoShowStatistic, DoShowLeague, DoShowAllThings);
        }

        public void DoShowSettings()
        {
            WindowSystem.Show<SettingsScreen>();
        }

        public void DoShowNews()
        {
            WindowSystem.Show<NewsScreen>();
        }

        /// <summary>
        /// Adds the shown profile's user as a friend and reports only success or failure to the
        /// component's two callbacks. The server error itself is not passed on.
        /// </summary>
        public void DoFriendAdd(Action onSuccess, Action onFailed)
        {
            FriendsManager.Add(this.profile.serverUserId, () =>
            {
                onSuccess();
                
            }, (err) =>
            {
                onFailed();
            });
        }

        public void DoShowFriends()
        {
            WindowSystem.Show<FriendsScreen>();
        }

        public void DoShowMatchesHistory()
        {
            WindowSystem.Show<ReplaysScreen>((x) =>
            {
                x.OnParametersPass(this.profile);
            });
        }

        public void DoChangeName(Action<string, Action, Action<LocalizationKey>> callback)
        {
            // Declared before Show so the nested callbacks can reach the returned window. Those
            // callbacks run only later, when the user submits a name.
            UsernameScreen usernameWindow = null;
            usernameWindow = WindowSystem.Show<UsernameScreen>((x) =>
            {
                x.OnParametersPass((newName) =>
                {
                    // The caller applies the new name and then calls back: success hides the
                    // username window, and failure shows the given localized error on it.
                    callback(newName, () =>
                    {
                        usernameWindow.Hide();

                    }, (key) =>
                    {
                        usernameWindow.ShowError(key);
                    });
                });
            });
        }

        public void DoChangeAvatar()
        {
            WindowSystem.Show<AvatarsScreen>();
        }

        public void DoShowStatistic()
        {
            WindowSystem.Show<StatisticsScreen>((x) =>
            {
                x.OnParametersPass(this.profile);
            });
        }

        public void DoShowLeague()
        {
            WindowSystem.Show<LeaguesScreen>((x) =>
            {
                // The league window receives the user id and league index rather than the whole
                // profile.
                x.OnParametersPass(this.profile.serverUserId, this.profile.leagueIndex);
            });
        }

        public void DoShowAllThings()
        {
            WindowSystem.Show<ThingsScreen>((x) =>
            {
                x.OnParametersPass(this.profile);
            });
        }
    }
}
