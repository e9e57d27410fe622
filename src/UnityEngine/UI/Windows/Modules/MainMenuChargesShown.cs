/*
 * Narrows the main menu tab tutorial. The tutorial goes ahead only when the local hero has a
 * charges value, holds at most chargesLeft charges, and has a level above 0.
 */
using MW2.Managers;

namespace UnityEngine.UI.Windows.Modules {
    public class MainMenuChargesShown : MainMenuShown {
        
        public int chargesLeft;
        
        public override void ShowTutorial() {
            MW2.Managers.SocialPlatforms.ProfileHero hero = ((MW2.Managers.SocialPlatforms.IProfile)SocialUtils.GetActive().GetLocalProfile(0)).GetHeroItem();
            // A null charges value blocks the tutorial.
            if ((hero.charges != null && hero.charges.count <= this.chargesLeft) && hero.level > 0) {
                base.ShowTutorial();
            }
        }
    }
}
