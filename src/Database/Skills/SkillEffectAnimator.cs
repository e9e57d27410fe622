namespace MW2.Database.Skills {

    using System;
    using UnityEngine;

    /// <summary>
    /// Drives one animator of a skill effect through its states on the battle's ticks: Begin
    /// plays at Reset, End is asked for when the effect dies and plays after the given delay; once
    /// its end duration has passed the effect is told the animator has ended.
    /// </summary>
    public class SkillEffectAnimator : MonoBehaviour {

        public enum State : byte {

            Begin = 0,
            End = 1

        }

        public Animator animator;
        public string beginTrigger = "Begin";
        public string endTrigger = "End";
        /// <summary>
        /// Seconds the end animation runs.
        /// </summary>
        public float endDuration;

        [NonSerialized] private Action onEnded;
        private State state;
        private float delay;
        private float endTimer;
        private bool isEnding;
        private bool isEnded;
        private bool isPaused;

        public void Reset(Action onEnded) {

            this.onEnded = onEnded;
            this.isEnding = false;
            this.isEnded = false;
            this.isPaused = false;
            this.delay = 0f;
            this.SetAnimatorState(State.Begin);

        }

        /// <summary>
        /// Switches to the state after delay seconds of ticks.
        /// </summary>
        public void SetState(State state, float delay) {

            if (this.isEnded == true) return;

            this.state = state;
            this.delay = delay;
            if (this.delay <= 0f) this.SetAnimatorState(state);

        }

        public void SetPause(bool paused) {

            this.isPaused = paused;
            if (this.animator != null) this.animator.enabled = paused == false;

        }

        public void AdvanceTick(float deltaTime) {

            if (this.isPaused == true || this.isEnded == true) return;

            if (this.delay > 0f) {

                this.delay -= deltaTime;
                if (this.delay > 0f) return;
                this.SetAnimatorState(this.state);

            }

            if (this.isEnding == false) return;

            this.endTimer -= deltaTime;
            if (this.endTimer > 0f) return;

            this.isEnded = true;
            if (this.onEnded != null) this.onEnded.Invoke();

        }

        private void SetAnimatorState(State state) {

            this.state = state;
            if (state == State.End) {

                this.isEnding = true;
                this.endTimer = this.endDuration;

            }

            if (this.animator == null) return;
            this.animator.SetTrigger(state == State.Begin ? this.beginTrigger : this.endTrigger);

        }

    }

}
