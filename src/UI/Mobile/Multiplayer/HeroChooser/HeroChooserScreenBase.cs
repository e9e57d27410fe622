/*
 * Empty base type placing the hero chooser under the multiplayer container.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser {
	public class HeroChooserScreenBase : MultiplayerContainer { }
}
