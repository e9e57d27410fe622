/*
 * Notification variant with subject and body strings.
 */
namespace MW2.Managers.Notifications
{
	public interface INotificationText : INotification
	{
		string GetSubject();
		string GetBody();
	}
}
