/*
 * Declares the base type of RequestPopupScreen as an empty subclass of MobileContainer.
 */
using UnityEngine;
using ButtonComponent = UnityEngine.UI.Windows.Components.ButtonComponent;
using CarouselComponent = UnityEngine.UI.Windows.Components.CarouselComponent;
using LinkerComponent = UnityEngine.UI.Windows.Components.LinkerComponent;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.RequestPopup
{
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;


    /// <summary>
    /// Adds no members; RequestPopupScreen gets its window behaviour directly from MobileContainer.
    /// </summary>
    public class RequestPopupScreenBase : MobileContainer
    {
        
    }

}
