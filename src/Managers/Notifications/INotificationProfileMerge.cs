/*
 * Acceptable notification naming a profile by index, profile id and social id.
 */
using MW2.Database;
using UnityEngine;

namespace MW2.Managers.Notifications
{
	public interface INotificationProfileMerge : INotificationAcceptable
	{
		int    GetProfileIndex();
		long   GetProfileId();
		string GetSocialId();
	}
}
