/*
 * Drives an Animator with parameters whose names are set on the component. Each menu context maps
 * to a fixed integer state written to the parameter named by indexName, and a trigger then starts
 * the transition. Blur is a separate bool with its own trigger.
 */
using MW2.Database;
using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.Background.Components
{

    public class BackgroundComponent : WindowComponent {

        public UnityEngine.Animator animator;

        public string triggerName;
        public string indexName;
        public string blurName;
        public string blurTriggerName;

        /// <summary>
        /// Writes the state index first and fires the trigger second. Both steps go through the
        /// Animator, which must be assigned, and use parameter names that must exist in its
        /// controller.
        /// </summary>
        private void PlayState(int index) {

            this.animator.SetInteger(this.indexName, index);
            this.animator.SetTrigger(this.triggerName);

        }

        public void SetBlur(bool state) {
            this.animator.SetBool(this.blurName, state);
            this.animator.SetTrigger(this.blurTriggerName);
        }
        public void OnCampaign() {
            this.PlayState(1);
        }
        public void OnMultiplayer(int players) {
            // One player selects state 2. Any other count, including 0 or 5, selects state 3.
            this.PlayState(players == 1 ? 2 : 3);
        }
        public void OnLocalMultiplayer(int players, MW2.Database.MapInfo.Mode mode) {
            // Only 2 or 3 players, or 4 players in FFA or COOP mode, play a state. Any other
            // combination calls nothing and leaves the current state playing.
            if (players  == 2) this.PlayState(4);
            else if (players == 3) this.PlayState(5);
            else if (players == 4 && mode == MW2.Database.MapInfo.Mode.FFA) this.PlayState(6);
            else if (players == 4 && mode == MW2.Database.MapInfo.Mode.COOP) this.PlayState(7);
        }
        public void OnProfile() {
            this.PlayState(8);
        }
        public void OnReplays() {
            this.PlayState(9);
        }
        public void OnLibrary() {
            this.PlayState(10);
        }
        public void OnSettings() {
            this.PlayState(11);
        }

    }

}
