namespace MW2.UI.EditorTools.Components
{
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// One labelled option of an editor toggle group.
    /// </summary>
    public class ToggleItemComponent : ButtonComponent
    {
    }
}
