using MW2.Gameplay;
using MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.Managers.Notifications
{
	/// <summary>
	/// An invitation into the sender's room, to play (Client) or to watch (Spectator).
	/// </summary>
	public class NotificationGameRequest : NotificationAcceptable, INotificationGameRequest
	{
		public long senderId;
		public string senderName;
		public long roomId;
		public BattleType matcher;
		public ClientType clientType;

		public long GetSenderId()
		{
			return this.senderId;
		}

		public string GetSenderName()
		{
			return this.senderName;
		}

		public long GetRoomId()
		{
			return this.roomId;
		}

		public BattleType GetBattleType()
		{
			return this.matcher;
		}

		public ClientType GetClientType()
		{
			return this.clientType;
		}
	}
}
