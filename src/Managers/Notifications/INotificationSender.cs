/*
 * Exposes a notification sender's long id and name.
 */
namespace MW2.Managers.Notifications
{
	public interface INotificationSender
	{
		long   GetSenderId();
		string GetSenderName();
	}
}
