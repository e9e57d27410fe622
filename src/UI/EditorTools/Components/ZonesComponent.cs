namespace MW2.UI.EditorTools.Components
{
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Map editor panel for zones. Clicks on it stay in the panel: the editor's mouse input
    /// ignores presses over it.
    /// </summary>
    public class ZonesComponent : WindowComponent
    {
    }
}
