namespace MW2.Managers.Notifications
{
	/// <summary>
	/// Offers to merge this device's profile into another one (index, server id and social id of
	/// that profile).
	/// </summary>
	public class NotificationProfileMerge : NotificationAcceptable, INotificationProfileMerge
	{
		public int profileIndex;
		public long profileId;
		public string socialId;

		public int GetProfileIndex()
		{
			return this.profileIndex;
		}

		public long GetProfileId()
		{
			return this.profileId;
		}

		public string GetSocialId()
		{
			return this.socialId;
		}
	}
}
