namespace MW2.UI.EditorTools
{
    /// <summary>
    /// Shared base of the editor and debug windows (console, editor HUD).
    /// </summary>
    public class EditorToolsContainer : Container
    {
    }
}
