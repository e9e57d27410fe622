namespace MW2.Managers.Notifications
{
	/// <summary>
	/// A text notification the player answers; status records the answer.
	/// </summary>
	public class NotificationAcceptable : NotificationText, INotificationAcceptable
	{
		public NotificationAcceptStatus status;

		public NotificationAcceptStatus GetAcceptStatus()
		{
			return this.status;
		}

		public void Accept()
		{
			this.status = NotificationAcceptStatus.Accepted;
		}

		public void Decline()
		{
			this.status = NotificationAcceptStatus.Declined;
		}
	}
}
