/*
 * Abstract carousel item whose selection hooks do nothing unless a subclass overrides them.
 */
using UnityEngine.Events;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components
{
    public abstract class CarouselItemComponentBase : WindowComponent, ICarouselItemSelectable
    {
        public virtual void OnElementSelected(int index)
        {
        }

        public virtual void OnElementDeselected(int index)
        {
        }
    }
}
