/*
 * Empty subclass of ConsolesContainer that adds no members of its own.
 */
namespace MW2.UI.Consoles.Common
{
	using MW2.UI.Consoles;

	public class CommonContainerBase : ConsolesContainer
	{
	}
}
