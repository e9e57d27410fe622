/*
 * Animator state behaviour that calls OnAnimationEndRotate on the animator's CardComponent once,
 * when the state first reaches normalized time 1.
 */
using UnityEngine;

namespace MW2.UI.Mobile.Craft.OpenChest.Components
{
    public class CardRotateEndEvent : StateMachineBehaviour
    {
        private bool fired;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Without the flag, this would fire on every update after the first full cycle, e.g.
            // at 1.0, 1.2, 2.5.
            if (this.fired == false && stateInfo.normalizedTime >= 1f)
            {
                this.fired = true;
                var component = animator.GetComponent<CardComponent>();
                if (component != null)
                {
                    component.OnAnimationEndRotate();
                }
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Clearing the flag on entry lets a later re-entry fire again.
            this.fired = false;
        }
    }
}
