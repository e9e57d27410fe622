/*
 * Multiplayer base type over ConsolesContainer; it declares no members of its own.
 */
namespace MW2.UI.Consoles.Multiplayer {
	public class MultiplayerContainerBase : ConsolesContainer {
		
	}
}
