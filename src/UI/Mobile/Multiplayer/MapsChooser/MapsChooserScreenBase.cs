/*
 * Empty base type placing the maps chooser under the multiplayer container.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.MapsChooser {
	public class MapsChooserScreenBase : MultiplayerContainer { }
}
