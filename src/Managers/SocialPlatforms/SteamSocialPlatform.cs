/*
 * Signs the player in through Steam and links the Steam account to the game server, applying the
 * Steam client language on the way. Authenticate asks Steam for an encrypted app ticket, falling
 * back to a cached ticket or offline play, and sends it to the server. A coroutine started with
 * the request calls Authenticate again if no ticket result stops it. The result handler first
 * stops that coroutine. Friends, user profiles and avatars are resolved through Steam callbacks
 * that can arrive later, so results go back through delegates rather than return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Database;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows.Plugins.Localization;
using Object = UnityEngine.Object;
using SystemLanguage = UnityEngine.SystemLanguage;

namespace MW2.Managers.SocialPlatforms
{
    public class SteamSocialPlatform : BaseSocialPlatform
    {
        /// <summary>
        /// Fixed platform settings: the player can't be switched, the name is saved by default, and
        /// login needs no guest or email fallback.
        /// </summary>
        public class PlatformConfig : PlatformConfigBase
        {
            public override bool canChangePlayer => false;
            public override bool nameSaveByDefault => true;
            public override bool guestLoginOnFail => false;
            public override bool required => false;
            public override bool fallbackToEmailPassword => false;
            public override bool settingsShowLanguage => false;
        }
        
        private PlatformConfig _config = new PlatformConfig();
        public override PlatformConfigBase config => _config;
        public override int platformIndex => -1;
        /// <summary>
        /// The server payload takes the Steam id as its platform id.
        /// </summary>
        public override void SetupPlatformId(UserInfoSocialBaseTO data)
        {
            data.platformId = data.steamId;
        }

        /// <summary>
        /// Count of delayed relogins so far, which adds five seconds to each later normal delay.
        /// </summary>
        private int tryingCounter;
        /// <summary>
        /// Handle of the relogin coroutine that Authenticate starts, so the ticket result handler
        /// can stop it.
        /// </summary>
        private Coroutine waitAndRelogin;
        /// <summary>
        /// Set once the avatar-loaded callback is registered, so later pending avatars add no more
        /// handlers.
        /// </summary>
        private bool avatarCallbackCreated;

        /// <summary>
        /// Runs the delay on the host MonoBehaviour; the returned handle lets a caller cancel it.
        /// </summary>
        private Coroutine WaitAndRelogin(ILocalUser user, Action<bool> onResponse, bool fast)
        {
            return mono.StartCoroutine(WaitAndReloginEnumerator(user, onResponse, fast));
        }

        private System.Collections.Generic.IEnumerator<byte> WaitAndReloginEnumerator(ILocalUser user, Action<bool> onResponse, bool fast)
        {
            // Fast mode waits 5 seconds; otherwise 30 plus 5 per earlier attempt, so with
            // tryingCounter at 2 the wait is 40 seconds.
            var time = fast ? 5f : 30f + tryingCounter * 5f;
            var timer = 0f;
            while (timer < time)
            {
                // Unscaled time keeps the delay running while the game's timeScale is paused or
                // slowed.
                timer += Time.unscaledDeltaTime;
                yield return 0;
            }
            tryingCounter++;
            Authenticate(user, onResponse);
        }

        /// <summary>
        /// Fills the local profile from Steam, sets the language, then either goes offline or runs
        /// the ticket exchange with the server. The callback's true means the login flow may go on,
        /// offline included; false is a server error that isn't handled.
        /// </summary>
        public override void Authenticate(ILocalUser user, Action<bool> callback)
        {
            var steamId = SteamUser.GetSteamID();
            var userId = (ulong) steamId;
            
            // The cast expects a LocalProfile; any other ILocalUser gives null here.
            var userInfo = user as LocalProfile;
            userInfo.SetUserID(userId.ToString());
            userInfo.SetUserName(SteamFriends.GetPersonaName());
            
            // Avatar loading runs on its own and may finish after authentication.
            GetAvatar_INTERNAL(steamId, (uid, avatar) =>
            {
                userInfo.SetPlatformAvatar(this, avatar);
            });

            var language = LocalizationSystem.GetSteamLanguage(SteamApps.GetCurrentGameLanguage());
            // Both Steam Chinese variants fold into the single Chinese entry, and the
            // custom-English check then overrides any result.
            if (language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
            {
                language = SystemLanguage.Chinese;
            }
            if (IsCustomEnglishLanguage())
            {
                language = SystemLanguage.English;  
            }
            var arr = LocalizationSystem.GetLanguagesList();
            // A language missing from the game's list leaves the default language in place.
            var index = Array.IndexOf(arr, language);
            if (index >= 0)
            {
                Debug.LogWarning($"Set Lang index: {index} << {language}");
                LocalizationSystem.SetLanguageIndex(index);
            }
            else
            {
                TrySetDefaultLanguage();
                Debug.LogWarning($"SteamLanguage not found: {language}");
            }

            // With the Steam client offline, play continues offline and unauthenticated, and the
            // flow still reports true.
            if (!SteamUser.BLoggedOn())
            {
                OfflineManager.TurnOffOfflineModeCheck();
                OfflineManager.SetOfflineMode(true);
                userInfo.SetAuthenticated(false);
                callback.Invoke(true);
                return;
            }

            // The current UTC time, as a Java timestamp, is the data sent with the ticket request.
            var sentTime = BitConverter.GetBytes(MW2.Managers.Multiplayer.MultiplayerManager.DateTimeToJavaTimeStamp(DateTime.UtcNow));
            var callResult = CallResult<EncryptedAppTicketResponse_t>.Create((pCallback, bIOFailure) =>
            {
                // A ticket result arrived, so the relogin started at the end of Authenticate is
                // stopped.
                mono.StopCoroutine(waitAndRelogin);
                    
                // A 1024-byte buffer for the ticket, trimmed to its real length once Steam fills
                // it.
                var ticketEncrypted = new byte[1024];
                // Both OK and NoConnection skip the failure branch and read a fresh ticket from
                // Steam.
                if (bIOFailure || (pCallback.m_eResult != EResult.k_EResultOK && pCallback.m_eResult != EResult.k_EResultNoConnection))
                {
                    var lastTicketString = PlayerPrefs.GetString("Social.Steam.LastTicket", string.Empty);
                    var haveCache = !string.IsNullOrEmpty(lastTicketString);
                    // A cached ticket from the last successful login is reused on failure. A rate
                    // limit with no cache schedules a retry. Any other failure continues in
                    // offline play.
                    if (pCallback.m_eResult == EResult.k_EResultLimitExceeded || haveCache)
                    {
                        if (!haveCache)
                        {
                            WaitAndRelogin(user, callback, false);
                            return;
                        }
                        // The cached ticket is the Base64 string saved after the last
                        // server-accepted login.
                        ticketEncrypted = Convert.FromBase64String(lastTicketString);
                    }
                    else
                    {
                        OfflineManager.TurnOffOfflineModeCheck();
                        OfflineManager.SetOfflineMode(true);
                        userInfo.SetAuthenticated(false);
                        callback.Invoke(true);
                        return;
                    }
                }
                else
                {
                    uint length;
                    if (SteamUser.GetEncryptedAppTicket(ticketEncrypted, ticketEncrypted.Length, out length))
                    {
                        Array.Resize(ref ticketEncrypted, (int)length);
                    }
                }
                
                // Offline mode set elsewhere skips the server call even when a ticket is ready.
                if (offlineMode)
                {
                    userInfo.SetAuthenticated(false);
                    callback.Invoke(true);
                    return;
                }
                
                // The server checks the ticket against the numeric Steam id.
                NetworkManager.AuthSteam(userId, ticketEncrypted, response =>
                {
                    if (!response.WithError())
                    {
                        userInfo.SetAuthenticated(true);
                        
                        // Only a server-accepted ticket is cached, for reuse when a later Steam
                        // request fails.
                        PlayerPrefs.SetString("Social.Steam.LastTicket", Convert.ToBase64String(ticketEncrypted));
                        // The name goes to the server only when it differs from the last saved
                        // one, and the callback then waits for that save.
                        var lastUserName = PlayerPrefs.GetString("Local.User.LastName", string.Empty);
                        if (lastUserName != userInfo.userName)
                        {
                            PlayerPrefs.SetString("Local.User.LastName", userInfo.userName);
                            NetworkManager.SaveName(userInfo.userName, true, resp =>
                            {
                                callback.Invoke(true);
                            });
                        }
                        else
                        {
                            callback.Invoke(true);
                        }

                        // Friends load apart from the login callback and are pushed to the
                        // server's Steam friends list.
                        Social.Active.LoadFriends(userInfo, result =>
                        {
                            FriendsManager.Push(userInfo.GetFriendsArrayIDs(), FriendsListType.Steam, resp =>
                            {
                                userInfo.SetAuthenticated(true);
                            });
                        });
                    }
                    else if (response.error.code == ErrorCode.UPDATE_AUTH)
                    {
                        // The cache is cleared first so the repeat Authenticate can't fall back to
                        // the ticket the server just rejected.
                        PlayerPrefs.SetString("Social.Steam.LastTicket", string.Empty);
                        Authenticate(user, callback);
                    }
                    else if (response.error.code == ErrorCode.NOT_AVAILABLE || response.error.code == ErrorCode.BAD_REQUEST)
                    {
                        // Server unavailable or bad request: continue offline, as with a Steam
                        // client that isn't logged on.
                        OfflineManager.TurnOffOfflineModeCheck();
                        OfflineManager.SetOfflineMode(true);
                        userInfo.SetAuthenticated(false);
                        callback.Invoke(true);
                    }
                    else
                    {
                        callback.Invoke(false);       
                    }
                });
            });
            // The call result is bound after the request and handles the answer when Steam reports
            // completion.
            var apiCall = SteamUser.RequestEncryptedAppTicket(sentTime, sentTime.Length);
            callResult.Set(apiCall);
            // Watchdog: if no result stops it within 30 seconds plus the backoff, Authenticate
            // runs again.
            waitAndRelogin = WaitAndRelogin(user, callback, false);
        }

        public override void Invite(IProfile profile, string userData = null)
        {
            // Profile ids are numeric Steam ids; a non-numeric id sends no invite.
            if (ulong.TryParse(profile.id, out var longId))
            {
                var inviteResult = SteamFriends.InviteUserToGame((CSteamID) longId, userData);
                if (inviteResult)
                {
                    // The base invite bookkeeping runs only when Steam accepted the invite.
                    base.Invite(profile, userData);
                }
            }
        }

        public override bool AddAchievement(AchievementInfo achievement)
        {
            // Achievements with no Steam id are reported as not added.
            if (string.IsNullOrEmpty(achievement.steamId) || !SteamUserStats.SetAchievement(achievement.steamId))
            {
                return false;
            }

            // The unlock counts only if the stats upload request succeeds.
            return SteamUserStats.StoreStats();
        }

        public override bool IsInvited(IProfile profile)
        {
            return base.IsInvited(profile);
        }

        public override bool CanBeInvited(IProfile profile)
        {
            return base.CanBeInvited(profile);
        }

        public override void DropInvite(IProfile profile)
        {
            base.DropInvite(profile);
        }

        public override void AddOtherFriends(List<IProfile> list)
        {
            AddOtherFriends(FriendsListType.Steam, list);
        }

        public override void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            // Counts both confirmed friends and pending requests, so the list includes unconfirmed
            // people.
            var flags = EFriendFlags.k_EFriendFlagImmediate | EFriendFlags.k_EFriendFlagFriendshipRequested;
            
            var count = SteamFriends.GetFriendCount(flags);
            var idList = new List<string>();
            for (var i = 0; i < count; i++)
            {
                var steamId = SteamFriends.GetFriendByIndex(i, flags);
                idList.Add(steamId.ToString());
            }

            var impl = user as LocalUser;
            
            LoadUsers(idList.ToArray(), profiles =>
            {
                // The result is true when any profile came back, even if some entries are null.
                var result = false;

                if (profiles.Length > 0)
                {
                    for (var i = 0; i < profiles.Length; i++)
                    {
                        if (profiles[i] == null) continue;
                        // Maps the Steam relationship to a direction: accepted is both ways, a
                        // request we sent is AtoB, one we received is BtoA, anything else None.
                        var friendRelationship = SteamFriends.GetFriendRelationship((CSteamID) ulong.Parse(profiles[i].id));
                        var friendConnection = FriendConnection.None;
                        if (friendRelationship == EFriendRelationship.k_EFriendRelationshipFriend)
                            friendConnection = FriendConnection.Both;
                        else if (friendRelationship == EFriendRelationship.k_EFriendRelationshipRequestInitiator)
                            friendConnection = FriendConnection.AtoB;
                        else if (friendRelationship == EFriendRelationship.k_EFriendRelationshipRequestRecipient)
                            friendConnection = FriendConnection.BtoA;
                        (profiles[i] as UserProfile).SetIsFriend(friendConnection);
                    }

                    result = true;
                }

                // Friends are stored even when the list is empty, which clears earlier friends.
                impl.SetFriends(profiles);
                
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Requests persona data for each id and calls back once when every non-null id has
        /// resolved, from the cache or from a PersonaStateChange callback. Null ids are skipped; a
        /// non-numeric id makes ulong.Parse throw.
        /// </summary>
        public override void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var results = 0;
            var result = new Dictionary<ulong, UserProfile>();
            var pending = new HashSet<ulong>();
            // waitCount is the number of non-null ids, the total the completion check waits for.
            var count = userIDs.Length;
            var waitCount = 0;
            for (var k = 0; k < count; k++)
            {
                if (userIDs[k] == null) continue; 
                waitCount += 1;
            }
            
            // Sets the Steam persona name on the stored profile and marks it a friend both ways;
            // the result reaches the callback once every id is done.
            var action = new Action<CSteamID, bool>((uid, res) =>
            {
                var name = SteamFriends.GetFriendPersonaName(uid);
                if (!result.TryGetValue(uid.m_SteamID, out var userProfile))
                {
                    userProfile = new UserProfile();
                }
                userProfile.SetUserName(name);
                userProfile.SetIsFriend(FriendConnection.Both);
                results += 1;
                if (results == waitCount && callback != null)
                {
                    callback(result.Values.Where(x => x != null).ToArray());
                }
            });
            
            // Persona change callbacks report any user whose data changed, not only those asked
            // for here.
            var userInfoCallback = Callback<PersonaStateChange_t>.Create(pCallback =>
            {
                // Only ids still waiting count, and each only once.
                if (!pending.Remove(pCallback.m_ulSteamID)) return;
                action((CSteamID) pCallback.m_ulSteamID, true);
            });

            for (var k = 0; k < count; k++)
            {
                if (userIDs[k] == null) continue; 
                var index = k;
                var steamId = (CSteamID) ulong.Parse(userIDs[k]);
                var up = new UserProfile();
                up.SetUserID(userIDs[index]);
                result.Add(steamId.m_SteamID, up);
                // RequestUserInformation returns false when Steam already holds the data, so the
                // profile resolves at once; true means a callback will follow.
                if (!SteamFriends.RequestUserInformation(steamId, false))
                {
                    action(steamId, false);
                }
                else
                {
                    pending.Add(steamId.m_SteamID);
                }
            }
            
            // With no ids to wait for, the callback gets the empty result right away.
            if (waitCount == 0 && callback != null) callback(result.Values.Where(x => x != null).ToArray());
        }

        /// <summary>
        /// Builds a Texture2D from the Steam large avatar and passes it on with the id, or null
        /// when there is none.
        /// </summary>
        private void GetAvatar_INTERNAL(CSteamID id, Action<CSteamID, Texture2D> callback)
        {
            Texture2D avatar = null;
            // Steam returns 0 for no avatar and -1 while the image is still loading.
            var picInt = SteamFriends.GetLargeFriendAvatar(id);
            if (picInt == 0)
            {
                callback(id, avatar);
                return;
            }
            if (picInt == -1)
            {
                // The single handler keeps the callback from the call that registered it and
                // serves every later avatar load.
                if (!avatarCallbackCreated)
                {
                    avatarCallbackCreated = true;
                    var avatarCallback = Callback<AvatarImageLoaded_t>.Create(pCallback =>
                    {
                        // An image handle of 0 in the loaded event means no image, so null goes
                        // out.
                        if (pCallback.m_iImage != 0)
                        {
                            GetAvatar_INTERNAL(pCallback.m_steamID, callback);
                        }
                        else
                        {
                            callback(pCallback.m_steamID, null);
                        }
                    });
                }
                return;
            }
            uint width;
            uint height;
            var shouldBeTrue = SteamUtils.GetImageSize(picInt, out width, out height);
            if (shouldBeTrue && width > 0U && height > 0U)
            {
                // Four bytes per RGBA pixel; a 64×64 image needs 16384 bytes.
                var array = new byte[width * height * 4u];
                shouldBeTrue = SteamUtils.GetImageRGBA(picInt, array, (int)(width * height * 4U));
                if (shouldBeTrue)
                {
                    avatar = new Texture2D((int) width, (int) height, TextureFormat.RGBA32, false, true);
                    avatar.LoadRawTextureData(array);
                    avatar.Apply();
                    avatar = avatar.MirrorTexture(false, true);
                }
            }
            // A failed size or pixel read still calls back, with a null avatar.
            callback(id, avatar);
        }
    }
}
