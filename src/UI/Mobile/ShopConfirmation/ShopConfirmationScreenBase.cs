/*
 * Declares the empty base type for the confirmation screen. It derives from MobileContainer, and
 * ShopConfirmationScreen holds all of the behaviour layered on top of it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

using MW2.Database;
using MW2.Managers;

namespace MW2.UI.Mobile.ShopConfirmation {
    using UnityEngine.UI.Windows.Components;
    
    public class ShopConfirmationScreenBase : MobileContainer {
    }
}
