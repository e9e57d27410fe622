/*
 * Base for modules that show a tutorial window once per player. ShowTutorial first checks the
 * profile's test variant against the testVariants bit mask and asks the campaign manager whether
 * tutorials may be shown. If the PlayerPrefs key for id is not yet 1, it waits two frames. Then,
 * if the window is still active, it marks the key and shows tutorialWindow. Subclasses call
 * ShowTutorial from their own conditions, and showOnActive calls it on every activation.
 */
using System.Collections;
using System.Collections.Generic;
using MW2.Database;
using MW2.Managers;

namespace UnityEngine.UI.Windows.Modules {
    
    public class TutorialModule : WindowModule {
        
        public int id;
        
        [BitMask(typeof(TestVariantMask))]
        public TestVariantMask testVariants;
        
        public WindowBase tutorialWindow;
        
        public bool showOnActive;
        
        public override bool IsInstantiate() {
            return true;
        }
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            if (this.showOnActive == true) {
                this.ShowTutorial();
            }
        }
        
        public virtual void ShowTutorial() {
            // Variant n maps to bit n - 1: variant 3 needs the bit with value 4 set in
            // testVariants.
            if (((int)this.testVariants & (1 << ((int)SocialUtils.GetActive().GetLocalProfile(0).testVariant - 1))) == 0) {
                return;
            }
            if (CampaignManager.IsTutorialCanBeShow() == false) {
                return;
            }
            string key = string.Format("MW2.Tutorial.Windows.{0}", this.id);
            bool want = PlayerPrefs.GetInt(key, 0) == 1;
            if (want == false) {
                ME.Coroutines.Run(this.ShowTutorial_YIELD(key), null);
            }
        }
        
        public IEnumerator<byte> ShowTutorial_YIELD(string key) {
            yield return 0;
            yield return 0;
            // The key is written only when the tutorial is actually shown. A window that goes
            // inactive during the wait leaves the tutorial for a later attempt.
            if (this.GetWindow().GetActiveState() == ActiveState.Active) {
                PlayerPrefs.SetInt(key, 1);
                WindowSystem.Show<WindowBase>(this.tutorialWindow);
            }
        }
    }
}
