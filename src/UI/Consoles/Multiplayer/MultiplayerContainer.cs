/*
 * Concrete multiplayer container type; it adds nothing to its base class.
 */
namespace MW2.UI.Consoles.Multiplayer {
	public class MultiplayerContainer : MultiplayerContainerBase
	{
		
	}
}
