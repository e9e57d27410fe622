namespace MW2.Managers.Notifications
{
	/// <summary>
	/// Another player asks to become a friend; accepting or declining answers the sender.
	/// </summary>
	public interface INotificationFriendRequest : INotificationSender, INotificationAcceptable
	{
	}
}
