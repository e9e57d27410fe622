/*
 * Byte message kinds for the chat channel, grouped by numeric range, and chat message categories.
 */
using MW2.Gameplay;
using MW2.UI;
using MW2.UI.Menu;
using MW2.UI.Menu.MultiplayerCustomTab;
using System;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.ServerApi.Chat
{
	public enum Type : byte
	{
		/// <summary>
		/// Implicit values run from OnMsg 0 through OnStateList 7.
		/// </summary>
		OnMsg = 0,
		OnMember,
		OnHistory,
		GetHistory,
		OnMemberList,
		SetState,
		RegisterOnStateList,
		OnStateList,
		
		/// <summary>
		/// Notify kinds start at OnNotifyBase 16 and run to 22.
		/// </summary>
		OnNotifyBase = 16,
		OnNotifyFriendRequest = 17,
		OnNotifyFriendAccept  = 18,
		OnNotifyFriendDecline = 19,
		OnNotifyGameRequest   = 20,
		OnNotifyConsoleAction = 21,
		OnNotifySpectatorInvite=22,
		
		
		/// <summary>
		/// Outgoing notify actions use 32 to 35.
		/// </summary>
		DoNotifyRead     = 32,
		DoNotifyAccept   = 33,
		DoNotifyDecline  = 34,
		DoNotifyRemove   = 35
	}

	public enum ChatMessageType : byte
	{
		Common = 0,
		System,
		Admin
	}
}
