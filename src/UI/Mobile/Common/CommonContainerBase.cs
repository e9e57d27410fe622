
/*
 * Declares two empty container types: CommonContainer derives from CommonContainerBase, which
 * derives from MobileContainer.
 */
namespace MW2.UI.Mobile.Common
{
	public class CommonContainer : CommonContainerBase
	{
		
	}

	public class CommonContainerBase : MobileContainer
	{
		
	}
}
