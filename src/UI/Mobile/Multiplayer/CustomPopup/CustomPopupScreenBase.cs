/*
 * Empty subclass of MultiplayerContainer that CustomPopupScreen derives from.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Utilities;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup {
	public class CustomPopupScreenBase : MultiplayerContainer {
	}
}
