/*
 * Passes the animation's completion event on to the assigned EmotionView, which must already be
 * set.
 */
using MW2.Gameplay.Scene.Animations;
using UnityEngine;

namespace MW2.Gameplay.HUD
{
    public class EmotionAnimatorEvent : MonoBehaviour, IEventCompleted
    {
        public EmotionView view;

        public void OnActionCompletedEvent()
        {
            this.view.OnActionCompletedEvent();
        }
    }
}
