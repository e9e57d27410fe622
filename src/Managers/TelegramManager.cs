using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers
{
	/// <summary>
	/// Posts the player's status to the game's Telegram channel. The address comes from the
	/// localization key Telegram|Settings|StatusUrl, a web address with {0} for the player's name;
	/// without one (or without a connection) nothing is sent. The request is not waited for.
	/// </summary>
	public static class TelegramManager
	{
		public const string STATUS_URL_KEY = "Telegram|Settings|StatusUrl";

		public static void SendStatus(string userName)
		{
			var url = LocalizationSystem.Get(STATUS_URL_KEY);
			if (string.IsNullOrEmpty(url) == true || url.Contains("://") == false) return;
			if (OfflineManager.GetNetworkReachability() == NetworkReachability.NotReachable) return;

			UnityWebRequest.Post(string.Format(url, Uri.EscapeDataString(userName ?? string.Empty)), string.Empty).SendWebRequest();
		}
	}
}
