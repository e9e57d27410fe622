
/*
 * Empty base for the friends screen; it adds nothing to CommonContainer.
 */
namespace MW2.UI.Mobile.Common.Friends
{
	public class FriendsScreenBase : CommonContainer
	{
		
	}
}
