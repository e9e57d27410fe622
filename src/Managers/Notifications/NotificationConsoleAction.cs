namespace MW2.Managers.Notifications
{
	/// <summary>
	/// A console command line sent by the server; the notifications popup runs it.
	/// </summary>
	public class NotificationConsoleAction : NotificationBase, INotificationConsoleAction
	{
		public string action;

		public string GetAction()
		{
			return this.action;
		}
	}
}
