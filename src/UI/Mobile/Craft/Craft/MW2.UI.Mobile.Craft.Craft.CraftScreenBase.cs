/*
 * Empty class that makes the craft screen a CraftContainer.
 */
using UnityEngine.UI.Windows;

#pragma warning disable
namespace MW2.UI.Mobile.Craft.Craft {
    public class CraftScreenBase : CraftContainer {}
}
