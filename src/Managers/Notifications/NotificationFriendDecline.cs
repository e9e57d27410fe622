namespace MW2.Managers.Notifications
{
	/// <summary>
	/// The sender declined this player's friend request.
	/// </summary>
	public class NotificationFriendDecline : NotificationText, INotificationSender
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
