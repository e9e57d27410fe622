/*
 * Specializes the profile component for the local player's own profile. When it is shown with no
 * profile set, it loads the local profile from the active social platform and marks it editable.
 * It then installs handlers that open the settings, news, friends, replays, username, avatars,
 * statistics, leagues and things screens. Screens that need context get the current profile, or
 * its server id and league index, through OnParametersPass in the callback given to Show.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Profile
{
    using System;
    using MW2.Managers;
    using MW2.ServerApi;
    using MW2.UI.Mobile.Common.Friends;
    using MW2.UI.Mobile.Common.Leagues;
    using MW2.UI.Mobile.Common.News;
    using MW2.UI.Mobile.Common.Settings;
    using MW2.UI.Menu.Components;
    using MW2.UI.Mobile.Profile.Avatars;
    using MW2.UI.Mobile.Profile.Replays;
    using MW2.UI.Mobile.Profile.Statistics;
    using MW2.UI.Mobile.Profile.Things;
    using MW2.UI.Social.Username;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Localization;

    public class MyProfileComponent : ProfileComponent
    {
        public override void OnShowBegin()
        {
            // A profile already set through SetInfo is kept. Only an empty component falls back to
            // the local profile, and that profile is treated as editable.
            if (this.profile == null)
            {
                this.SetInfo(SocialUtils.GetActive().GetLocalProfile(), true);
            }
            // Each handler is stored in the base class and invoked from its matching Do method
            // when the related button or widget is used.
            this.SetCallbacks(DoShowSettingsMy, DoShowNewsMy, DoFriendAddMy, DoShowFriendsMy, DoShowMatchesHistoryMy, DoChangeNameMy, DoChangeAvatarMy, DoShowStatisticMy, DoShowLeagueMy, DoShowAllThingsMy);
            base.OnShowBegin();
        }

        public void DoShowSettingsMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<SettingsScreen>();
        }

        public void DoShowNewsMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<NewsScreen>();
        }

        public void DoFriendAddMy(Action onSuccess, Action onFailed)
        {
            // The server error argument is dropped, so the caller only learns whether the request
            // succeeded or failed.
            FriendsManager.Add(this.profile.serverUserId, () => { onSuccess(); }, (err) => { onFailed(); });
        }

        public void DoShowFriendsMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<FriendsScreen>();
        }

        public void DoShowMatchesHistoryMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<ReplaysScreen>((x) => { x.OnParametersPass(this.profile); });
        }

        public void DoChangeNameMy(Action<string, Action, Action<LocalizationKey>> callback)
        {
            // The variable is declared before it is assigned so the lambda can capture the window
            // returned by Show, which it later hides or uses to show an error.
            UsernameScreen usernameWindow = null;
            usernameWindow = UnityEngine.UI.Windows.WindowSystem.Show<UsernameScreen>((x) =>
            {
                x.OnParametersPass((newName) =>
                {
                    // Passes the entered name to the caller's callback, with continuations that
                    // hide the window on success or show the localized error key on failure.
                    callback(newName, () => { usernameWindow.Hide(); }, (key) => { usernameWindow.ShowError(key); });
                });
            });
        }

        public void DoChangeAvatarMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<AvatarsScreen>();
        }

        public void DoShowStatisticMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<StatisticsScreen>((x) => { x.OnParametersPass(this.profile); });
        }

        public void DoShowLeagueMy()
        {
            // The leagues screen gets the server user id and league index rather than the whole
            // profile.
            UnityEngine.UI.Windows.WindowSystem.Show<LeaguesScreen>((x) => { x.OnParametersPass(this.profile.serverUserId, this.profile.leagueIndex); });
        }

        public void DoShowAllThingsMy()
        {
            UnityEngine.UI.Windows.WindowSystem.Show<ThingsScreen>((x) => { x.OnParametersPass(this.profile); });
        }
    }
}
