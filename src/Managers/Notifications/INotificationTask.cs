namespace MW2.Managers.Notifications
{
	/// <summary>
	/// Tells the player that a task is complete.
	/// </summary>
	public interface INotificationTask : INotificationText
	{
	}
}
