/*
 * Installs the Android social platform as Unity's active Social implementation during manager
 * initialization, then hands off to the shared auth initialization.
 */
using System;

namespace MW2.Managers {
    using SocialPlatforms;
    using System.Collections;
    using UnityEngine;
    
    public class AndroidManager : AuthManager<AndroidManager> {

        public override IEnumerator Initialize(Action callback) {

            // On a Chinese system language the coroutine yields forever, so the platform is never
            // installed and base initialization never runs.
            if (Application.systemLanguage == SystemLanguage.Chinese ||
                Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.ChineseTraditional) {

                while (true) yield return false;

            }

            var platform = new AndroidSocialPlatform();
            platform.mono = this;
            platform.SetReady(true);
            Social.Active = platform;
            yield return base.Initialize(callback);

        }

    }
    
}
