namespace MW2.Managers.Notifications
{
	/// <summary>
	/// A message from the game itself (server notices, news).
	/// </summary>
	public class NotificationSystem : NotificationText
	{
	}
}
