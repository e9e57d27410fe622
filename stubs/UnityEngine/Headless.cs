// Stand-in for the game engine (UnityEngine): the host API of the stand-in itself, for the start program and the tests.
//
// UnityEngine.Headless plays the engine's player: nothing runs by itself. An exception a thread of the game leaves unhandled is logged
// (the thread ends) and the program goes on.
//   Frame(deltaTime)              runs one frame: time advances by deltaTime (scaled by Time.timeScale for game time), pending Start,
//                                 Update, due Invokes, coroutines (null / WaitForSeconds / operations), LateUpdate, then the objects
//                                 Destroy()ed during the frame go, then WaitForEndOfFrame coroutines.
//   RunUntil(cond, max, dt)       runs frames until cond() holds (checked before each frame); false if it still fails after max frames.
//   ApplicationPause/Focus/Quit   send OnApplicationPause(bool)/OnApplicationFocus(bool)/OnApplicationQuit to the active behaviours.
//   Reset()                       destroys every object and clears time, input, log listeners, records of URLs/quit, caches and
//                                 settings to defaults.
//   Folders                       PlayerPrefsFolder, PersistentDataFolder (Application.persistentDataPath), TemporaryCacheFolder
//                                 (Application.temporaryCachePath), ResourcesFolder (Resources.Load); unset ones default to folders
//                                 under the system temp folder (the resources folder to "Resources" beside the program).
//   Device state                  Platform, SystemLanguage, InternetReachability; SetKey, SetMouseButton, MousePosition, ScrollMouse, SetTouches
//                                 (read by Input from the next frame on); QuitRequested and OpenedURLs record what the game asked.
//   LeftEmpty(object, field)      whether the object's document names that reference field as null (the game's code fills it).
//   ApprovePurchase(productId)    the store stand-in declines every payment; this lets one purchase of that product succeed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Headless
    {
        static string playerPrefsFolder, resourcesFolder;

        // The engine's player logs an exception that a thread of the game leaves unhandled and goes on (that thread ends), where .NET
        // would end the process. The handler is the process's: the first player sets it (the tests start several in one process).
        static Headless()
        {
            try
            {
                ExceptionHandling.SetUnhandledExceptionHandler(e => { Console.Error.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); return true; });
            }
            catch (InvalidOperationException) { }
        }

        public static void Frame(float deltaTime) { PlayerLoop.Frame(deltaTime); }

        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                PlayerLoop.Frame(deltaTime);
            }
            return condition();
        }

        /// <summary>Whether the document an object was read from (or copied from) names that reference field as null.</summary>
        public static bool LeftEmpty(Object obj, string field) { return SerializedFields.leftEmpty.TryGetValue(obj, out HashSet<string> empty) && empty.Contains(field); }

        public static void ApplicationPause(bool paused) { PlayerLoop.SendToAll("OnApplicationPause", paused); }

        public static void ApplicationFocus(bool focused) { PlayerLoop.SendToAll("OnApplicationFocus", focused); }

        public static void ApplicationQuit()
        {
            PlayerLoop.SendToAll("OnApplicationQuit", false);
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Shader.ResetKeywords();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Debug.unityLogger.logEnabled = true;
            Debug.unityLogger.filterLogType = LogType.Log;
            Application.Reset();
            Random.InitState(0);
            PlayerPrefs.Reload();
            Resources.Reset();
            Social.Active = null;
            Purchasing.Billing.approved.Clear();
        }

        public static string PlayerPrefsFolder
        {
            get { return Folder(ref playerPrefsFolder, "prefs"); }
            set { playerPrefsFolder = value; PlayerPrefs.Reload(); }
        }

        public static string PersistentDataFolder
        {
            get { return Application.persistentDataPath; }
            set { Application.persistentDataPath_ = value; }
        }

        public static string TemporaryCacheFolder
        {
            get { return Application.temporaryCachePath; }
            set { Application.temporaryCachePath_ = value; }
        }

        public static string ResourcesFolder
        {
            get { return resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { resourcesFolder = value; Resources.Reset(); }
        }

        public static RuntimePlatform Platform { get { return Application.platform_; } set { Application.platform_ = value; } }

        public static SystemLanguage SystemLanguage { get { return Application.systemLanguage_; } set { Application.systemLanguage_ = value; } }

        public static NetworkReachability InternetReachability { get { return Application.reachability; } set { Application.reachability = value; } }

        public static bool QuitRequested { get { return Application.quitRequested; } }

        public static IReadOnlyList<string> OpenedURLs { get { return Application.openedURLs; } }

        public static void SetKey(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }

        public static void SetMouseButton(int button, bool pressed) { Input.SetKey(KeyCode.Mouse0 + button, pressed); }

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition_ = value; } }

        // The wheel turned by that many steps (positive up), seen in the next frame.
        public static void ScrollMouse(float steps) { Input.mouseScrollDelta_ = new Vector2(0f, steps); }

        public static void SetTouches(params Touch[] touches) { Input.touches_ = touches ?? new Touch[0]; }

        // The store declines every payment; this lets the next purchase of one product go through (a test's own call).
        public static void ApprovePurchase(string productId)
        {
            Purchasing.Billing.approved.TryGetValue(productId, out int count);
            Purchasing.Billing.approved[productId] = count + 1;
        }

        internal static string Folder(ref string folder, string name)
        {
            if (folder == null) folder = Path.Combine(Path.GetTempPath(), "UnityEngine.Headless", name);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
