/*
 * Describes an animation as a list of items. Each item drives one sprite renderer's local
 * position, rotation, scale and color from curves sampled at a normalized time. Every axis and
 * every channel has its own enabled flag. Disabled parts keep the renderer's current value, so a
 * clip can animate only some fields of a sprite.
 */
using UnityEngine;

namespace ME
{
	public class FSRSpriteAnimationClip : MonoBehaviour
	{
		[System.Serializable]
		public struct Vector3Curve
		{
			public bool xEnabled;
			public AnimationCurve x;

			public bool yEnabled;
			public AnimationCurve y;

			public bool zEnabled;
			public AnimationCurve z;

			/// <summary>
			/// A disabled axis returns the matching component of defaultValue unchanged. An enabled
			/// axis samples its curve at value. For example, with only y enabled and value 0.5, the
			/// result is (default.x, y(0.5), default.z).
			/// </summary>
			public Vector3 Lerp(float value, Vector3 defaultValue)
			{
				return new Vector3(
					!this.xEnabled ? defaultValue.x : this.x.Evaluate(value),
					!this.yEnabled ? defaultValue.y : this.y.Evaluate(value),
					!this.zEnabled ? defaultValue.z : this.z.Evaluate(value)
				);
			}
		}

		[System.Serializable]
		public class Item
		{
			public FSRSpriteRenderer renderer;

			public bool positionEnabled;
			public Vector3Curve position;

			public bool rotationEnabled;
			public Vector3Curve rotation;

			public bool scaleEnabled;
			public Vector3Curve scale;

			public bool colorEnabled;
			public Gradient color;

			public Vector3 LerpPosition(float time, Vector3 defaultValue)
			{
				return this.position.Lerp(time, defaultValue);
			}

			public Vector3 LerpRotation(float time, Vector3 defaultValue)
			{
				return this.rotation.Lerp(time, defaultValue);
			}

			public Vector3 LerpScale(float time, Vector3 defaultValue)
			{
				return this.scale.Lerp(time, defaultValue);
			}

			public Color LerpColor(float time)
			{
				return this.color.Evaluate(time);
			}
			
			/// <summary>
			/// Writes the sampled values straight into the renderer's local fields, which
			/// OnFSRRenderObject reads when it sends the sprite. The current values serve as
			/// defaults for disabled axes. Color does not use the current color and always takes
			/// the gradient value.
			/// </summary>
			public void Update(float value)
			{
				if (this.positionEnabled == true) this.renderer.trPosition = this.LerpPosition(value, this.renderer.trPosition);
				if (this.rotationEnabled == true) this.renderer.trRotation = this.LerpRotation(value, this.renderer.trRotation);
				if (this.scaleEnabled == true) this.renderer.trScale = this.LerpScale(value, this.renderer.trScale);
				if (this.colorEnabled == true) this.renderer.color = this.LerpColor(value);
			}
		}

		public Item[] items;

		/// <summary>
		/// Clip length in the same unit as deltaTime. FSRSpriteAnimation divides deltaTime by it,
		/// so zero makes that step divide by zero.
		/// </summary>
		public float time;
	}
}
