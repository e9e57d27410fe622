/*
 * Extends Unity's ISocialPlatform with a per-platform service surface: configuration switches,
 * device ids, capture recording and broadcasting, local push notifications, multiplayer game
 * sessions, local profiles, avatars with a cache, friends and invites. Session and invite
 * operations report through callbacks rather than return values, while the recording calls return
 * bool. Several members take a local user or profile index, with 0 as the default, so one platform
 * object can serve more than one local player.
 */
using System;
using System.Collections.Generic;
using MW2.Database;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers.SocialPlatforms
{
	public interface IPlatform : ISocialPlatform
	{
		int                     platformIndex         { get; }
		bool                    offlineMode           { get; }
		BaseSocialPlatform.PlatformConfigBase config  { get; }
		bool                    nameSaveByDefault     { get; }
		bool                    nameSaveByDefaultSilent{ get; }
		bool                    guestLoginOnFail      { get; }
		bool                    required              { get; }
		bool                    canChangePlayer       { get; }
		bool                    showCustomInviteUI    { get; }
		bool                    fallbackToEmailPassword { get; }
		
		string GetDeviceID(int localUserIndex);
		
		bool  IsReadyForRecording();
		bool  IsRecordingPreviewAvailable();
		bool  IsReadyForBroadcasting();
		bool  IsRecording();
		bool  IsBroadcasting();
		bool  StartRecording(RecordingParameters parameters);
		bool  StopRecording();
		bool  ShowRecordingPreview();
		bool  DiscardLastRecord();
		void  StartBroadcasting(BroadcastingParameters parameters);
		void  StopBroadcasting();

		void ClearAllLocalPushNotifications();
		void RegisterLocalPushNotification(int secondsFromNow, LocalizationKey keyHeader, LocalizationKey keyBody);

		string          GetCurrentGameSessionId();
		IGameSession    GetCurrentGameSession();
		void            EndCurrentGameSession();
		void            EndAllGameSessions();
		/// <summary>
		/// Answers only through its callback, which gets a bool and the session.
		/// </summary>
		void            LoadSession(string sessionId, Action<bool, IGameSession> callback);
		void            GetActiveGameSessions(Action<bool, string[], string[]> callback);
		/// <summary>
		/// customMessageText and customMessageImage are optional and default to null; the callback
		/// gets a bool and an IProfile.
		/// </summary>
		void            ShowInviteUI(string sessionId, Action<bool, IProfile> callback, string customMessageText = null, Texture2D customMessageImage = null);
		void            BeginGameSession(GameSession.CustomData customData, Action<bool, string> callback);
		/// <summary>
		/// Overloaded: a session can be ended by its string id or, in the next overload, by a long
		/// room id.
		/// </summary>
		void            EndGameSession(string sessionId);
		void            EndGameSession(long roomId);
		void            CheckSessions(Action<bool> callback = null);

		
		
		bool            IsReady();
		void            SetOfflineMode(bool state);
		Texture2D       GetAvatar(string userId);
		Texture2D       GetAvatar(int avatarIndex, string userId);
		void            AddOtherFriends(List<IProfile> list);
		void            ClearOtherFriends();
		/// <summary>
		/// Takes a ProfileResponseTO for the slot at index, default 0; GetLocalProfileForEdit
		/// returns the concrete LocalProfile, GetLocalProfile only the ILocalProfile view.
		/// </summary>
		void            SetLocalProfile(ProfileResponseTO data, int index = 0);
		LocalProfile    GetLocalProfileForEdit(int index = 0);
		ILocalProfile   GetLocalProfile(int index = 0);
		List<ILocalProfile> GetLocalProfiles();
		/// <summary>
		/// userData is optional and defaults to null; IsInvited, CanBeInvited and DropInvite take
		/// the same IProfile.
		/// </summary>
		void            Invite(IProfile profile, string userData = null);
		bool            IsInvited(IProfile profile);
		bool            CanBeInvited(IProfile profile);
		void            DropInvite(IProfile profile);
		bool            AddAchievement(AchievementInfo achievement);
		
		/// <summary>
		/// AddAvatarsToCache takes an array of user ids and an array of textures; AddAvatarToCache
		/// takes a single pair.
		/// </summary>
		void AddAvatarsToCache(string[] userIDs, Texture2D[] avatars);
		void AddAvatarToCache(string userID, Texture2D avatar);
		
		void Update();
		void SetupPlatformId(UserInfoSocialBaseTO data);
		void LogoutByIndex(int localPlayerIndex);
	}
}
