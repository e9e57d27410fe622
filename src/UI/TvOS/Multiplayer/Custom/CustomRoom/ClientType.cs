/*
 * Byte client role for the tvOS custom room: Host 0 or Client 1.
 */
using MW2.Database;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Managers.Notifications;
using MW2.Managers.SocialPlatforms;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using Random = UnityEngine.Random;

namespace MW2.UI.TvOS.Multiplayer.Custom.CustomRoom
{
	/// <summary>
	/// Shares its name with the MultiplayerCustomTab ClientType, where Host is 1, so the two do not
	/// match by value.
	/// </summary>
	public enum ClientType : byte
	{
		Host,
		Client
	}
}
