/*
 * Loops a clip. Each OnFSRUpdate advances a normalized time by deltaTime divided by the clip
 * length, then applies every clip item at that time. Enabling and disabling the component
 * registers it with the engine renderer and unregisters it.
 */
using UnityEngine;

namespace ME
{
	[ExecuteInEditMode]
	public class FSRSpriteAnimation : MonoBehaviour
	{
		public FSREngineRenderer engineRenderer;
		public FSRSpriteAnimationClip clip;

		[Range(0, 1f)]
		public float animationTime;

		public void OnFSRUpdate(float deltaTime)
		{
			var time = this.clip.time;

			// With a 2 second clip and deltaTime 0.5, the time advances by 0.25.
			animationTime += deltaTime / time;
			// Subtracting 1 keeps the overshoot instead of snapping to 0. A step larger than one
			// whole clip can leave the value at 1 or above after a single subtraction.
			if (animationTime >= 1f) {
				animationTime -= 1f;
			}

			var items = this.clip.items;
			for (int i = 0, cnt = items.Length; i < cnt; ++i) {
				items[i].Update(animationTime);
			}
		}

		public void OnEnable()
		{
			this.engineRenderer.Register(this);
		}

		public void OnDisable()
		{
			this.engineRenderer.Unregister(this);
		}

	}
}
