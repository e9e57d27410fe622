/*
 * Notification variant that carries an action string via GetAction.
 */
using MW2.Database;
using MW2.ServerApi;
using MW2.UI.Menu.MultiplayerCustomTab;
using UnityEngine;

namespace MW2.Managers.Notifications
{
	public interface INotificationConsoleAction : INotification
	{
		string GetAction();
	}
}
