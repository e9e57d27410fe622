/*
 * Parameters type for the default button, with nothing added to its base.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Components
{
    public class DefaultButtonComponentParameters : ButtonComponentParameters
    {
        
    }
}
