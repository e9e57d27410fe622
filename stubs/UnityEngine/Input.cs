// Stand-in for the game engine (UnityEngine): Input; keys, mouse and touches are the state the host sets (Headless.SetKey, ...), none by default.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, LeftBracket = 91, Backslash = 92, RightBracket = 93,
        BackQuote = 96, A = 97, C = 99, D = 100, Q = 113, Delete = 127, Keypad0 = 256, Keypad1 = 257, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, F10 = 291,
        RightControl = 305, LeftControl = 306, RightCommand = 309, LeftCommand = 310,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameHeld = new HashSet<KeyCode>();
        internal static Vector3 mousePosition_;
        internal static Vector2 mouseScrollDelta_, frameScroll;
        internal static Touch[] touches_ = new Touch[0];

        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) held.Add(key); else held.Remove(key);
        }

        // Each frame sees the state the host set before it; Down/Up are the changes since the previous frame.
        internal static void BeginFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(frameHeld);
            frameHeld.Clear();
            frameHeld.UnionWith(held);
            // A scroll the host set lasts one frame.
            frameScroll = mouseScrollDelta_;
            mouseScrollDelta_ = Vector2.zero;
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            frameHeld.Clear();
            mousePosition_ = Vector3.zero;
            mouseScrollDelta_ = frameScroll = Vector2.zero;
            touches_ = new Touch[0];
        }

        public static bool GetKey(KeyCode key) { return frameHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return frameHeld.Contains(key) && !heldLastFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !frameHeld.Contains(key) && heldLastFrame.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKeyDown { get { foreach (KeyCode key in frameHeld) if (!heldLastFrame.Contains(key)) return true; return false; } }

        public static Vector3 mousePosition { get { return mousePosition_; } }
        public static Vector2 mouseScrollDelta { get { return frameScroll; } }
        /// <summary>
        /// Touches stay exactly as the host last set them, phase included, from frame to frame. In
        /// Unity, a touch reported as Began shows up as Moved or Stationary in later frames, and an
        /// Ended touch drops out.
        /// </summary>
        public static int touchCount { get { return touches_.Length; } }
        public static Touch GetTouch(int index) { return touches_[index]; }
    }
}
