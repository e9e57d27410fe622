/*
 * Empty base type placing the 2x2 popup under the multiplayer container.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.Match2x2Popup
{
	public class Match2x2PopupScreenBase : MultiplayerContainer
	{
	}
}
