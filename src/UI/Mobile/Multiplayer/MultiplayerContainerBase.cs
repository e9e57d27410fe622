/*
 * Empty base for multiplayer containers, deriving from the mobile container.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer {
	public class MultiplayerContainerBase : MobileContainer {
	}
}
