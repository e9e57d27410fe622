/*
 * Animator state behaviours that pass animation state changes to the PointView, or the
 * IEventCompleted, on the Animator's GameObject. ChangeColor sends its color on entry. Spawn
 * reports the spawn and rechecks the color on exit. Despawn stops fire on entry and reports the
 * despawn on exit. EventCompleted reports completion on entry. PointClamped reports a clamp at
 * most once per pass through its state.
 */
namespace MW2.Gameplay.Scene.Animations {

    using Database;
    using UnityEngine;

    public class ChangeColor : StateMachineBehaviour {

        public RaceInfo.PlayerColor color;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

            // Requires a PointView on the same GameObject as the Animator. The same holds for the
            // other behaviours here.
            var pointView = animator.GetComponent<PointView>();
            pointView.OnColorChangedEvent(this.color);

        }

    }
    
    public class Despawn : StateMachineBehaviour {

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        
            var pointView = animator.GetComponent<PointView>();
            pointView.OnDespawnEvent();
        
        }

	    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		    
		    var pointView = animator.GetComponent<PointView>();
		    pointView.StopFire();
		    
	    }
	    
    }

    public class EventCompleted : StateMachineBehaviour {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

            var eventComletedComponent = animator.GetComponent<IEventCompleted>();
            eventComletedComponent.OnActionCompletedEvent();
            
        }

    }
    
    public class PointClamped : StateMachineBehaviour {

        /// <summary>
        /// Normalized time is the fraction of the state's length played, so 0.5 means halfway
        /// through the first loop.
        /// </summary>
        public float clampMoment = 0.5f;
        private bool isClamped;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // Reset on each entry so that every new pass through the state can report again.
            this.isClamped = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            if (this.isClamped == true) return;
            
            // Fires once a state pass reaches clampMoment of the normalized time.
            if (stateInfo.normalizedTime < this.clampMoment) return;

            // Set before the lookup, so a missing PointView also ends reporting for this pass.
            this.isClamped = true;
            
            var pointView = animator.GetComponent<PointView>();
            if (pointView == null) return;
            
            pointView.OnClampedEvent();
        }

        /// <summary>
        /// Covers a state left before it reached clampMoment, so the clamp is still reported once.
        /// </summary>
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateExit(animator, stateInfo, layerIndex);

            if (this.isClamped == true) return;
            
            var pointView = animator.GetComponent<PointView>();
            if (pointView == null) return;
            
            pointView.OnClampedEvent();

        }
        
    }
    public class Spawn : StateMachineBehaviour {

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        
            var pointView = animator.GetComponent<PointView>();
            // The spawn event runs before the color check.
            pointView.OnSpawnEvent();
            pointView.CheckColor();

        }
		
    }

}
