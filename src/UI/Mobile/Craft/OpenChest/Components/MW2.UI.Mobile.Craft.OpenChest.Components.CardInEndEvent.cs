/*
 * An animator state behaviour that calls CardComponent.OnAnimationEndIn once per entry into its
 * state. The call happens on the first update where the state's normalized time reaches 1, and
 * only if a CardComponent sits on the animator's object.
 */
using UnityEngine;

namespace MW2.UI.Mobile.Craft.OpenChest.Components {
    public class CardInEndEvent : StateMachineBehaviour {
        private bool fired = false;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (this.fired == false) {
                if (stateInfo.normalizedTime >= 1f) {
                    this.fired = true;
                    var card = animator.GetComponent<CardComponent>();
                    if (card != null) {
                        card.OnAnimationEndIn();
                    }
                }
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            // Clearing the flag on each entry lets the call fire again the next time the state
            // plays.
            this.fired = false;
        }
    }
}
