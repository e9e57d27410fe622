/*
 * Empty base placing this screen under LocalMultiplayerContainer.
 */
namespace MW2.UI.Consoles.LocalMultiplayer.AddLocalPlayer
{	
	public class AddLocalPlayerScreenBase : LocalMultiplayerContainer
	{}
}
