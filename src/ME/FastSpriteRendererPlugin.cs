/*
 * Implements the sprite-renderer interface by packing every sprite into one flat float array for a
 * native FastSpriteRenderer library. Each sprite takes DATA_BLOCK floats. SetData and AddData fill
 * a block after applying the offset, depth and scale factor. Prepare passes the array, the counter
 * and the sort flag to the library. Render issues a plugin event on the render thread that carries
 * the sprite count. There are no per-layer buffers: the layer number is stored inside each block.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace ME
{

	[StructLayout(LayoutKind.Sequential, Pack = 1), System.Serializable]
	public class FastSpriteRendererPlugin : IFastSpriteRenderer
	{

	#region nginPlugin
		[DllImport("FastSpriteRenderer")]
		private static extern bool FSRInitialize(uint capacity, RENDER_MODE mode);

		[DllImport("FastSpriteRenderer")]
		private static extern void FSRFree();

		[DllImport("FastSpriteRenderer")]
		private static extern long FSRPrepare([MarshalAs(UnmanagedType.LPArray)] float[] sprites, uint count, [MarshalAs(UnmanagedType.U1)] bool doSort);

		[DllImport("FastSpriteRenderer")]
		private static extern void FSRFinish();

		[DllImport("FastSpriteRenderer")]
		private static extern void FSRUpdate(ushort layer);

		[DllImport("FastSpriteRenderer")]
		private static extern void FSRSetTexture(System.IntPtr texture);

		[DllImport("FastSpriteRenderer")]
		private static extern void FSRToggleBlending([MarshalAs(UnmanagedType.U1)] bool doBlending);

		[DllImport("FastSpriteRenderer")]
		private static extern void FSRSetMatrices(ref Matrix4x4 worldMatrix, ref Matrix4x4 projectionMatrix);

		[DllImport("FastSpriteRenderer")]
		private static extern System.IntPtr GetRenderEventFunc();
	#endregion

		/// <summary>
		/// Floats per sprite, in array order: x, y, z, scaleX, scaleY, angle, red, green, blue,
		/// alpha, texX, texY, texWidth, texHeight, layer.
		/// </summary>
		public const uint DATA_BLOCK = 15;

		public float[] data;
		public uint capacity;
		private uint idx;

		private float depth;
		private Vector2 offset;

		/// <summary>
		/// Number of leading blocks in use. It is sent to FSRPrepare and, cut to 16 bits, to
		/// Render.
		/// </summary>
		public uint counter;

		private float scaleFactor = 1f;

		bool IFastSpriteRenderer.Initialize(uint capacity, uint layersCount, RENDER_MODE mode)
		{
			this.capacity = capacity;

			this.data = new float[DATA_BLOCK * capacity];
			// Every block starts as a white, unrotated sprite of size 1 at the origin, covering
			// the whole texture from (0,0) to (1,1) on layer 0.
			for (uint i = 0; i < capacity; ++i)
			{
				this.data[i * DATA_BLOCK + 0] = 0;
				this.data[i * DATA_BLOCK + 1] = 0;
				this.data[i * DATA_BLOCK + 2] = 0;
				this.data[i * DATA_BLOCK + 3] = 1;
				this.data[i * DATA_BLOCK + 4] = 1;
				this.data[i * DATA_BLOCK + 5] = 0;

				this.data[i * DATA_BLOCK + 6] = 1;
				this.data[i * DATA_BLOCK + 7] = 1;
				this.data[i * DATA_BLOCK + 8] = 1;
				this.data[i * DATA_BLOCK + 9] = 1;

				this.data[i * DATA_BLOCK + 10] = 0;
				this.data[i * DATA_BLOCK + 11] = 0;
				this.data[i * DATA_BLOCK + 12] = 1;
				this.data[i * DATA_BLOCK + 13] = 1;

				this.data[i * DATA_BLOCK + 14] = 0;
			}

			// The native initialization result becomes this method's return value.
			return FSRInitialize(capacity, mode);
		}

		void IFastSpriteRenderer.SetScaleFactor(float scale)
		{
			this.scaleFactor = scale;
		}

		/// <summary>
		/// The managed array is dropped before native resources are freed. SetData and AddData
		/// throw after this until Initialize runs again.
		/// </summary>
		void IFastSpriteRenderer.Free()
		{
			data = null;
			FSRFree();
		}

		void IFastSpriteRenderer.SetDepth(float depth)
		{
			this.depth = depth;
		}

		void IFastSpriteRenderer.SetOffset(Vector2 offset)
		{
			this.offset = offset;
		}

		/// <summary>
		/// Passes the whole array together with counter. The returned long comes straight from the
		/// library.
		/// </summary>
		long IFastSpriteRenderer.Prepare(bool doSort)
		{
			return FSRPrepare(this.data, this.counter, doSort);
		}

		void IFastSpriteRenderer.Finish()
		{
			FSRFinish();
		}

		void IFastSpriteRenderer.Update(ushort layer)
		{
			FSRUpdate(layer);
		}

		void IFastSpriteRenderer.SetAtlas(Texture texture)
		{
			FSRSetTexture(texture.GetNativeTexturePtr());
		}

		void IFastSpriteRenderer.SetAtlas(System.IntPtr texturePtr)
		{
			FSRSetTexture(texturePtr);
		}

		void IFastSpriteRenderer.ToggleBlending(bool doBlending)
		{
			FSRToggleBlending(doBlending);
		}

		void IFastSpriteRenderer.SetTransform(ref Matrix4x4 worldMatrix, ref Matrix4x4 projectionMatrix)
		{
			FSRSetMatrices(ref worldMatrix, ref projectionMatrix);
		}

		void IFastSpriteRenderer.Render(Camera camera)
		{
			ushort start = 0;
			ushort total = (ushort)this.counter;
			// start goes into the high 16 bits and total into the low 16 bits of the event id.
			// With start 0, 300 sprites give event id 300. Counts above 65535 wrap in the ushort
			// cast; for example, 70000 becomes 4464.
			GL.IssuePluginEvent(GetRenderEventFunc(), start << 16 | total & 0xFFFF);
		}

		void IFastSpriteRenderer.ResetCounter()
		{
			this.counter = 0;
		}

		/// <summary>
		/// layer is not used: all layers share one counter.
		/// </summary>
		void IFastSpriteRenderer.IncreaseCounter(ushort layer, uint count)
		{
			this.counter += count;
		}

		/// <summary>
		/// Writes block index without moving counter. An index at or past capacity is ignored.
		/// </summary>
		void IFastSpriteRenderer.SetData(uint index, float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY, float texWidth, float texHeight, float angle, ushort layer)
		{
			if (index >= capacity)
				return;

			var i = index * DATA_BLOCK;
			data[i + 0] = x + offset.x;
			data[i + 1] = y + offset.y;
			data[i + 2] = z + depth;
			data[i + 3] = scaleX * scaleFactor;
			data[i + 4] = scaleY * scaleFactor;
			data[i + 6] = red;
			data[i + 7] = green;
			data[i + 8] = blue;
			data[i + 9] = alpha;
			data[i + 10] = texX;
			data[i + 11] = texY;
			data[i + 12] = texWidth;
			data[i + 13] = texHeight;
			data[i + 5] = angle;
			// The layer is stored as a float in the last slot of the block.
			data[i + 14] = layer;
		}

		/// <summary>
		/// Appends at counter and advances it. It stops accepting sprites once counter reaches
		/// capacity - 1.
		/// </summary>
		void IFastSpriteRenderer.AddData(float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY, float texWidth, float texHeight, float angle, ushort layer)
		{
			if (this.counter == capacity - 1)
				return;

			var i = this.counter * DATA_BLOCK;
			data[i + 0] = x + offset.x;
			data[i + 1] = y + offset.y;
			data[i + 2] = z + depth;
			data[i + 3] = scaleX * scaleFactor;
			data[i + 4] = scaleY * scaleFactor;
			data[i + 6] = red;
			data[i + 7] = green;
			data[i + 8] = blue;
			data[i + 9] = alpha;
			data[i + 10] = texX;
			data[i + 11] = texY;
			data[i + 12] = texWidth;
			data[i + 13] = texHeight;
			data[i + 5] = angle;
			data[i + 14] = layer;

			this.counter++;
		}

	}
}
