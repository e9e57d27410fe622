/*
 * Keeps a sprite's transform, color and normalized atlas rectangle in plain fields, so the engine
 * renderer can read them without touching Unity transforms. On enable, the component registers
 * itself and caches the sprite rectangle. It also caches a snapshot of the parent's world
 * transform and its own local transform. Later changes to the Transform are not seen until
 * CalculateTransform runs again. Animation clips write the local fields directly.
 */
using UnityEngine;

namespace ME
{
	[ExecuteInEditMode]
	public class FSRSpriteRenderer : MonoBehaviour
	{
		[Header("Base")]
		public FSREngineRenderer engineRenderer;

		[SerializeField]
		private SpriteRenderer spriteRenderer;
		[SerializeField]
		private Transform tr;

		[Header("Global")]
		public Vector3 trGlobalPosition;
		public Vector3 trGlobalRotation;
		public Vector3 trGlobalScale;

		[Header("Local")]
		public Vector3 trPosition;
		public Vector3 trRotation;
		public Vector3 trScale;

		public ushort sortingOrder;
		public Sprite sprite;
		public Color color;

		public Vector2 rectPos;
		public Vector2 rectSize;
		public float worldSpriteWidth;
		public float worldSpriteHeight;

		/// <summary>
		/// Both caches are refilled on every enable, so changes made to the sprite or transform
		/// while disabled are picked up on re-enable.
		/// </summary>
		public void OnEnable()
		{
			this.engineRenderer.Register(this);

			this.CalculateRect();
			this.CalculateTransform();
		}
		
		public void OnDisable()
		{
			this.engineRenderer.Unregister(this);
		}

		/// <summary>
		/// Converts the sprite's pixel rectangle inside its texture into 0..1 fractions. It also
		/// records the sprite's world size, which OnFSRRenderObject multiplies by the scales.
		/// </summary>
		public void CalculateRect()
		{
			var texture = this.sprite.texture;

			this.worldSpriteWidth = this.sprite.bounds.size.x;
			this.worldSpriteHeight = this.sprite.bounds.size.y;

			var rect = this.sprite.textureRect;
			var width = (float)texture.width;
			var height = (float)texture.height;
			rect.width /= width;
			rect.height /= height;
			rect.x /= width;
			// Moves the y origin from the bottom edge to the top. For a texture 1024 pixels high
			// and a rect 256 high at y 512: height becomes 0.25 and y becomes 1 - 0.25 - 0.5 =
			// 0.25.
			rect.y = (1 - rect.height - rect.y / height);

			this.rectPos = new Vector2(rect.x, rect.y);
			this.rectSize = new Vector2(rect.width, rect.height);
		}

		/// <summary>
		/// Without a parent, the global fields keep whatever they already held, starting from their
		/// serialized values. Rotations are stored as Euler angles in degrees.
		/// </summary>
		public void CalculateTransform()
		{
			var parent = this.tr.parent;
			if (parent != null)
			{
				this.trGlobalPosition = parent.position;
				this.trGlobalRotation = parent.eulerAngles;
				this.trGlobalScale = parent.lossyScale;
			}

			this.trPosition = this.tr.localPosition;
			this.trRotation = this.tr.localEulerAngles;
			this.trScale = this.tr.localScale;
		}

		/// <summary>
		/// Sends one sprite per call: global plus local position, scale times sprite world size
		/// times global scale, and z rotation only.
		/// </summary>
		public void OnFSRRenderObject()
		{
			var localPosition = this.trPosition;
			var localRotation = this.trRotation;

			var color = this.color;
			var sprite = this.sprite;

			// Position is a plain sum of global and local values, so parent rotation and scale do
			// not move the local offset.
			this.engineRenderer.AddData(
				sprite,
				this.trGlobalPosition.x + localPosition.x,
				this.trGlobalPosition.y + localPosition.y,
				this.trGlobalPosition.z + localPosition.z, 
				color.r, color.g, color.b, color.a,
				this.trGlobalScale.x * this.trScale.x * worldSpriteWidth, 
				this.trGlobalScale.y * this.trScale.y * worldSpriteHeight, 
				this.rectPos.x, this.rectPos.y, this.rectSize.x, this.rectSize.y,
				this.trGlobalRotation.z + localRotation.z,
				this.sortingOrder);
		}
		
	}

}
