/*
 * Shows its tutorial when the main menu is on the tab numbered tabIndex. This is checked on
 * activation and on every tab change while the menu is active.
 */
namespace UnityEngine.UI.Windows.Modules {
    public class MainMenuShown : TutorialModule {
        
        public int tabIndex;
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            global::MW2.UI.Mobile.MainMenu.MainMenuScreen mainMenu = this.GetWindow<MW2.UI.Mobile.MainMenu.MainMenuScreen>();
            // Removing before adding keeps a single subscription if the window is activated more
            // than once.
            mainMenu.onTabChanged -= this.OnTabChanged;
            mainMenu.onTabChanged += this.OnTabChanged;
            // Checks the current tab right away, because no change event fires for the tab already
            // open.
            this.OnTabChanged(mainMenu.tabIndex);
        }
        
        public override void OnWindowInactive() {
            base.OnWindowInactive();
            global::MW2.UI.Mobile.MainMenu.MainMenuScreen mainMenu = this.GetWindow<MW2.UI.Mobile.MainMenu.MainMenuScreen>();
            mainMenu.onTabChanged -= this.OnTabChanged;
        }
        
        public void OnTabChanged(int index) {
            if (this.tabIndex == index) {
                this.ShowTutorial();
            }
        }
    }
}
