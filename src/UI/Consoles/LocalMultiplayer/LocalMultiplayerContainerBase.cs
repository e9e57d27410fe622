/*
 * Empty base linking local-multiplayer screens to ConsolesContainer.
 */
namespace MW2.UI.Consoles.LocalMultiplayer
{
	using MW2.UI.Consoles;
	
	public class LocalMultiplayerContainerBase : ConsolesContainer
	{}
}
