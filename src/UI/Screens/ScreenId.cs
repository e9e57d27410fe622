namespace MW2.UI.Screens
{
    /// <summary>
    /// Flow ids of screens, used as the source id of generated flows. MWOriginal is the id the
    /// consoles episode selection flows from (257 in the consoles flow graph).
    /// </summary>
    public enum ScreenId
    {
        MWOriginal = 257,
    }
}
