/*
 * Empty base for the map chooser on the local multiplayer container.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.LocalMultiplayer.MapsChooser
{
    public class MapsChooserScreenBase : LocalMultiplayerContainer
    {
    }
}
