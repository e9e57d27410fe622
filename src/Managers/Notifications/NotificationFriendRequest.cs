/*
 * Carries the sender id and name of a friend request and returns them through the interface
 * getters.
 */
namespace MW2.Managers.Notifications
{
	public class NotificationFriendRequest : NotificationAcceptable, INotificationFriendRequest
	{
		public long senderId;
		public string senderName;

		public long GetSenderId()
		{
			return this.senderId;
		}

		public string GetSenderName()
		{
			return this.senderName;
		}
	}
}
