namespace MW2.UI.Menu.TopMenu
{
    using System.Collections.Generic;
    using MW2.UI.Menu.ArenaTab;
    using MW2.UI.Menu.ProfilePopup;
    using UnityEngine;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Top bar of the desktop menu. It holds the stack of tab windows opened under it: a new tab
    /// hides the one before, and a tab may be swapped for the next step of the same tab.
    /// </summary>
    public class TopMenuScreen : MenuContainer
    {
        private readonly List<WindowBase> tabs = new List<WindowBase>();

        /// <summary>
        /// Opens the multiplayer (arena) tab.
        /// </summary>
        public void OpenMultiplayer()
        {
            this.OpenTab(WindowSystem.Show<ArenaTabScreen>());
        }

        private void OpenTab(WindowBase screen)
        {
            var last = this.GetLastTab();
            if (last != null && last != screen) last.Hide();
            this.tabs.Remove(screen);
            this.tabs.Add(screen);
        }

        /// <summary>
        /// The last tab is replaced by the given window (which the caller already opened).
        /// </summary>
        public void ReplaceLastTab(WindowBase screen)
        {
            var last = this.GetLastTab();
            if (last != null)
            {
                this.tabs.RemoveAt(this.tabs.Count - 1);
                if (last != screen && last.GetState() == WindowObjectState.Shown) last.Hide();
            }
            this.tabs.Add(screen);
        }

        private WindowBase GetLastTab()
        {
            return this.tabs.Count > 0 ? this.tabs[this.tabs.Count - 1] : null;
        }

        /// <summary>
        /// Opens the local player's profile.
        /// </summary>
        public void OnProfileButton()
        {
            WindowSystem.Show<ProfilePopupScreen>();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            this.tabs.Clear();
        }
    }
}
