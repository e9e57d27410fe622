/*
 * Contracts for a sprite batch renderer: an index table naming each per-sprite value, a render
 * mode enum, the renderer interface, a pool item contract and an update segment enum. The renderer
 * is configured by Initialize with a capacity, layer count and mode, released by Free, and
 * receives sprite data either at an explicit index through SetData or appended through AddData,
 * with layers addressed by ushort.
 */
namespace ME {

    public static class FSR_DATA_TYPE {

        /// <summary>
        /// Indices 0 to 14 name fifteen per-sprite values and DATA_SIZE equals that count, 15;
        /// adding a value needs the next index and DATA_SIZE raised to match.
        /// </summary>
        public const uint X = 0u;
        public const uint Y = 1u;
        public const uint Z = 2u;
        public const uint SCALE_X = 3u;
        public const uint SCALE_Y = 4u;
        public const uint ANGLE = 5u;
        public const uint RED = 6u;
        public const uint GREEN = 7u;
        public const uint BLUE = 8u;
        public const uint ALPHA = 9u;
        public const uint TEX_X = 10u;
        public const uint TEX_Y = 11u;
        public const uint TEX_WIDTH = 12u;
        public const uint TEX_HEIGHT = 13u;
        public const uint LAYER = 14u;
        public const uint DATA_SIZE = 15u;

    }

    public enum RENDER_MODE {

        RE_DIRECT = 0,
        RE_DYNAMIC = 1,
        RE_STATIC = 2

    }

    public interface IFastSpriteRenderer {

        bool Initialize(uint capacity, uint layersCount, RENDER_MODE mode);
        void SetScaleFactor(float scale);
        void Free();
        void SetDepth(float depth);
        void SetOffset(UnityEngine.Vector2 offset);
        long Prepare(bool doSort);
        void Finish();
        void Update(ushort layer);
        void SetAtlas(UnityEngine.Texture texture);
        /// <summary>
        /// This overload takes a native texture pointer instead of a Unity Texture.
        /// </summary>
        void SetAtlas(System.IntPtr texturePtr);
        void ToggleBlending(bool doBlending);
        /// <summary>
        /// Both matrices go by ref, so neither 64-byte Matrix4x4 struct is copied at the call.
        /// </summary>
        void SetTransform(ref UnityEngine.Matrix4x4 worldMatrix, ref UnityEngine.Matrix4x4 projectionMatrix);
        void Render(UnityEngine.Camera camera);
        void ResetCounter();
        void IncreaseCounter(ushort layer, uint count);
        /// <summary>
        /// Argument order differs from FSR_DATA_TYPE: colour comes before scale here and angle is
        /// next to last, so match arguments by name, not by index table position.
        /// </summary>
        void SetData(uint index, float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY, float texWidth, float texHeight, float angle, ushort layer);
        void AddData(float x, float y, float z, float red, float green, float blue, float alpha, float scaleX, float scaleY, float texX, float texY, float texWidth, float texHeight, float angle, ushort layer);

    }

    /// <summary>
    /// Same two methods as ME.UAB.Extensions.IObjectPoolItem, but a distinct type, so implementing
    /// one does not satisfy the other.
    /// </summary>
    public interface IObjectPoolItem {

        void OnPoolGet();
        void OnPoolRelease();

    }

    public enum Segment {

        Update = 0,
        FixedUpdate = 1,
        LateUpdate = 2,
        SlowUpdate = 3

    }

}
