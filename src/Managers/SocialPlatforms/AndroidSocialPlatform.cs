/*
 * Android sign-in for the Unity Social API. It resolves a stored device user id, fetches the
 * advertising identifier and sends both to the server. It then marks the local profile
 * authenticated or not and reports the result through the callback. Its config allows guest login
 * on failure and a 10 second auth timeout, and it disallows player switching.
 */
using System;
using MW2.ServerApi;
using MW2.UI.Social.Login;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows.Plugins.Flow;

namespace MW2.Managers.SocialPlatforms {
    public class AndroidSocialPlatform : BaseSocialPlatform {

        PlatformConfig _config = new PlatformConfig();
        
        public class PlatformConfig : PlatformConfigBase {

            public override bool canChangePlayer { get { return false; } }
            public override bool nameSaveByDefault { get { return false; } }
            public override bool nameSaveByDefaultSilent { get { return false; } }
            public override bool guestLoginOnFail { get { return true; } }
            public override bool required { get { return false; } }
            public override bool fallbackToEmailPassword { get { return false; } }
            public override bool gameSessionSupported { get { return false; } }
            public override float authTimeout { get { return 10f; } }
            public override bool settingsShowLanguage { get { return true; } }
            
        }

        public override PlatformConfigBase config { get { return this._config; } }

        public override int platformIndex { get { return -1; } }
        
        public override void SetupPlatformId(UserInfoSocialBaseTO data) {
            
            // The Android id serves as the platform id for this platform.
            data.platformId = data.androidId;
            
        }
        
        public override void Authenticate(ILocalUser user, Action<bool> callback) {

            this.TrySetDefaultLanguage();

            var userInfo = user as LocalProfile;
            
            var uid = UsersManager.GetUID();
            // Falls back to the id saved under the local duid key after an earlier successful
            // login, trimmed, and empty when absent.
            if (string.IsNullOrEmpty(uid) == true) {

                uid = PlayerPrefs.GetString(LoginScreen.LocalKey("duid"), string.Empty).Trim();

            }
            
            var requested = Application.RequestAdvertisingIdentifierAsync((advertisingId, trackingEnabled, error) => {

                NetworkManager.AuthAndroid(uid, advertisingId, response => {

                    if (response.WithError() == true) {

                        userInfo.SetAuthenticated(false);
                        callback.Invoke(false);
                        return;

                    }

                    // The uid is saved only after the server accepts it, so failed attempts leave
                    // the stored id unchanged.
                    PlayerPrefs.SetString(LoginScreen.LocalKey("duid"), uid);
                    userInfo.SetAuthenticated(true);
                    callback.Invoke(true);

                });

            });

            // When the advertising id request cannot be started, sign-in is reported as failed
            // immediately.
            if (requested == false) {

                userInfo.SetAuthenticated(false);
                callback.Invoke(false);

            }

        }
        
    }

}
