namespace MW2.UI.Menu.ArenaTab
{
    using MW2.UI.Menu.ArenaTabHero;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Flows of the arena tab. Flow ids of the lost flow graph are 0.
    /// </summary>
    public class ArenaTabScreenBase : MenuContainer
    {
        /// <summary>
        /// Opens the arena hero choice in place of this tab, which is hidden.
        /// </summary>
        public virtual ArenaTabHeroScreen FlowHideArenaTabHero()
        {
            return WindowSystemFlow.DoFlow<ArenaTabHeroScreen>(this, 0, 0, true, false, null, null, false);
        }
    }
}
