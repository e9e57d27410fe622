// Stand-in for the game engine (UnityEngine): rendering types (textures, sprites, materials, meshes, renderers, cameras, canvases);
// they keep the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;

        public virtual int width { get { return this.m_Width; } }
        public virtual int height { get { return this.m_Height; } }

        // No graphics device: no native texture.
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        [NonSerialized] internal Color[] m_Pixels;
        internal TextureFormat m_Format = TextureFormat.RGBA32;

        public Texture2D(int width, int height)
        {
            this.m_Width = width;
            this.m_Height = height;
        }

        /// <summary>
        /// mipChain, and linear in the overload below, are ignored: no mip levels or colour-space
        /// flag are kept, while Unity builds a mip chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
            this.m_Format = textureFormat;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        /// <summary>The pixels as a PNG image (8-bit RGBA, rows bottom-up as the engine stores them).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = this.m_Height - 1; y >= 0; --y)
            {
                raw.WriteByte(0);
                for (int x = 0; x < this.m_Width; ++x)
                {
                    Color32 c = this.Pixels[y * this.m_Width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var packed = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, this.m_Width);
            WriteBigEndian(header, 4, this.m_Height);
            header[8] = 8; header[9] = 6;
            WritePngChunk(png, "IHDR", header);
            WritePngChunk(png, "IDAT", packed.ToArray());
            WritePngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WritePngChunk(System.IO.Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; ++i) head[4 + i] = (byte)type[i];
            png.Write(head, 0, 8);
            png.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; ++i)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; ++k) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            WriteBigEndian(tail, 0, (int)~crc);
            png.Write(tail, 0, 4);
        }

        static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24); buffer[offset + 1] = (byte)(value >> 16); buffer[offset + 2] = (byte)(value >> 8); buffer[offset + 3] = (byte)value;
        }

        public TextureFormat format { get { return this.m_Format; } }

        // A texture of the PNG image's size (read from its header; nothing is decoded), or 8x8 as the engine's placeholder for other data.
        internal static Texture2D FromPng(byte[] d)
        {
            bool png = d.Length >= 24 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';
            return png ? new Texture2D((d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19], (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23]) : new Texture2D(8, 8);
        }

        Color[] Pixels { get { return this.m_Pixels ?? (this.m_Pixels = new Color[Math.Max(0, this.m_Width * this.m_Height)]); } }

        public void SetPixels(Color[] colors) { Array.Copy(colors, this.Pixels, Math.Min(colors.Length, this.Pixels.Length)); }

        public Color[] GetPixels() { return (Color[])this.Pixels.Clone(); }

        public void Apply() { }

        /// <summary>
        /// Both Apply overloads do nothing. In Unity, Apply uploads the pixels to the GPU, and
        /// makeNoLongerReadable true drops the CPU copy so that later GetPixels calls throw; this
        /// stub stays readable.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>
        /// Reads each 4 bytes as r, g, b, a whatever m_Format says, so ARGB32 data lands with its
        /// channels shifted. A short array fills only the first pixels (8 bytes into a 2x2 texture
        /// set two of them), where Unity throws for too little data.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            int n = Math.Min(this.Pixels.Length, data.Length / 4);
            for (int i = 0; i < n; i++) this.m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        // Lays the textures out left to right in rows within maxSize; the atlas takes the packed size. Returns UV rects.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            Rect[] placed = new Rect[textures.Length];
            int x = 0, y = 0, row = 0, w = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (x > 0 && x + t.width > maximumAtlasSize)
                {
                    x = 0;
                    y += row + padding;
                    row = 0;
                }
                placed[i] = new Rect(x, y, t.width, t.height);
                x += t.width + padding;
                w = Math.Max(w, x - padding);
                row = Math.Max(row, t.height);
            }
            this.m_Width = Math.Max(1, w);
            this.m_Height = Math.Max(1, y + row);
            this.m_Pixels = null;
            for (int i = 0; i < placed.Length; i++)
            {
                Rect r = placed[i];
                placed[i] = new Rect(r.x / this.m_Width, r.y / this.m_Height, r.width / this.m_Width, r.height / this.m_Height);
            }
            return placed;
        }
    }

    public class RenderTexture : Texture { }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;
        internal Rect m_Rect;
        internal Vector2 m_Pivot;
        internal float m_PixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
        }

        public Texture2D texture { get { return this.m_Texture; } }
        public Rect textureRect { get { return this.m_Rect; } }

        // In world units: the rect scaled by pixelsPerUnit, centred on the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(this.m_Rect.width / this.m_PixelsPerUnit, this.m_Rect.height / this.m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - this.m_Pivot.x) * size.x, (0.5f - this.m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Shader : Object
    {
        static readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>
        /// Always returns a new shader with the given name, even for one that does not exist; Unity
        /// returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }

        internal static void ResetKeywords() { keywords.Clear(); }
    }

    public class Material : Object
    {
        internal Shader m_Shader;
        internal Texture m_MainTexture;
        [NonSerialized] internal Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        // A material read from a document (Resources) starts with no shader.
        Material() { }

        public Material(Shader shader) { this.m_Shader = shader; }

        public Material(Material source)
        {
            this.m_Shader = source.m_Shader;
            this.m_MainTexture = source.m_MainTexture;
            this.m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            this.name = source.name;
        }

        public Texture mainTexture { get { return this.m_MainTexture; } set { this.m_MainTexture = value; } }

        /// <summary>
        /// Kept apart from mainTexture, so setting "_MainTex" here leaves mainTexture unchanged; in
        /// Unity both reach the same main texture property.
        /// </summary>
        public void SetTexture(string name, Texture value) { this.m_Textures[name] = value; }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] m_Vertices = new Vector3[0];
        internal Vector3[] m_Normals = new Vector3[0];
        internal Vector2[] m_UV = new Vector2[0];
        internal int[] m_Indices = new int[0];
        internal MeshTopology m_Topology;
        internal Bounds m_Bounds;

        public Vector3[] vertices { get { return (Vector3[])this.m_Vertices.Clone(); } set { this.m_Vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])this.m_Normals.Clone(); } set { this.m_Normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])this.m_UV.Clone(); } set { this.m_UV = (Vector2[])value.Clone(); } }
        public Bounds bounds { get { return this.m_Bounds; } }

        /// <summary>
        /// submesh is ignored (one index list is kept) and bounds are not recomputed; Unity's
        /// SetIndices recalculates the bounds by default.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            this.m_Indices = (int[])indices.Clone();
            this.m_Topology = topology;
        }

        public void Clear(bool keepVertexLayout)
        {
            this.m_Vertices = new Vector3[0];
            this.m_Normals = new Vector3[0];
            this.m_UV = new Vector2[0];
            this.m_Indices = new int[0];
        }

        public void RecalculateBounds()
        {
            if (this.m_Vertices.Length == 0)
            {
                this.m_Bounds = default(Bounds);
                return;
            }
            Vector3 min = this.m_Vertices[0], max = min;
            foreach (Vector3 v in this.m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            this.m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Renderer : Component
    {
        internal bool m_Enabled = true;
        internal Material m_Material;
        internal int m_SortingOrder;
        internal int m_SortingLayerID;

        public bool enabled { get { return this.m_Enabled; } set { this.m_Enabled = value; } }

        // As the engine does, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (this.m_Material != null && !this.m_OwnMaterial)
                {
                    this.m_Material = new Material(this.m_Material);
                    this.m_OwnMaterial = true;
                }
                return this.m_Material;
            }
        }

        [NonSerialized] bool m_OwnMaterial;

        public Material sharedMaterial { get { return this.m_Material; } set { this.m_Material = value; this.m_OwnMaterial = false; } }
        public int sortingOrder { get { return this.m_SortingOrder; } set { this.m_SortingOrder = value; } }
        public int sortingLayerID { get { return this.m_SortingLayerID; } set { this.m_SortingLayerID = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        internal Sprite m_Sprite;
        internal Color m_Color = Color.white;

        public Sprite sprite { get { return this.m_Sprite; } set { this.m_Sprite = value; } }
        public Color color { get { return this.m_Color; } set { this.m_Color = value; } }
    }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] m_Positions = new Vector3[2];

        // The positions the data gives (two by default); an index past them is logged, as the engine does.
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= this.m_Positions.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else this.m_Positions[index] = position;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        internal float m_Time = 5f;

        public float time { get { return this.m_Time; } set { this.m_Time = value; } }
    }

    public sealed class Camera : Behaviour
    {
        internal float m_OrthographicSize = 5f;
        internal bool m_Orthographic;
        internal float m_NearClipPlane = 0.3f;
        internal float m_FarClipPlane = 1000f;
        internal float m_Depth;
        internal int m_CullingMask = -1;
        internal CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        internal int m_EventMask = -1;

        public float orthographicSize { get { return this.m_OrthographicSize; } set { this.m_OrthographicSize = value; } }
        public bool orthographic { get { return this.m_Orthographic; } set { this.m_Orthographic = value; } }
        public float nearClipPlane { get { return this.m_NearClipPlane; } set { this.m_NearClipPlane = value; } }
        public float farClipPlane { get { return this.m_FarClipPlane; } set { this.m_FarClipPlane = value; } }
        public float depth { get { return this.m_Depth; } set { this.m_Depth = value; } }
        public int cullingMask { get { return this.m_CullingMask; } set { this.m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return this.m_ClearFlags; } set { this.m_ClearFlags = value; } }
        public int eventMask { get { return this.m_EventMask; } set { this.m_EventMask = value; } }

        /// <summary>Screen pixels to 0..1 over the whole screen (the camera covers the screen).</summary>
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

        /// <summary>Renders the camera once; the stand-in draws nothing.</summary>
        public void Render() { }
    }

    public sealed class Canvas : Behaviour
    {
        internal RenderMode m_RenderMode;
        internal Camera m_Camera;
        internal int m_SortingOrder;

        public RenderMode renderMode { get { return this.m_RenderMode; } set { this.m_RenderMode = value; } }
        public Camera worldCamera { get { return this.m_Camera; } set { this.m_Camera = value; } }
        public int sortingOrder { get { return this.m_SortingOrder; } set { this.m_SortingOrder = value; } }

        // Layout is not computed headless: nothing is pending.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        internal float m_Alpha = 1f;
        internal bool m_Interactable = true;
        internal bool m_BlocksRaycasts = true;

        public float alpha { get { return this.m_Alpha; } set { this.m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return this.m_Interactable; } set { this.m_Interactable = value; } }
        public bool blocksRaycasts { get { return this.m_BlocksRaycasts; } set { this.m_BlocksRaycasts = value; } }
    }

    public static class GL
    {
        // No graphics device: plug-in render events go nowhere.
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    // Colour and alpha keys blended linearly; white and opaque without keys.
    [Serializable]
    public class Gradient
    {
        internal GradientColorKey[] m_ColorKeys = { new GradientColorKey { color = Color.white, time = 0f }, new GradientColorKey { color = Color.white, time = 1f } };
        internal GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey { alpha = 1f, time = 0f }, new GradientAlphaKey { alpha = 1f, time = 1f } };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (this.m_ColorKeys.Length > 0) c = Blend(this.m_ColorKeys.Length, i => this.m_ColorKeys[i].time, i => this.m_ColorKeys[i].color, time);
            if (this.m_AlphaKeys.Length > 0) c.a = Blend(this.m_AlphaKeys.Length, i => this.m_AlphaKeys[i].time, i => new Color(0f, 0f, 0f, this.m_AlphaKeys[i].alpha), time).a;
            return c;
        }

        static Color Blend(int count, Func<int, float> timeOf, Func<int, Color> valueOf, float t)
        {
            if (t <= timeOf(0)) return valueOf(0);
            for (int i = 1; i < count; i++)
            {
                if (t <= timeOf(i))
                {
                    float span = timeOf(i) - timeOf(i - 1);
                    return Color.Lerp(valueOf(i - 1), valueOf(i), span <= 0f ? 1f : (t - timeOf(i - 1)) / span);
                }
            }
            return valueOf(count - 1);
        }
    }

    // A UI graphic drawing a mesh (a fresh empty one until one is set).
    public class UIMeshRenderer : UI.MaskableGraphic
    {
        [SerializeField] internal Mesh m_Mesh;

        public Mesh mesh { get { return this.m_Mesh ?? (this.m_Mesh = new Mesh()); } set { this.m_Mesh = value; } }
    }

    /// <summary>Screen capture: nothing is drawn headless, so a capture is a blank image of the screen's size.</summary>
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height); }
    }
}
