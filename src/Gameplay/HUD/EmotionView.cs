/*
 * A HUD widget that plays an emotion animation. OnInit installs the animator controller from a
 * resource. Play sets the animator parameters, plays the emotion's sound and stores a callback,
 * which OnActionCompletedEvent invokes. OnHover switches a looping preview on and off.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

using MW2.Managers;
using MW2.Database;
using MW2.Gameplay.Scene.Animations;

namespace MW2.Gameplay.HUD
{
    public class EmotionView : WindowComponent, IEventCompleted
    {
        public const string PLAY_ANIMATION = "Play";
        public const string LOOP_ANIMATION = "Loop";
        public const string SIDE_ANIMATION = "PlaySide";
        public const string PLAY_START_ANIMATION = "PlayStart";

        public Animator animator;
        public ResourceAuto animatorControllerResource;
        public RuntimeAnimatorController animatorController
        {
            get { return animatorControllerResource.GetDirectRef<RuntimeAnimatorController>(); }
        }

        public override void OnInit()
        {
            base.OnInit();
            // The controller is assigned while the animator is disabled, and the animator is then
            // enabled again so it runs with the new controller.
            animator.enabled = false;
            animator.runtimeAnimatorController = animatorController;
            animator.enabled = true;
        }

        private System.Action onComplete;
        public void Play(int playSide, EmotionInfo info, System.Action onComplete)
        {
            this.onComplete = onComplete;
            // Maps playSide onto the blend parameter: 0 gives 0.25, 1 gives 0.5 and 3 gives 1.0.
            // Hover uses 0.
            float side = (playSide + 1) / 4f;
            animator.SetBool(LOOP_ANIMATION, false);
            animator.SetFloat(SIDE_ANIMATION, side);
            animator.SetBool(PLAY_ANIMATION, true);
            animator.SetTrigger(PLAY_START_ANIMATION);
            AudioManager.Play(info.audioOnUse);
        }

        /// <summary>
        /// The callback is not cleared after it runs, so a second completion event invokes it
        /// again.
        /// </summary>
        public void OnActionCompletedEvent()
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Hovering starts the looping preview at side 0. Leaving stops playback but keeps the loop
        /// flag set.
        /// </summary>
        public void OnHover(bool state)
        {
            if (state)
            {
                animator.SetBool(LOOP_ANIMATION, true);
                animator.SetFloat(SIDE_ANIMATION, 0);
                animator.SetBool(PLAY_ANIMATION, true);
            }
            else
            {
                animator.SetFloat(SIDE_ANIMATION, 0);
                animator.SetBool(PLAY_ANIMATION, false);
            }
        }
    }
}
