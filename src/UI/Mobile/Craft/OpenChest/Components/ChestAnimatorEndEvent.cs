/*
 * State behaviour that calls OnAnimationEnd on the animator's ChestView once per state entry, when
 * normalized time first reaches one.
 */
namespace MW2.UI.Mobile.Craft.OpenChest.Components
{
	using UnityEngine;
	using MW2.Database;

	public class ChestAnimatorEndEvent : StateMachineBehaviour
	{
		private bool fired = false;

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Normalized time keeps growing past 1.0 on looping states, so the flag stops repeat
			// calls until the state is entered again.
			if (this.fired == false && stateInfo.normalizedTime >= 1.0f)
			{
				this.fired = true;
				var obj = animator.GetComponent<ChestView>();
				if (obj != null) obj.OnAnimationEnd();
			}
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			this.fired = false;
		}
	}
}
