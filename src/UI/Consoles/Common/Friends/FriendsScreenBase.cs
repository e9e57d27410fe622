/*
 * Empty base that places the friends screen under CommonContainer.
 */
namespace MW2.UI.Consoles.Common.Friends
{
	public class FriendsScreenBase : CommonContainer
	{}
}
