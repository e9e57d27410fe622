/*
 * Shared behaviour for social platform back ends. It keeps four local player profile slots, filled
 * from server profile responses and ticked each update, and merges friend lists. It also tracks
 * invites and game sessions, turning other players' active sessions into game request
 * notifications. First-run language selection and avatar lookup with a cache live here too.
 * Subclasses must supply a PlatformConfigBase through config, because the flag properties and
 * TrySetDefaultLanguage read it directly. Achievements, leaderboards, recording and push features
 * are no-op or failing defaults for subclasses to override.
 */
using MW2.Database.Managers;
using MW2.Managers.Notifications;
using MW2.ServerApi;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;

namespace MW2.Managers.SocialPlatforms {

	public abstract class BaseSocialPlatform : ISocialPlatform, IPlatform {

		/// <summary>
		/// Per-platform behaviour flags with base defaults; a platform subclass overrides only the
		/// ones whose values differ.
		/// </summary>
		public abstract class PlatformConfigBase {

			protected PlatformConfigBase() {
			}

			public virtual bool canChangePlayer { get { return false; } }
			public virtual bool nameSaveByDefault { get { return false; } }
			public virtual bool nameSaveByDefaultSilent { get { return false; } }
			public virtual bool guestLoginOnFail { get { return false; } }
			public virtual bool required { get { return false; } }
			public virtual bool gameSessionSupported { get { return false; } }
			public virtual bool fallbackToEmailPassword { get { return true; } }
			public virtual float authTimeout { get { return -1f; } }
			public virtual bool settingsShowLanguage { get { return true; } }
			public virtual bool pushNotificationsSupported { get { return false; } }
			/// <summary>
			/// Null or empty means TrySetDefaultLanguage removes no languages from the localization
			/// system.
			/// </summary>
			public virtual SystemLanguage[] ignoredLanguages { get { return null; } }

		}

		public MonoBehaviour mono;

		public virtual int platformIndex { get { return 0; } }

		public virtual ILocalUser localUser { get { return this.GetLocalProfile(0); } }

		/// <summary>
		/// Base returns null, so any concrete platform must override this before the forwarding
		/// properties below or TrySetDefaultLanguage are used, or they throw a
		/// NullReferenceException.
		/// </summary>
		public virtual PlatformConfigBase config { get { return null; } }

		public bool fallbackToEmailPassword { get { return this.config.fallbackToEmailPassword; } }
		public bool canChangePlayer { get { return this.config.canChangePlayer; } }
		public bool nameSaveByDefault { get { return this.config.nameSaveByDefault; } }
		public bool nameSaveByDefaultSilent { get { return this.config.nameSaveByDefaultSilent; } }
		public bool guestLoginOnFail { get { return this.config.guestLoginOnFail; } }
		public bool required { get { return this.config.required; } }
		/// <summary>
		/// Custom invite UI is exposed only when the platform config reports game session support.
		/// </summary>
		public bool showCustomInviteUI { get { return this.config.gameSessionSupported; } }
		public float authTimeout { get { return this.config.authTimeout; } }

		/// <summary>
		/// This session used for invites
		/// </summary>
		IGameSession currentGameSession;
		bool _offlineMode = false;
		public bool offlineMode {
			get { return this._offlineMode; }
			private set { this._offlineMode = value; }
		}

		private bool isReady = false;
		/// <summary>
		/// Server user ids this platform has invited; Invite keeps entries unique, IsInvited reads
		/// them and DropInvite removes them.
		/// </summary>
		private List<long> invitationsSent = new List<long>();
		/// <summary>
		/// Avatars keyed by platform user id; AddAvatarToCache overwrites any existing entry, and
		/// GetAvatar(string) consults it only after the local user and friends.
		/// </summary>
		private Dictionary<string, Texture2D> avatarsCache = new Dictionary<string, Texture2D>();

		#region Local profiles managment

		/// <summary>
		/// Four slots are created eagerly. Repeat only fixes the count and Select swaps each null
		/// for a fresh LocalProfile. Slot 0 is the primary player, used by localUser, friend
		/// handling and purchase timing.
		/// </summary>
		private readonly List<ILocalProfile> localProfiles = Enumerable.Repeat<ILocalProfile>(null, 4).Select(x => new LocalProfile()).OfType<ILocalProfile>().ToList<ILocalProfile>();
		/// <summary>
		/// Set true by SetLocalProfile; Update stops ticking at the first slot still false.
		/// </summary>
		private readonly bool[] localProfileReceived = new bool[4];
		/// <summary>
		/// UTC time of the last tick per slot; SetLocalProfile resets it so the first Update delta
		/// is measured from when the profile arrived.
		/// </summary>
		private readonly DateTime[] lastUpdateDateTime = Enumerable.Repeat<DateTime>(new DateTime(), 4).ToArray<DateTime>();
		public int localProfilesCount { get { return localProfiles.Count; } }

		/// <summary>
		/// Copies a server profile response into slot index, which must be 0 to 3. SetupPlatformId
		/// on the active platform runs first and may rewrite data.platformId before it is stored as
		/// the user id; the base version nulls it.
		/// </summary>
		public void SetLocalProfile(ProfileResponseTO data, int index = 0) {

			SocialUtils.GetActive().SetupPlatformId(data);

			var localProfile = (ILocalProfile)this.GetLocalProfile(index) as LocalProfile;

			localProfile.SetPlatform(NetworkManager.GetCurrentPlatform());

			localProfile.SetCanBeInvited(false);
			localProfile.SetCreateTs(data.createTs);
			localProfile.SetUserID(data.platformId);
			localProfile.SetServerUserId(data.userId);
			localProfile.SetCallbackRaiseInCurrentFrame();
			localProfile.SetTestVariant(data.testVariant);
			localProfile.UnsetCallbackRaiseInCurrentFrame();
			localProfile.SetUserName(data.name);

			localProfile.SetLeagueIndex(data.leagueIndex);
			localProfile.SetLeaguePlace(data.leaguePlace);
			localProfile.SetLeagueRating(data.leagueRating);
			localProfile.SetBestLeagueIndex(data.bestLeagueIndex);
			localProfile.SetBestLeaguePlace(data.bestLeaguePlace);
			localProfile.SetBestLeagueRating(data.bestLeagueRating);
			localProfile.SetExperience(data.exp);

			localProfile.SetAvatarIndexRaw(data.avatarIndex);
			localProfile.SetAvatarBorderIndexRaw(data.avatarBorderIndex);
			localProfile.SetAvailableAvatars(data.availableAvatars);
			localProfile.SetAvailableAvatarBorders(data.availableAvatarBorders);

			localProfile.SetHeroClientId(data.heroClientId);
			localProfile.SetStatistic(data.stat);
			localProfile.SetThings(data.things);
			localProfile.SetSocials(data.socials);
			localProfile.SetHeroes(data.heroes);
			localProfile.SetOffers(data.offers);
			localProfile.SetResources(data.gold, data.gems);
			localProfile.SetChests(data.chests);
			localProfile.SetNameIsDefault(data.nameIsDefault);
			localProfile.SetFlags(data.flags);
			localProfile.SetBinData(data.data);

			localProfile.SetEnergy(data.energy, data.energyMax, data.energySec, data.energyChargeSec);

			localProfile.SetCargoes(data.cargoes);

			localProfile.hero90 = new Hero90(data.hero90);
			
			// -------------------- set user meta -------------
			var user = UnityEngine.UI.Windows.UserInfo.User.instance;
			// The global UserInfo instance is written from whichever slot was set most recently,
			// not only slot 0.
			user.id = data.userId;
			user.customParameter = data.testVariant.ToString();
			user.version = ProductInfo.VERSION.ToString();
			//------------------------------------------------
			
			this.lastUpdateDateTime[index] = DateTime.UtcNow;
			
			// Marked only after the timestamp is set, so Update never ticks this slot with a delta
			// taken from the default DateTime.
			this.localProfileReceived[index] = true;
			
			// Runs after the league fields above are stored, so the refresh sees this response's
			// values.
			LeaguesManager.RefreshMyLeaguePlace();

		}

		/// <summary>
		/// Ticks timers using wall-clock UTC time elapsed since the previous call rather than a
		/// frame delta. For example, if 0.5 s passed, dt is 0.5 and energy, hero charge, chests,
		/// offers and the Hero90 chest all advance by 0.5 s.
		/// </summary>
		public virtual void Update() {

			for (var i = 0; i < localProfilesCount; ++i) {

				// This is a return, not a continue, so slots after the first unreceived one are
				// not ticked on this call.
				if (this.localProfileReceived[i] == false) return;

				var currentTime = DateTime.UtcNow;
				var diff = currentTime - this.lastUpdateDateTime[i];
				// The timestamp advances before the isActive check, so an inactive slot does not
				// build up time to apply later.
				this.lastUpdateDateTime[i] = currentTime;
				var dt = (float)diff.TotalSeconds;

				var localProfile = this.GetLocalProfileForEdit(i);

				if (localProfile.isActive == false) continue;
				
				localProfile.SubtractEnergyTime(dt);
				localProfile.TickHeroesCharge(dt);
				localProfile.SubtractChests(dt);
				localProfile.TickOffers(dt);
				localProfile.SubtractHero90Chest(dt);

				// Purchase timers advance once per call, driven by slot 0's delta.
				if (i == 0) {

					PurchasesManager.instance.UpdateTime(dt);

				}

			}

		}

		/// <summary>
		/// The cast yields null if the slot holds an ILocalProfile that is not a LocalProfile.
		/// </summary>
		public LocalProfile GetLocalProfileForEdit(int index = 0) {

			return (ILocalProfile)this.GetLocalProfile(index) as LocalProfile;

		}

		public ILocalProfile GetLocalProfile(int index = 0) {

			return localProfiles[index];

		}

		/// <summary>
		/// Returns the internal list itself, so callers' changes affect the slots.
		/// </summary>
		public List<ILocalProfile> GetLocalProfiles() {

			return this.localProfiles;

		}

		#endregion

		#region Authentication

		public abstract void Authenticate(ILocalUser user, Action<bool> callback);

		/// <summary>
		/// Slot 0 gets the bare device identifier; slot 2, for example, gets the identifier
		/// followed by "_2".
		/// </summary>
		public virtual string GetDeviceID(int localUserIndex) {
			
			return SystemInfo.deviceUniqueIdentifier + this.GetLocalUserPostfix(localUserIndex);

		}

		protected string GetLocalUserPostfix(int localUserIndex) {

			if (localUserIndex != 0) return string.Format("_{0}", localUserIndex);
			return string.Empty;

		}

		public virtual bool IsReady() {
			return isReady;
		}

		public virtual void SetReady(bool state) {
			isReady = state;
		}

		public void SetOfflineMode(bool state) {
			this.offlineMode = state;
		}

		/// <summary>
		/// Base platforms carry no platform id; overrides may fill it from the response.
		/// </summary>
		public virtual void SetupPlatformId(UserInfoSocialBaseTO data) {
			
			data.platformId = null;
			
		}

		/// <summary>
		/// Replaces the slot with a blank profile. localProfileReceived and the timestamp for that
		/// index are left as they are, so Update keeps ticking the new profile.
		/// </summary>
		public void LogoutByIndex(int localPlayerIndex) {

			this.localProfiles[localPlayerIndex] = new LocalProfile();

		}

		// Simple creates new array and send it all to our local player so that it may process and set up actual ones
		public virtual void ClearOtherFriends() {

			// Resets slot 0's friends to an empty array.
			this.GetLocalProfileForEdit(0).SetFriends(new IUserProfile[0]);

		}

		// Should be overridden on particular managers
		public virtual void AddOtherFriends(List<IProfile> list) {}

		/// <summary>
		/// Merges slot 0's friends into list by id. For example, if list holds A and the friends
		/// are A and B, then A is tagged with listType in place, and B is tagged and appended.
		/// </summary>
		public void AddOtherFriends(FriendsListType listType, List<IProfile> list) {

			var socialFriendsArray = ((ILocalUser)this.GetLocalProfile(0)).friends;
			
			if (socialFriendsArray != null) {
				
				for (var i = 0; i < socialFriendsArray.Length; i++) {
					
					var socialFriend = socialFriendsArray[i] as IProfile;
					var testFriend = list.FirstOrDefault(x => x.id == socialFriend.id);
					if (testFriend == null) {

						socialFriend.AddToFriendList(listType);
						list.Add(socialFriend);

					} else {

						testFriend.AddToFriendList(listType);

					}
					
				}

			}
			
		}

		/// <summary>
		/// Searches the friends of localUser, which is slot 0 by default; returns null when no id
		/// matches.
		/// </summary>
		public IUserProfile GetFriend(string platformUserId) {

			return this.localUser.friends.FirstOrDefault<IUserProfile>(x => x.id == platformUserId);

		}

		/// <summary>
		/// The base version only records the invite without sending anything; duplicate ids are not
		/// added twice.
		/// </summary>
		public virtual void Invite(IProfile profile, string userData = null) {
			
			if (this.invitationsSent.Contains(profile.serverUserId) == false)
				this.invitationsSent.Add(profile.serverUserId);

		}

		public virtual bool IsInvited(IProfile profile) {

			return this.invitationsSent.Contains(profile.serverUserId);

		}
		
		/// <summary>
		/// A null profile, or one in any state other than Online, cannot be invited.
		/// </summary>
		public virtual bool CanBeInvited(IProfile profile) {
			
			return profile != null && profile.state == UserState.Online;
			
		}
		
		public virtual void DropInvite(IProfile profile) {

			this.invitationsSent.Remove(profile.serverUserId);

		}

		#endregion

		#region Gaming session

		public virtual IGameSession GetCurrentGameSession() {
			return this.currentGameSession;
		}
		

		protected void SetCurrentGameSession(IGameSession currentGameSession) {
			this.currentGameSession = currentGameSession;
		}
		
		/// <summary>
		/// With no current session the id passed is null; the base EndGameSession(string) ignores
		/// the id and just clears the current session.
		/// </summary>
		public virtual void EndCurrentGameSession() {
			this.EndGameSession(this.GetCurrentGameSessionId());
		}

		public virtual string GetCurrentGameSessionId() {
			if (currentGameSession != null) {
				return currentGameSession.id;
			}
			
			return null;
		}

		public virtual bool AddAchievement(MW2.Database.AchievementInfo achievement) {
			
			return false;
				
		}

		public virtual void EndAllGameSessions() {
			
		}

		public virtual void LoadSession(string sessionId, Action<bool, IGameSession> callback) {

			callback(false, null);

		}

		public virtual void GetActiveGameSessions(Action<bool, string[], string[]> callback) {
			
			callback(false, null, null);

		}

		public virtual void ShowInviteUI(string sessionId, Action<bool, IProfile> callback, string customMessageText = null, Texture2D customMessageImage = null) {

			callback(false, null);

		}

		public virtual void BeginGameSession(GameSession.CustomData customData, Action<bool, string> callback) {

			callback(false, string.Empty);

		}

		public virtual void EndGameSession(string sessionId) {

			this.SetCurrentGameSession(null);

		}

		/// <summary>
		/// Ends and forgets the first session from CheckSessions whose custom data matches roomId.
		/// Removing inside the loop is fine because of the immediate break.
		/// </summary>
		public virtual void EndGameSession(long roomId) {

			for (var i = 0; i < this.lastSessions.Count; ++i) {

				var item = this.lastSessions[i];
				var customData = item.GetData();
				if (customData.roomId == roomId) {

					this.EndGameSession(item.id);
					this.lastSessions.RemoveAt(i);
					break;

				}

			}

		}

		/// <summary>
		/// Sessions from other players found by the last successful CheckSessions, each of which
		/// raised a notification; used by EndGameSession(long).
		/// </summary>
		private List<IGameSession> lastSessions = new List<IGameSession>();
		/// <summary>
		/// Queries active sessions and loads each one. Every session sent by someone other than the
		/// active platform's slot 0 user becomes a game request notification. callback receives
		/// only the list query result and does not wait for the loads unless they complete
		/// synchronously. With the base defaults the query fails, so nothing is loaded and callback
		/// gets false.
		/// </summary>
		public virtual void CheckSessions(Action<bool> callback = null) {
			
			GetActiveGameSessions((result, sessionIds, titles) => {
				
				// A failed query or an empty list leaves lastSessions from the previous check
				// intact.
				if (result == true && sessionIds.Length > 0) {
					
					lastSessions.Clear();

					for (var i = 0; i < sessionIds.Length; ++i) {
						
						var item = sessionIds[i];

						LoadSession(item, (r, session) => {

							if (r == true) {

								var customData = session.GetData();
								// Skips the player's own sessions and sessions whose custom data
								// is null.
								if (customData != null && customData.senderId != SocialUtils.GetActive().GetLocalProfile().serverUserId) {
									
									MW2.Managers.Notifications.NotificationGameRequest notification = new NotificationGameRequest() {
									
										id = NotificationsManager.GetNextId(),
										timestamp = 0,
										isNew = true,
										lifetime = 30f,
										priority = NotificationPriority.Warning,
										subject = "Notifications|GameRequest|Subject",
										body = "Notifications|GameRequest|Body",
										status = MW2.Managers.Notifications.NotificationAcceptStatus.None,
										senderId = customData.senderId,
										senderName = customData.senderName,
										roomId = customData.roomId

									};

									NotificationsManager.AddNew(notification);
									lastSessions.Add(session);

								}

							}

						});

					}

				}

				if (callback != null) callback(result);

			});

		}

		#endregion

		#region Language

		public virtual bool IsCustomEnglishLanguage() {
			
			// if platform uses language selection and English language selected
			
			return false;
			
		}

		/// <summary>
		/// Ignored languages are removed on every call. The system language is applied only on
		/// first run, tracked by the User.Language.Default PlayerPrefs flag. For example,
		/// ChineseTraditional becomes "chinese" and is matched against the trimmed, lowercased
		/// list. The flag is set even with no match, so later calls return false without changing
		/// the language.
		/// </summary>
		public bool TrySetDefaultLanguage() {
			var ignored = this.config.ignoredLanguages;
			if (ignored != null && ignored.Length > 0) {
				for (int i = 0; i < ignored.Length; i++) {
					LocalizationSystem.RemoveLanguage(ignored[i]);
				}
			}

			var wasSet = PlayerPrefs.GetInt("User.Language.Default", 0) == 1;
			
			if (wasSet == false) {

				var sysLang = Application.systemLanguage;
				if (IsCustomEnglishLanguage() == false) {
					
					// equalize all chinese variants to chinese
					if (sysLang == SystemLanguage.ChineseSimplified || sysLang == SystemLanguage.ChineseTraditional) {
						sysLang = SystemLanguage.Chinese;
					}
					
				} else {

					// Platforms reporting a custom English selection force English regardless of
					// the system language.
					sysLang = SystemLanguage.English;

				}

				var lang = sysLang.ToString();
				var languages = LocalizationSystem
					.GetLanguagesListString()
					.Select(x => x.Trim().ToLower())
					.ToArray<string>();

				var index = System.Array.IndexOf(languages, lang.ToLower());
				if (index >= 0) LocalizationSystem.SetLanguageIndex(index);
				PlayerPrefs.SetInt("User.Language.Default", 1);

				return true;

			}

			return false;

		}

		#endregion

		#region IngameSocialPlatform

		/// <summary>
		/// Adapts the single-flag Authenticate to the two-argument callback, always passing an
		/// empty message.
		/// </summary>
		public virtual void Authenticate(ILocalUser user, Action<bool, String> callback) {
			this.Authenticate(user, result => {
				
				callback(result, string.Empty);
				
			});
		}

		public virtual IAchievement CreateAchievement() {
			return null;
		}

		public virtual ILeaderboard CreateLeaderboard() {
			return null;
		}

		public virtual bool GetLoading(ILeaderboard board) {
			return false;
		}

		public virtual void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {

		}

		public virtual void LoadAchievements(Action<IAchievement[]> callback) {

		}

		public virtual void LoadScores(ILeaderboard board, Action<bool> callback) {

		}

		public virtual void LoadScores(string leaderboardID, Action<IScore[]> callback) {

		}

		public virtual void ReportProgress(string achievementID, double progress, Action<bool> callback) {

		}

		public virtual void ReportScore(long score, string board, Action<bool> callback) {

		}

		public virtual void ShowAchievementsUI() {

		}

		public virtual void ShowLeaderboardUI() {

		}

		public virtual void LoadFriends(ILocalUser user, Action<bool> callback) {

		}

		/// <summary>
		/// The base version answers immediately with an empty array.
		/// </summary>
		public virtual void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) {
			
			callback(new IUserProfile[0]);
			
		}
		
		/// <summary>
		/// On a length mismatch nothing is cached at all.
		/// </summary>
		public void AddAvatarsToCache(string[] userIDs, Texture2D[] avatars) {

			if (userIDs.Length != avatars.Length) return;
			for (var i = 0; i < userIDs.Length; ++i) {

				this.AddAvatarToCache(userIDs[i], avatars[i]);

			}

		}
		
		public void AddAvatarToCache(string userID, Texture2D avatar) {

			if (this.avatarsCache.ContainsKey(userID) == false) {
				this.avatarsCache.Add(userID, avatar);
			} else {
				this.avatarsCache[userID] = avatar;
			}

		}

		/// <summary>
		/// An index equal to platformIndex means the platform's own avatar for userId. Any other
		/// index is 1-based into the database avatars, so index 3 returns the third texture.
		/// Out-of-range indices return null.
		/// </summary>
		public virtual Texture2D GetAvatar(int avatarIndex, string userId) {

			if (avatarIndex == this.platformIndex) {
				if (userId == null) return null;
				return this.GetAvatar(userId);
			}

			var avatars = DatabaseManager.GetSource<Texture2D[]>(db => db.avatars);

			var i = 0;
			foreach (var avatar in avatars) {

				if (i + 1 == avatarIndex) return avatar;
				++i;

			}

			return null;

		}

		/// <summary>
		/// Looks in Unity's Social.localUser, then its friends, then the cache; this platform's own
		/// profile slots are not consulted.
		/// </summary>
		public virtual Texture2D GetAvatar(string userId) {

			if (Social.localUser.id == userId) {

				return Social.localUser.image;

			}

			var friend = Social.localUser.friends.FirstOrDefault<IUserProfile>(x => x.id == userId);
			if (friend != null) {

				return friend.image;

			}

			Texture2D avatar;
			if (this.avatarsCache.TryGetValue(userId, out avatar) == true) {

				return avatar;

			}

			return null;

		}

		#endregion

		#region RecordingSocialPlatform

		public virtual bool IsReadyForRecording() {
			return false;
		}

		public virtual bool IsRecordingPreviewAvailable() {
			return false;
		}

		public virtual bool IsReadyForBroadcasting() {
			return false;
		}

		public virtual bool IsRecording() {
			return false;
		}

		public virtual bool IsBroadcasting() {
			return false;
		}

		public virtual bool StartRecording(RecordingParameters parameters) {
			return false;
		}

		public virtual bool StopRecording() {
			return false;
		}

		public virtual bool ShowRecordingPreview() {
			return false;
		}

		public virtual bool DiscardLastRecord() {
			return false;
		}

		public virtual void StartBroadcasting(BroadcastingParameters parameters) {
			
		}

		public virtual void StopBroadcasting() {
			
		}
		#endregion

		/// <summary>
		/// No-op default; platforms with push support override both methods.
		/// </summary>
		public virtual void ClearAllLocalPushNotifications() {
			
		}

		public virtual void RegisterLocalPushNotification(int secondsFromNow, LocalizationKey keyHeader, LocalizationKey keyBody) {
			
		}

	}

}
