/*
 * Empty class linking the craft screens to MobileContainer.
 */
using UnityEngine.UI.Windows;

#pragma warning disable
namespace MW2.UI.Mobile.Craft {
    public class CraftContainerBase : MobileContainer {}
}
