/*
 * Adds no members to UserProfile; SetFriends builds friend entries from it.
 */
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
	public class Profile : UserProfile
	{
	}
}
