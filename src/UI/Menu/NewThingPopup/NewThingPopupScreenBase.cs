/*
 * Empty MenuContainer base for the new-thing popup screen.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Menu.NewThingPopup
{
    public class NewThingPopupScreenBase : MenuContainer
    {
    }
}
