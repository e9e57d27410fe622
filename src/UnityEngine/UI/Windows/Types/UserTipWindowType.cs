/*
 * Tip window showing a player's profile panel. One OnParametersPass overload takes an IProfile
 * directly; the other builds a new Profile from a leaderboard entry's score data. OnShowBegin
 * gives the stored profile to the panel that OnInit resolved from userInfoLinker, so parameters
 * must be passed before each show.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace UnityEngine.UI.Windows.Types
{
    using MW2.Menu;
    using MW2.Menu.Components;
    using MW2.Menu.Components.Leagues;
    using MW2.Menu.TopMenu.Components;
    using MW2.ServerApi;
    using UI;
    using UnityEngine.UI.Windows.Events;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using UnityEngine.Events;

    public class UserTipWindowType : TipWindowType
    {
        public LinkerComponent userInfoLinker;

        private ProfilePanelComponent userInfoComponent;
        
        private IProfile userInfo;

        public void OnParametersPass(IProfile profile)
        {
            this.userInfo = profile;
        }

        public void OnParametersPass(LeaderboardViewComponent.Item userInfo)
        {
            // The new Profile copies only avatar, name, experience, league, server user id and
            // platform id; any other profile data stays at its defaults.
            var profile = new Profile();
            profile.SetAvatarIndex(userInfo.userScore.avatarIndex);
            profile.SetUserName(userInfo.userScore.name);
            profile.SetExperience(userInfo.userScore.exp);
            profile.SetLeagueIndex(userInfo.userScore.leagueIndex);
            profile.SetServerUserId(userInfo.userScore.userId);
            profile.SetUserID(userInfo.userScore.platformId);

            this.userInfo = profile;
        }
        
        public override void OnInit()
        {
            base.OnInit();
            
            this.userInfoLinker.Get(out this.userInfoComponent);
        }
        
        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.userInfoComponent.SetInfo(this.userInfo, false);
            this.userInfoComponent.Show();
        }
        
    }
}
