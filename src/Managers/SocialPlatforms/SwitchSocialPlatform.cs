/*
 * A Nintendo Switch platform that signs no one in: Authenticate applies the default language and
 * reports failure at once, and loading friends also reports failure. Actions put on the queue run
 * inside Update, on the thread that calls Update, so code on other threads can hand work to the
 * main loop. The config sets a 10-second auth timeout, shows the language choice in settings and
 * leaves Arabic out of the languages offered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ME;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using SystemLanguage = UnityEngine.SystemLanguage;

namespace MW2.Managers.SocialPlatforms
{
    public class SwitchSocialPlatform : BaseSocialPlatform
    {
        public class PlatformConfig : PlatformConfigBase
        {
            public override bool canChangePlayer => false;
            public override bool nameSaveByDefault => false;
            public override bool nameSaveByDefaultSilent => false;
            public override bool guestLoginOnFail => false;
            public override bool required => false;
            public override bool fallbackToEmailPassword => false;
            public override bool gameSessionSupported => false;
            public override float authTimeout => 10f;
            public override bool settingsShowLanguage => true;
            public override SystemLanguage[] ignoredLanguages => new []
            {
                SystemLanguage.Arabic
            };
        }
        
        private PlatformConfig _config = new PlatformConfig();
        public override PlatformConfigBase config => _config;
        public override int platformIndex => -1;

        private LocalProfile profile;
        private Action<bool> authCallback;
        /// <summary>
        /// A concurrent queue lets other threads add tasks while Update empties it.
        /// </summary>
        private ConcurrentQueue<Action> tasks = new ConcurrentQueue<Action>();

        private void ExecuteOnMainThread(Action task)
        {
            tasks.Enqueue(task);
        }

        public override void Update()
        {
            base.Update();
            // Update drains the queue fully, including tasks added while it runs.
            while (tasks.TryDequeue(out var task))
            {
                task();
            }
        }

        public override void SetupPlatformId(UserInfoSocialBaseTO data)
        {
            // The server payload takes the Switch id as its platform id.
            data.platformId = data.nswitchId;
        }

        public override void AddOtherFriends(List<IProfile> list)
        {
            AddOtherFriends(FriendsListType.Switch, list);
        }

        public override void Authenticate(ILocalUser user, Action<bool> callback)
        {
            TrySetDefaultLanguage();
            // False is reported right away; no Switch account sign-in happens.
            callback(false);
            
        }

        public override void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            callback(false);
        }
    }
}
