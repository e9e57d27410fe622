namespace MW2.UI.Gameplay.Gameplay.Components
{
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Template of the border drawn on the battle field; the gameplay component keeps it as a
    /// source and drops it on deinit.
    /// </summary>
    public class BorderVisualizerComponent : WindowComponent
    {
    }
}
