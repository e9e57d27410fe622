/*
 * Project-level carousel type that adds nothing to the windows library carousel.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components
{
    public class CarouselComponent : UnityEngine.UI.Windows.Components.CarouselComponent
    {
        
    }
}
