using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Components
{
    /// <summary>
    /// "Try again" button shown after a failed load; its callback repeats the load.
    /// </summary>
    public class RepeatButtonComponent : ButtonComponent
    {
    }
}
