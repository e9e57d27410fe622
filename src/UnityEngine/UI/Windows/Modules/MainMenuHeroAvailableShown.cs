/*
 * Shows its tutorial on window activation when the local profile reports at least one hero with an
 * upgrade available.
 */
using MW2.Managers;

namespace UnityEngine.UI.Windows.Modules {
    public class MainMenuHeroAvailableShown : TutorialModule {
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            int count = ((MW2.Managers.SocialPlatforms.IProfile)SocialUtils.GetActive().GetLocalProfile(0)).GetHeroesUpgradeAvailableCount();
            if (count > 0) {
                this.ShowTutorial();
            }
        }
    }
}
