
/*
 * Empty base for the leagues screen; it adds nothing to CommonContainer.
 */
namespace MW2.UI.Mobile.Common.Leagues
{
    public class LeaguesScreenBase : CommonContainer
	{
		
	}
}
