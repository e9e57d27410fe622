// Stand-in for the game engine (UnityEngine): Application; platform, language, reachability and folders are set by the host (Headless).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        internal static readonly List<string> openedURLs = new List<string>();
        internal static bool quitRequested;
        internal static RuntimePlatform platform_ = RuntimePlatform.LinuxPlayer;
        internal static SystemLanguage systemLanguage_ = SystemLanguage.English;
        internal static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        internal static string persistentDataPath_;
        internal static string temporaryCachePath_;

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return platform_; } }
        public static SystemLanguage systemLanguage { get { return systemLanguage_; } }
        public static NetworkReachability internetReachability { get { return reachability; } }
        /// <summary>
        /// Fixed in this stub, whereas the engine reports whether the game is running and whether
        /// it runs inside the editor.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath { get { return Headless.Folder(ref persistentDataPath_, "persistent"); } }
        public static string temporaryCachePath { get { return Headless.Folder(ref temporaryCachePath_, "cache"); } }

        // Beside the program, as the player keeps it beside its data.
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        // Recorded (Headless.OpenedURLs) and logged; nothing is opened.
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        // Recorded (Headless.QuitRequested) so the host can end.
        public static void Quit()
        {
            // The process keeps running here, whereas the engine's Quit ends the player.
            quitRequested = true;
        }

        // This machine has no advertising identifier: the callback gets an empty one and an error.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            // This stub always calls back with an empty identifier and returns true, whereas the
            // engine returns false without calling back on platforms that have no advertising
            // identifier.
            delegateMethod?.Invoke(string.Empty, false, "Advertising identifier not available");
            return true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        // A fresh player: no log listeners, nothing asked, the default device.
        internal static void Reset()
        {
            logMessageReceived = null;
            openedURLs.Clear();
            quitRequested = false;
            platform_ = RuntimePlatform.LinuxPlayer;
            systemLanguage_ = SystemLanguage.English;
            reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }
}
