using System.Collections;
using Rewired;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using MW2.Managers.SocialPlatforms;
using Steamworks;
using System.Text;
using UnityEngine;

namespace MW2.Managers
{
    public class SteamManager : AuthManager<SteamManager>
	{
        private SteamAPIWarningMessageHook_t steamAPIWarningMessageHook;
        private List<ulong> invitationsSent = new List<ulong>();

        private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
        }
        
		public override IEnumerator Initialize(System.Action callback)
		{
            if (!Packsize.Test())
            {
            }

            if (!DllCheck.Test())
            {
            }

            try
            {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

                // Once you get a Steam AppID assigned by Valve, you need to replace AppId_t.Invalid with it and
                // remove steam_appid.txt from the game depot.
                if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
                {
                    Application.Quit();
                    yield break;
                }
            }
            catch (System.DllNotFoundException) // We catch this exception here, as it will be the first occurrence of it.
            {
                Application.Quit();
                yield break;

            }

            // Initializes the Steamworks API.
            // If this returns false then this indicates one of the following conditions:
            // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
            // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
            // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
            // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
            // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
            // Valve's documentation for this is located here:
            // https://partner.steamgames.com/documentation/bootstrap_error
            var initialized = SteamAPI.Init();
            // When Steam cannot start the game still runs on base initialization, without setting
            // Steam as the social platform.
            if (!initialized)
            {
                yield return base.Initialize(callback);

                yield break;
            }

        if (steamAPIWarningMessageHook == null) {
			    // Set up our callback to recieve warning messages from Steam.
			    // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
			    steamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
                SteamClient.SetWarningMessageHook(steamAPIWarningMessageHook);
            }

            var localPlatform = new SteamSocialPlatform();
            localPlatform.mono = this;

            var platform = localPlatform;
            platform.SetReady(true);

            Social.Active = platform;

            if (!SteamUser.BLoggedOn())
            {
            }

			yield return base.Initialize(callback);
		}

		/// <summary>
		/// Skips shutdown when Steam never initialized.
		/// </summary>
		public override void OnDestroy()
		{
      if(!SteamManager.initialized)
      {
        return;
      }
			SteamUser.EndAuthSession (SteamUser.GetSteamID ());
			SteamAPI.Shutdown();
		}

		/// <summary>
		/// Steam delivers callbacks only while RunCallbacks is pumped each frame.
		/// </summary>
		private void Update()
		{
			if (!SteamManager.initialized)
			{
				return;
			}

			SteamAPI.RunCallbacks();
		}

        // Invites support
        private void AddInvite_INTERNAL(ulong friendId)
        {
            invitationsSent.Add(friendId);
        }

        private void RemoveInvite_INTERNAL(ulong friendId)
        {
            invitationsSent.Remove(friendId);
        }

        private bool IsInvited_INTERNAL(ulong friendId)
        {
            return invitationsSent.Contains(friendId);
        }

        public static bool IsInvited(ulong friendId)
        {
            return initialized && instance.IsInvited_INTERNAL(friendId);
        }

        /// <summary>
        /// Returns whether the friend is now on the invited list, which can already be true from an
        /// earlier invite even when this call fails.
        /// </summary>
        public static bool SendInvite(ulong friendId, string inputString)
        {
            if (initialized)
            {
                var result = SteamFriends.InviteUserToGame(new CSteamID(friendId), inputString);
                if (result)
                {
                    instance.AddInvite_INTERNAL(friendId);
                }
                return IsInvited(friendId);
            }
            return false;
        }

        public static void DropInvite(ulong friendId)
        {
            instance.RemoveInvite_INTERNAL(friendId);
        }

        /// <summary>
        /// Checks the persona state against the online flag.
        /// </summary>
        public static bool CanBeInvited(ulong friendId)
        {
            var status = SteamFriends.GetFriendPersonaState(new CSteamID(friendId));
            return (status & EPersonaState.k_EPersonaStateOnline) != 0;
        }
    }
}
