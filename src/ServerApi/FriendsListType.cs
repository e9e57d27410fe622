/*
 * Byte bit set of friend list sources: Common is 1, platforms 2 to 32, Bots 128.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;

namespace MW2.ServerApi
{
	public enum FriendsListType : byte
	{
		Common   = 1 << 0,
		Steam    = 1 << 1,	
		Facebook = 1 << 2,	
		PSN      = 1 << 3,	
		Apple    = 1 << 4,	
		Switch   = 1 << 5,
		
		Bots     = 1 << 7,
	}
}
