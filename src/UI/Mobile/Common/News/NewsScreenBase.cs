
/*
 * Empty base for the news screen; it adds nothing to CommonContainer.
 */
namespace MW2.UI.Mobile.Common.News
{
    public class NewsScreenBase : CommonContainer
	{
		
	}
}
