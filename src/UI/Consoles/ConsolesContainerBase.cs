/*
 * Empty base putting console containers under Container.
 */
namespace MW2.UI.Consoles
{
	using MW2.UI.Consoles.Common;
	
	public class ConsolesContainerBase : Container
	{}
}
