/*
 * Empty multiplayer container type deriving from its base; it adds no members.
 */
using MW2.UI.Menu;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer {
	public class MultiplayerContainer : MultiplayerContainerBase {}
}
