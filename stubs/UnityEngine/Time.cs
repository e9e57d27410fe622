// Stand-in for the game engine (UnityEngine): Time, advanced only by the frame loop (Headless.Frame), so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        static double time_, unscaledTime_;
        static float timeScale_ = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)time_; } }
        /// <summary>
        /// Grows only by the steps passed to Advance, so it holds still within a frame, while
        /// Unity's value reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledTime_; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return timeScale_; }
            set { timeScale_ = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale_;
            time_ += deltaTime;
            unscaledTime_ += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time_ = unscaledTime_ = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale_ = 1f;
            frameCount = 0;
        }
    }
}
