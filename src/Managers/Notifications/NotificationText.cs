namespace MW2.Managers.Notifications
{
	/// <summary>
	/// subject and body are localization keys.
	/// </summary>
	public class NotificationText : NotificationBase, INotificationText
	{
		public string subject;
		public string body;

		public string GetSubject()
		{
			return this.subject;
		}

		public string GetBody()
		{
			return this.body;
		}
	}
}
