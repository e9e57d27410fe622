/*
 * Single-method contract called when an animation action completes.
 */
using UnityEngine;

namespace MW2.Gameplay.Scene.Animations
{
	public interface IEventCompleted
	{
		void OnActionCompletedEvent();
	}
}
