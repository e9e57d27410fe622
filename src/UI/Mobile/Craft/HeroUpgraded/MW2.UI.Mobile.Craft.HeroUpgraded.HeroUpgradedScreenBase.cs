/*
 * Empty class that makes the upgraded-hero screen a CraftContainer.
 */
using UnityEngine.UI.Windows;

#pragma warning disable
namespace MW2.UI.Mobile.Craft.HeroUpgraded {
    public class HeroUpgradedScreenBase : CraftContainer {}
}
