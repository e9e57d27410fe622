namespace MW2.UI.EditorTools.Components
{
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Map editor panel for villages. Clicks on it stay in the panel: the editor's mouse input
    /// ignores presses over it.
    /// </summary>
    public class VillagesComponent : WindowComponent
    {
    }
}
