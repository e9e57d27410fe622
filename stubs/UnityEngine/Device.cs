// Stand-in for the game engine (UnityEngine): device and settings services (SystemInfo, QualitySettings, Cursor) of a headless machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum CursorMode { Auto, ForceSoftware }

    public enum CursorLockMode { None, Locked, Confined }

    public static class SystemInfo
    {
        static string id;

        // Stable per machine: a hash of the machine name.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                    id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return id;
            }
        }

        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " headless"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        // No graphics device.
        public static int graphicsMemorySize { get { return 0; } }
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 3;

        public static string[] names { get { return (string[])levels.Clone(); } }
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// applyExpensiveChanges is ignored here, while in Unity it decides whether costly changes
        /// such as anti-aliasing are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, levels.Length - 1); }

        internal static void Reset()
        {
            level = 3;
            vSyncCount = 1;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// This stub has an empty body and changes nothing, while Unity sets the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public sealed class Rigidbody : Component
    {
        internal Vector3 m_AngularVelocity;

        /// <summary>
        /// This is only a stored value in this stub, while in Unity physics keeps updating it on
        /// every step.
        /// </summary>
        public Vector3 angularVelocity { get { return this.m_AngularVelocity; } set { this.m_AngularVelocity = value; } }
    }

    public sealed class GUILayoutOption { }

    // Immediate-mode debug GUI: OnGUI is not sent headless, and nothing is ever clicked.
    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
    }

    // Screen points are taken as world points (as for an overlay canvas); cameras draw nothing.
    public static class RectTransformUtility
    {
        /// <summary>
        /// Only the child's own rect is measured in this stub, while Unity also includes the active
        /// RectTransforms beneath the child.
        /// </summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            if (!(child is RectTransform rt)) return new Bounds(Vector3.zero, Vector3.zero);
            Rect r = rt.rect;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (Vector2 corner in new[] { r.min, new Vector2(r.xMin, r.yMax), r.max, new Vector2(r.xMax, r.yMin) })
            {
                Vector3 p = root.InverseTransformPoint(rt.TransformPoint(corner));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// cam is ignored and true is always returned here, while Unity casts a ray through a given
        /// camera and returns false when that ray misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            return rect.rect.Contains(local);
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
