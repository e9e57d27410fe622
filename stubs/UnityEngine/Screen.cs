// Stand-in for the game engine (UnityEngine): Screen and Resolution; a 1920x1080 window by default on a display that lists three
// modes (960x540, 1280x720, 1920x1080), whatever size the game has set.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; }
        public int height { get; }
        public int refreshRate { get; }

        internal Resolution(int width, int height, int refreshRate)
        {
            this.width = width;
            this.height = height;
            this.refreshRate = refreshRate;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = -2;
        public static Resolution[] resolutions { get { return new[] { new Resolution(960, 540, 60), new Resolution(1280, 720, 60), new Resolution(1920, 1080, 60) }; } }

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
