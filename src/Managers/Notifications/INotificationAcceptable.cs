/*
 * Adds accept and decline actions to a text notification, with a byte status of None, Accepted or
 * Declined.
 */
namespace MW2.Managers.Notifications
{
	public enum NotificationAcceptStatus : byte
	{
		None     = 0,
		Accepted = 1,
		Declined = 2,
	}
	
	public interface INotificationAcceptable : INotificationText
	{
		NotificationAcceptStatus GetAcceptStatus();
		void                     Accept();
		void                     Decline();
	}
}
