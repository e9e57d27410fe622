using MW2.Database;
using MW2.Gameplay;
using MW2.Managers.Notifications;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.MultiplayerCustomTab
{
	/// <summary>
	/// Implicit values: None 0, Host 1, Client 2, Spectator 3, Split 4. INotificationGameRequest returns
	/// this type.
	/// </summary>
	public enum ClientType : byte
	{
		None,
		Host,
		Client,
		Spectator,
		Split
	}
}
