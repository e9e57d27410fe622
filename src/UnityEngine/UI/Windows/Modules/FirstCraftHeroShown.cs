/*
 * Shows its tutorial when the craft window becomes active with a hero whose level equals level
 * exactly. A hero above that level does not trigger it.
 */
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Craft.Craft;

namespace UnityEngine.UI.Windows.Modules {
    public class FirstCraftHeroShown : TutorialModule {
        
        public int level;
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            CraftScreen window = this.GetWindow<CraftScreen>();
            ProfileHero profileHero = window.profileHero;
            if (profileHero.level == this.level) {
                this.ShowTutorial();
            }
        }
    }
}
