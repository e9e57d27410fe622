// Stand-in for the window framework (UnityEngine.UI.Windows): the window system (show, hide, find, flows, events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI.Windows.Audio;
using UnityEngine.UI.Windows.Components.Events;
using UnityEngine.UI.Windows.Plugins.Flow;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>
    /// Opens and closes windows. A window is a copy of its source (a registered one, or its prefab in the
    /// engine's Resources at "Windows/" + its type's full name), or a component on a new object when it
    /// has none; one instance per type: showing a type that is open passes the parameters to the open
    /// instance and shows it again. The last shown window is the current (active) one.
    /// </summary>
    public static class WindowSystem {

        private struct HistoryItem {
            public WindowBase window;
            public WindowObjectState state;
        }

        private static readonly List<WindowBase> opened = new List<WindowBase>();
        private static readonly List<HistoryItem> history = new List<HistoryItem>();
        private static readonly Dictionary<Type, WindowBase> sources = new Dictionary<Type, WindowBase>();
        private static readonly Dictionary<Type, WindowBase> templates = new Dictionary<Type, WindowBase>();
        private static readonly Dictionary<ClipType, float> volumes = new Dictionary<ClipType, float>();
        private static WindowBase[] defaults = new WindowBase[0];
        private static bool audioMuted;
        private static bool batch;
        private static WindowSystemRunner runner;
        internal static WindowLayoutPreferences customLayoutPreferences;
        internal static readonly SystemEvents events = new SystemEvents();

        /// <summary>Called with each window whose show has ended.</summary>
        public static event Action<WindowBase> onWindowOpened;
        /// <summary>Called with each window whose show begins.</summary>
        public static event Action<WindowBase> onWindowShowBegin;
        /// <summary>Called with each window whose hide has ended.</summary>
        public static event Action<WindowBase> onWindowHidden;
        /// <summary>Asked before a window opens; a false answer keeps it closed (Show returns null).</summary>
        public static event Func<WindowBase, bool> onShowValidation;
        /// <summary>Raised on each flow transition: (index, fromId, toId, hide).</summary>
        public static ComponentEvent<int, int, int, bool> onTransition = new ComponentEvent<int, int, int, bool>();

        /// <summary>Platform the game runs as: the engine's Application.platform.</summary>
        public static RuntimePlatform GetCurrentRuntimePlatform() {

            return Application.platform;

        }

        #region Show
        public static T Show<T>() where T : WindowBase {

            return Show_INTERNAL<T>(null, null, null, null);

        }

        public static T Show<T>(Action<T> onParametersPassCall) where T : WindowBase {

            return Show_INTERNAL<T>(null, null, onParametersPassCall, null);

        }

        /// <summary>The call passes the parameters (the list beside it is passed only when no call is given).</summary>
        public static T Show<T>(Action<T> onParametersPassCall, params object[] parameters) where T : WindowBase {

            return Show_INTERNAL<T>(null, null, onParametersPassCall, parameters);

        }

        /// <summary>Passes the parameters to the window's OnParametersPass overload that takes them.</summary>
        public static T Show<T>(params object[] parameters) where T : WindowBase {

            return Show_INTERNAL<T>(null, null, null, parameters);

        }

        public static T Show<T>(Action<T> afterGetInstance, AttachItem transitionItem, Action<T> onParametersPass = null) where T : WindowBase {

            return Show_INTERNAL<T>(null, afterGetInstance, onParametersPass, null);

        }

        public static T Show<T>(AttachItem transitionItem, Action<T> onParametersPass = null) where T : WindowBase {

            return Show_INTERNAL<T>(null, null, onParametersPass, null);

        }

        /// <summary>Opens a copy of the given window (a source, e.g. a registered prefab).</summary>
        public static T Show<T>(T source) where T : WindowBase {

            return Show_INTERNAL<T>(source, null, null, null);

        }

        /// <summary>Nothing is loaded headless, so the window opens at once.</summary>
        public static void ShowAsync<T>(Action<T> onParametersPassCall) where T : WindowBase {

            Show_INTERNAL<T>(null, null, onParametersPassCall, null);

        }

        internal static T Show_INTERNAL<T>(T source, Action<T> afterGetInstance, Action<T> onParametersPass, object[] parameters) where T : WindowBase {

            var type = (source != null ? source.GetType() : typeof(T));
            T window = null;
            for (int i = opened.Count - 1; i >= 0; --i) {

                if (opened[i] != null && opened[i].GetType() == type && opened[i].state == WindowObjectState.Shown) {

                    window = (T)opened[i];
                    break;

                }

            }

            var reuse = (window != null);
            if (reuse == false) {

                window = CreateInstance<T>(source, type);
                if (window == null) return null;
                if (Validate(window) == false) {

                    Object.Destroy(window.gameObject);
                    return null;

                }
                window.Construct();

            }

            opened.Remove(window);
            opened.Add(window);

            if (afterGetInstance != null) afterGetInstance(window);
            if (onParametersPass != null) {

                onParametersPass(window);

            } else if (parameters != null && parameters.Length > 0) {

                PassParameters(window, parameters);

            } else {

                window.OnEmptyPass();

            }

            WindowSystemLogger.Log("Show " + type.Name);
            ShowInstance(window, null);
            return window;

        }

        private static T CreateInstance<T>(T source, Type type) where T : WindowBase {

            if (source == null) source = GetPrefab(type) as T;

            T window;
            if (source != null) {

                window = Object.Instantiate(source, Runner().transform, false);
                window.gameObject.SetActive(true);
                window.name = type.Name;

            } else {

                if (type.IsAbstract == true) {

                    Debug.LogError("WindowSystem: cannot create the abstract window " + type);
                    return null;

                }
                var go = new GameObject(type.Name, typeof(RectTransform));
                go.transform.SetParent(Runner().transform, false);
                window = (T)go.AddComponent(type);

            }

            return window;

        }

        private static bool Validate(WindowBase window) {

            if (onShowValidation == null) return true;
            foreach (Func<WindowBase, bool> item in onShowValidation.GetInvocationList()) {

                if (item(window) == false) return false;

            }

            return true;

        }

        /// <summary>Calls the OnParametersPass overload whose parameters accept the given values.</summary>
        private static void PassParameters(WindowBase window, object[] parameters) {

            foreach (var method in window.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {

                if (method.Name != "OnParametersPass" || method.IsGenericMethodDefinition == true) continue;
                var args = method.GetParameters();
                if (args.Length != parameters.Length) continue;
                var ok = true;
                for (int i = 0; i < args.Length && ok == true; ++i) {

                    var value = parameters[i];
                    ok = (value == null ? args[i].ParameterType.IsValueType == false : args[i].ParameterType.IsInstanceOfType(value));

                }
                if (ok == false) continue;
                method.Invoke(window, parameters);
                return;

            }

            Debug.LogError(string.Format("WindowSystem: {0} has no OnParametersPass for {1} parameters", window.GetType().Name, parameters.Length));

        }

        /// <summary>Inits the window when needed and runs its show.</summary>
        internal static void ShowInstance(WindowBase window, AppearanceParameters parameters) {

            if (window.layout == null) window.Construct();
            if (opened.Contains(window) == false) opened.Add(window);
            if (window.inited == false) window.DoInit();
            if (onWindowShowBegin != null) onWindowShowBegin(window);
            window.DoShow(parameters ?? AppearanceParameters.Default());

        }

        /// <summary>The top window becomes the active one, the others inactive.</summary>
        internal static void Activate() {

            var top = GetCurrentWindow();
            foreach (var item in opened.ToArray()) {

                if (item != null && item != top && item.activeState == ActiveState.Active) item.SetActive(false);

            }
            if (top != null) top.SetActive(true);

        }

        internal static void OnShown(WindowBase window) {

            Activate();
            AddToHistory(window, WindowObjectState.Shown, false);
            if (onWindowOpened != null) onWindowOpened(window);

        }

        internal static void OnHidden(WindowBase window, bool wasTop) {

            opened.Remove(window);
            RemoveFromHistory(window);
            if (onWindowHidden != null) onWindowHidden(window);
            if (wasTop == true && batch == false) {

                var top = GetCurrentWindow();
                if (top != null) top.SetActive(true);

            }

        }

        internal static void DestroyHidden(WindowBase window) {

            if (window == null || window.state == WindowObjectState.Shown || opened.Contains(window) == true) return;
            window.DoDeinit();
            Object.Destroy(window.gameObject);

        }

        /// <summary>
        /// The window's source: the one registered for its type, else its prefab in the engine's Resources at
        /// "Windows/" + the type's full name (e.g. Windows/MW2.UI.Social.Login.LoginScreen), else none.
        /// </summary>
        private static WindowBase GetPrefab(Type type) {

            WindowBase source;
            if (sources.TryGetValue(type, out source) == false) {

                var prefab = UnityEngine.Resources.Load<GameObject>("Windows/" + type.FullName);
                source = (prefab != null ? prefab.GetComponent(type) as WindowBase : null);
                sources[type] = source;

            }

            return source;

        }

        /// <summary>Registers a window source: Show of its type opens a copy of it.</summary>
        public static void RegisterWindow(WindowBase source) {

            if (source != null) sources[source.GetType()] = source;

        }

        /// <summary>The registered source of that type, or a template instance (never shown) whose flows work.</summary>
        public static T GetSource<T>() where T : WindowBase {

            var source = GetPrefab(typeof(T));
            if (source != null) return (T)source;
            if (templates.TryGetValue(typeof(T), out source) == true && source != null) return (T)source;

            var go = new GameObject(typeof(T).Name + " (source)", typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(Runner().transform, false);
            var template = go.AddComponent<T>();
            template.Construct();
            templates[typeof(T)] = template;
            return template;

        }
        #endregion

        #region Defaults
        /// <summary>The windows ShowDefault opens (consoles set them; mobile has none).</summary>
        public static void SetDefaultsForRuntime(WindowBase window) {

            defaults = new WindowBase[] { window };

        }

        public static void SetDefaultsForRuntime(WindowBase window, WindowBase secondWindow) {

            defaults = (secondWindow != null ? new WindowBase[] { secondWindow, window } : new WindowBase[] { window });

        }

        /// <summary>Opens the default windows (a new instance of each one's type).</summary>
        public static void ShowDefault() {

            foreach (var item in defaults) {

                if (ReferenceEquals(item, null) == true) continue;
                var type = item.GetType();
                var method = typeof(WindowSystem).GetMethod("Show_INTERNAL", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type);
                method.Invoke(null, new object[] { null, null, null, null });

            }

        }

        public static void SetCustomLayoutPreferences(WindowLayoutPreferences preferences) {

            customLayoutPreferences = preferences;

        }
        #endregion

        #region Find
        public static T FindOpened<T>() where T : WindowBase {

            return FindOpened<T>(null);

        }

        public static T FindOpened<T>(Func<T, bool> predicate) where T : WindowBase {

            for (int i = opened.Count - 1; i >= 0; --i) {

                var item = opened[i] as T;
                if (item != null && item.state == WindowObjectState.Shown && (predicate == null || predicate(item) == true)) return item;

            }

            return null;

        }

        /// <summary>The top window: the last one shown that is still open (and goes in the history).</summary>
        public static WindowBase GetCurrentWindow() {

            for (int i = opened.Count - 1; i >= 0; --i) {

                if (opened[i] != null && opened[i].state == WindowObjectState.Shown && opened[i].preferences.addInHistory == true) return opened[i];

            }

            return null;

        }

        public static WindowBase GetTopWindow() {

            return GetCurrentWindow();

        }

        public static List<WindowBase> GetCurrentList() {

            return new List<WindowBase>(opened);

        }

        public static List<WindowBase> GetActiveWindows() {

            return opened.FindAll(x => x != null && x.IsVisible() == true);

        }
        #endregion

        #region Hide
        public static void HideAll<T>(WindowBase except, Action callback) where T : WindowBase {

            HideAll_INTERNAL(x => x is T && x != except, callback);

        }

        /// <summary>Hides every open window, then calls back (resources are cleaned up).</summary>
        public static void HideAllAndClean(Action callback = null, bool immediately = false) {

            HideAllAndClean((List<WindowBase>)null, callback, false, immediately);

        }

        /// <summary>Hides every open window but except and those never destroyed; forceAll also closes the async loader.</summary>
        public static void HideAllAndClean(WindowBase except, Action callback = null, bool forceAll = false, bool immediately = false) {

            HideAllAndClean(new List<WindowBase>() { except }, callback, forceAll, immediately);

        }

        public static void HideAllAndClean(List<WindowBase> except, Action callback) {

            HideAllAndClean(except, callback, false, false);

        }

        public static void HideAllAndClean(List<WindowBase> except, Action callback, bool forceAll, bool immediately) {

            if (forceAll == true) HideAsyncLoader();
            HideAll_INTERNAL(x => (except == null || except.Contains(x) == false) && x.preferences.dontDestroyEver == false, () => {
                WindowSystemResources.Cleanup();
                if (callback != null) callback();
            });

        }

        private static void HideAll_INTERNAL(Predicate<WindowBase> filter, Action callback) {

            var list = opened.FindAll(x => x != null && filter(x) == true);
            batch = true;
            try {

                foreach (var item in list) item.Hide();

            } finally {

                batch = false;

            }

            var top = GetCurrentWindow();
            if (top != null) top.SetActive(true);
            if (callback != null) callback();

        }

        /// <summary>Destroys a window at once (hidden first, without its callbacks).</summary>
        public static void DestroyWindow(WindowBase window) {

            if (window == null) return;
            if (window.state == WindowObjectState.Shown) window.Hide();
            opened.Remove(window);
            window.DoDeinit();
            Object.Destroy(window.gameObject);

        }

        public static void CleanWindow(WindowBase window, bool forced, Action callback) {

            DestroyWindow(window);
            if (callback != null) callback();

        }

        /// <summary>Hides and destroys every window (forced also closes the async loader) and cleans up resources.</summary>
        public static void Clean(bool forced) {

            foreach (var item in opened.ToArray()) DestroyWindow(item);
            if (forced == true) HideAsyncLoader();
            WindowSystemResources.Cleanup();

        }
        #endregion

        #region History
        public static void AddToHistory(WindowBase window, WindowObjectState state, bool forced) {

            if (window == null || window.preferences.addInHistory == false) return;
            if (forced == false && history.Exists(x => x.window == window) == true) return;
            history.Add(new HistoryItem() { window = window, state = state });

        }

        public static void RemoveFromHistory(WindowBase window) {

            history.RemoveAll(x => x.window == window);

        }

        /// <summary>Drops the history entries of windows that are gone.</summary>
        public static void RefreshHistory() {

            history.RemoveAll(x => x.window == null || opened.Contains(x.window) == false);

        }
        #endregion

        #region Functions and flows
        /// <summary>Calls back with the route index when the function window returns (WindowSystem.CallFunction).</summary>
        public static void RegisterFunctionCallback(WindowBase window, Action<int> callback) {

            if (window != null) window.functionCallback = callback;

        }

        public static void RemoveFunction(WindowBase window) {

            if (window != null) window.functionCallback = null;

        }

        /// <summary>Return of a function window through the route index: its registered callback runs, once.</summary>
        public static void CallFunction(WindowBase window, int index) {

            if (window == null) return;
            var callback = window.functionCallback;
            window.functionCallback = null;
            if (callback != null) callback(index);

        }

        public static void OnDoTransition(int index, int fromId, int toId, bool hide) {

            onTransition.Invoke(index, fromId, toId, hide);

        }
        #endregion

        #region Events
        public static void SendManualEvent<T>(T data) where T : IManualEvent {

            foreach (var item in opened.ToArray()) {

                if (item != null) item.SendManualEvent(data);

            }

        }

        internal static void SendLocalizationChanged() {

            foreach (var item in opened.ToArray()) {

                if (item != null) item.SendLocalizationChanged();

            }

        }

        public static SystemEvents GetEvents() {

            return events;

        }
        #endregion

        #region Loader
        /// <summary>Shows the loading overlay (nothing is drawn headless); the callback runs once it is shown.</summary>
        public static void ShowAsyncLoader(Action callback = null) {

            if (callback != null) callback();

        }

        /// <summary>Hides the loading overlay (nothing is drawn headless).</summary>
        public static void HideAsyncLoader() { }
        #endregion

        #region Audio
        public static void SetVolume(ClipType clipType, float value) {

            volumes[clipType] = value;

        }

        public static float GetVolume(ClipType clipType) {

            float value;
            if (audioMuted == true) return 0f;
            return (volumes.TryGetValue(clipType, out value) == true ? value : 1f);

        }

        public static void AudioMute() {

            audioMuted = true;

        }

        public static void AudioUnmute() {

            audioMuted = false;

        }
        #endregion

        #region Objects and coordinates
        /// <summary>A copy of the source (with its nested window elements in the tree).</summary>
        public static T Instantiate<T>(T source, bool activeState = true) where T : Component {

            return Instantiator.Instantiate(source, activeState);

        }

        public static void Destroy(Component component) {

            Instantiator.Destroy(component);

        }

        /// <summary>The layout fills the screen at scale 1, so screen and window points are the same.</summary>
        public static Vector2 ConvertPointScreenToWindow(Vector2 point, WindowObject handler) {

            return point;

        }

        /// <summary>A window point in GL screen space (0..1 on each axis).</summary>
        public static Vector3 ConvertPointWindowToGLScreen(Vector3 point, WindowObject handler) {

            return new Vector3(point.x / Mathf.Max(1, UnityEngine.Screen.width), point.y / Mathf.Max(1, UnityEngine.Screen.height), point.z);

        }
        #endregion

        /// <summary>The hidden object that runs the window system's per-frame work (delays, deferred destroys).</summary>
        internal static WindowSystemRunner Runner() {

            if (runner == null) {

                var go = new GameObject("WindowSystem");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<WindowSystemRunner>();

            }

            return runner;

        }

    }

    /// <summary>Runs the window system's delayed work on the frame loop.</summary>
    internal class WindowSystemRunner : MonoBehaviour {

        private List<Action> nextFrame = new List<Action>();
        private List<Action> running = new List<Action>();

        public void NextFrame(Action action) {

            this.nextFrame.Add(action);

        }

        public void Delay(float seconds, Action action) {

            this.StartCoroutine(this.Delay_YIELD(seconds, action));

        }

        private IEnumerator Delay_YIELD(float seconds, Action action) {

            yield return new WaitForSeconds(seconds);
            action();

        }

        public void Update() {

            WindowSystemInput.Update();
            var list = this.nextFrame;
            this.nextFrame = this.running;
            this.running = list;
            foreach (var action in list) action();
            list.Clear();

        }

        /// <summary>The back key (Escape, Android's back) reaches the current window's back action.</summary>
        public void LateUpdate() {

            var current = WindowSystem.GetCurrentWindow();
            if (current != null) current.events.backButtonBehaviour.LateUpdate(current);

        }

    }

    /// <summary>Callbacks on events of given window objects (WindowSystem.GetEvents()).</summary>
    public class SystemEvents {

        private readonly List<KeyValuePair<KeyValuePair<object, WindowEventType>, Action>> items = new List<KeyValuePair<KeyValuePair<object, WindowEventType>, Action>>();

        public void Register<T>(T instance, WindowEventType type, Action callback) where T : WindowObject {

            this.items.Add(new KeyValuePair<KeyValuePair<object, WindowEventType>, Action>(new KeyValuePair<object, WindowEventType>(instance, type), callback));

        }

        public void Unregister<T>(T instance, WindowEventType type, Action callback) where T : WindowObject {

            this.items.RemoveAll(x => x.Key.Key == (object)instance && x.Key.Value == type && x.Value == callback);

        }

        internal void Raise(object instance, WindowEventType type) {

            if (this.items.Count == 0) return;
            foreach (var item in this.items.ToArray()) {

                if (item.Key.Key == instance && item.Key.Value == type && item.Value != null) item.Value();

            }

        }

    }

    /// <summary>Logging switch of the window system.</summary>
    public static class WindowSystemLogger {

        private static bool enabled;
        private static LogType level = LogType.Log;

        public static void SetState(bool state, LogType logType) {

            enabled = state;
            level = logType;

        }

        internal static void Log(string text) {

            if (enabled == true && level == LogType.Log) Debug.Log("[WindowSystem] " + text);

        }

    }

}
