namespace MW2.Managers.Notifications
{
	/// <summary>
	/// The sender accepted this player's friend request.
	/// </summary>
	public class NotificationFriendAccept : NotificationText, INotificationSender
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
