// Stand-in for the game engine (UnityEngine): Screen and Resolution; a 1920x1080 window by default, no listed display modes.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; }
        public int height { get; }
        public int refreshRate { get; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = -2;
        public static Resolution[] resolutions { get { return new Resolution[0]; } }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = false;
            sleepTimeout = -2;
        }
    }
}
