/*
 * Game request notification combining sender data and accept or decline handling with a room id,
 * battle type and client type.
 */
using MW2.Database;
using MW2.Gameplay;
using MW2.UI.Menu.MultiplayerCustomTab;
using UnityEngine;

namespace MW2.Managers.Notifications
{
	public interface INotificationGameRequest : INotificationSender, INotificationAcceptable
	{
		long                          GetRoomId();
		BattleType                    GetBattleType();
		ClientType                    GetClientType();
	}
}
