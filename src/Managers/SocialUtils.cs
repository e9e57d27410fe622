/*
 * Static helpers over the active social platform and localized user state text.
 */
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers {
    using SocialPlatforms;
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI.Windows.Plugins;


    public class SocialUtils {

        public static IPlatform GetActive() {

            return Social.Active as IPlatform;

        }

        public static string GetDeviceID(int localUserIndex = 0) {
            
            // Requires Social.Active to implement IPlatform, since GetActive returns null
            // otherwise.
            return SocialUtils.GetActive().GetDeviceID(localUserIndex);

        }

        public static bool IsOfflineMode() {

            var active = SocialUtils.GetActive();
            return active.offlineMode;

        }

        public static string GetStateText(IProfile profile) {

            // The state is cast to byte, so only values 0 to 255 pass through unchanged.
            return SocialUtils.GetStateText((byte)profile.state);

        }

        public static string GetStateText(byte state) {

            // The key ends with the UserState member name for the value; an undefined value ends
            // it with its number instead.
            return LocalizationSystem.Get(new LocalizationKey($"Common|State|{((UserState)state).ToString()}"));

        }

    }

}
