/*
 * Shows a numeric count on an optional text bubble attached to a button, and displays the bubble
 * only when the count is positive.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Components
{
    public class DefaultButtonComponent : ButtonComponent
    {
        public TextComponent buble;

        public void SetCount(int value)
        {
            if (this.buble != null)
            {
                this.buble.SetValue(value);
                this.buble.ShowHide(value > 0);
            }
        }
    }
}
