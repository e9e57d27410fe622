// Stand-in for the window framework (UnityEngine.UI.Windows): windows, their layout, events and modules.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Events;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>
    /// A window: created by WindowSystem from its prefab (or on a new object), with a layout whose containers and
    /// components are adopted from the prefab or made on demand. Life cycle: parameters → OnPreInit → OnInit (window, then
    /// components) → OnWindowLayoutComplete → OnShowBegin (modules, window, components) → OnShowEnd (held while a show wait
    /// counter is open or the window is paused) →
    /// OnWindowActive/OnWindowOpen; Hide: OnHideBegin → OnHideEnd → OnDeinit (next frame, then destroyed).
    /// </summary>
    public class WindowBase : WindowObject, IWindow, IFunctionIteration {

        /// <summary>What the window plays while shown; the id is kept for the game's audio code.</summary>
        [Serializable]
        public class AudioInfo {
            public int id;
        }

        /// <summary>Set in the window's prefab: a window kept out of the history (an overlay without content) never becomes the current window;
        /// one never destroyed (a listener for the whole session) stays open through every HideAllAndClean.</summary>
        [Serializable]
        public class Preferences {
            public bool addInHistory = true;
            public bool dontDestroyEver;
        }

        public int windowId;
        public Preferences preferences = new Preferences();
        public Camera workCamera;
        public AudioInfo audio = new AudioInfo();
        /// <summary>The window's events; its back button behaviour is set in its prefab.</summary>
        public WindowEvents events = new WindowEvents();

        [NonSerialized] internal bool inited;
        [NonSerialized] internal bool hiding;
        [NonSerialized] internal bool paused;
        [NonSerialized] internal WindowObjectState state = WindowObjectState.Hidden;
        [NonSerialized] internal ActiveState activeState = ActiveState.Inactive;
        [NonSerialized] internal WindowLayout layout;
        [NonSerialized] internal List<WindowModule> modules = new List<WindowModule>();
        [NonSerialized] internal Action<int> functionCallback;
        [NonSerialized] private int showWaitCounter;
        [NonSerialized] private Action showEnd;
        [NonSerialized] private readonly List<Action> hideCallbacks = new List<Action>();

        public override WindowBase GetWindow() {

            return this;

        }

        #region Life cycle (overridden by the game)
        public virtual void OnEmptyPass() { }
        public virtual void OnPreInit() { }
        public virtual void OnInit() { }
        public virtual void OnWindowLayoutComplete() { }
        public virtual void OnDeinit(Action callback) { if (callback != null) callback(); }
        public virtual void OnShowBegin() { }
        public virtual void OnShowBegin(AppearanceParameters parameters) { }
        public virtual void OnShowEnd() { }
        public virtual void OnHideBegin() { }
        public virtual void OnHideEnd() { }
        public virtual void OnWindowActive() { }
        public virtual void OnWindowInactive() { }
        public virtual void OnWindowOpen() { }
        public virtual void OnLocalizationChanged() { }
        public virtual void OnCameraReset() { }
        public virtual void OnBackButtonAction() { }
        public virtual void OnManualEvent<T>(T data) where T : IManualEvent { }
        #endregion

        #region State
        public virtual WindowObjectState GetState() {

            return this.state;

        }

        public ActiveState GetActiveState() {

            return (this.paused == true ? ActiveState.Inactive : this.activeState);

        }

        public bool IsVisible() {

            return this.state == WindowObjectState.Shown && this.hiding == false;

        }

        /// <summary>Holds the window inactive (input handlers check the active state) until Resume; a window paused before its show
        /// ends (the game pauses it in OnInit) ends its show when it is resumed.</summary>
        public void Pause() {

            if (this.paused == true) return;
            var wasActive = (this.GetActiveState() == ActiveState.Active);
            this.paused = true;
            if (wasActive == true) this.RunActive(false);

        }

        public void Resume() {

            if (this.paused == false) return;
            this.paused = false;
            if (this.GetActiveState() == ActiveState.Active) this.RunActive(true);
            if (this.showWaitCounter == 0 && this.showEnd != null) this.showEnd();

        }
        #endregion

        #region Layout
        /// <summary>The layout root: its first child is the layout instance's root.</summary>
        public Transform GetLayoutRoot() {

            return this.layout.transform;

        }

        internal WindowLayout GetLayout() {

            return this.layout;

        }

        /// <summary>The container with the given tag, created when first asked for.</summary>
        public WindowLayoutElement GetLayoutContainer(LayoutTag tag) {

            return this.layout.GetContainer((int)tag);

        }

        public WindowLayoutElement GetLayoutContainer(WindowLayoutLayer layer) {

            return this.layout.GetContainer(1000 + (int)layer);

        }

        /// <summary>A component of the layout: in the tagged container; asked for without a tag, where the window's prefab placed
        /// it (below a tag's object: in that tagged container, as each container is searched), else in the untagged one.</summary>
        public T GetLayoutComponent<T>(LayoutTag tag = LayoutTag.None) where T : class {

            if (tag == LayoutTag.None) {

                foreach (var element in this.GetComponentsInChildren<WindowObjectElement>(true)) {

                    if (element is T == false || element.rootComponent != null || element.transform.IsChildOf(this.layout.transform) == true) continue;
                    for (var above = element.transform.parent; above != null && above != this.transform; above = above.parent) {

                        if (Enum.TryParse<LayoutTag>(above.name, out var placed) == true && Enum.IsDefined(typeof(LayoutTag), above.name) == true) return this.layout.GetContainer((int)placed).GetOrCreate<T>();

                    }

                }

            }
            return this.layout.GetContainer((int)tag).GetOrCreate<T>();

        }

        public void GetLayoutComponent<T>(out T component, LayoutTag tag = LayoutTag.None) where T : class {

            component = this.GetLayoutComponent<T>(tag);

        }

        public void GetLayoutComponent<T>(LayoutTag tag, out T component) where T : class {

            component = this.GetLayoutComponent<T>(tag);

        }

        public void GetLayoutComponent<T>(out T component, WindowLayoutLayer layer) where T : class {

            component = this.GetLayoutContainer(layer).GetOrCreate<T>();

        }

        /// <summary>The module of that type attached to the window object, or null.</summary>
        public T GetModule<T>() where T : WindowModule {

            for (int i = 0; i < this.modules.Count; ++i) {

                var module = this.modules[i] as T;
                if (module != null) return module;

            }

            return null;

        }

        public void ApplyInnerCameras(Camera[] cameras, bool front) {

            if (cameras == null || this.workCamera == null) return;
            for (int i = 0; i < cameras.Length; ++i) {

                if (cameras[i] == null) continue;
                cameras[i].depth = this.workCamera.depth + (front == true ? 1 + i : -1 - i);

            }

        }

        public void SetAsOrthoraphic() {

            if (this.workCamera != null) this.workCamera.orthographic = true;

        }

        public void SetAsPerspective() {

            if (this.workCamera != null) this.workCamera.orthographic = false;

        }
        #endregion

        #region Show / hide
        public void Show() {

            WindowSystem.ShowInstance(this, null);

        }

        /// <summary>Keeps the show from ending until the AppearanceParameters given to OnShowBegin is called.</summary>
        public void AddShowWaitCounter() {

            ++this.showWaitCounter;

        }

        public void Hide() { this.Hide(null, true); }

        public void Hide(Action callback) { this.Hide(callback, true); }

        public void Hide(bool immediately) { this.Hide(null, immediately); }

        public void Hide(Plugins.Flow.AttachItem transitionItem) { this.Hide(null, transitionItem); }

        public void Hide(Action callback, Plugins.Flow.AttachItem transitionItem) { this.Hide(callback, true); }

        public void Hide(Action callback, bool immediately) {

            if (this == null || this.state == WindowObjectState.Hidden) {

                if (callback != null) callback();
                return;

            }

            if (callback != null) this.hideCallbacks.Add(callback);
            if (this.hiding == true) return;
            this.hiding = true;

            var wasTop = (WindowSystem.GetCurrentWindow() == this);
            this.OnHideBegin();
            this.layout.DoHideBegin();
            // A module hidden by itself (module.Hide()) is not hidden again.
            this.ForModules(x => { if (x.state == WindowObjectState.Shown) x.DoHideBegin(); });
            this.events.Raise(WindowEventType.OnHideBegin);

            this.layout.DoHideEnd();
            this.OnHideEnd();
            this.ForModules(x => { if (x.state == WindowObjectState.Shown) x.DoHideEnd(); });
            this.state = WindowObjectState.Hidden;
            this.hiding = false;
            this.showEnd = null;
            if (this.activeState == ActiveState.Active) this.SetActive(false);
            WindowSystem.OnHidden(this, wasTop);
            this.events.Raise(WindowEventType.OnHideEnd);
            this.events.Raise(WindowEventType.OnHideEndLate);

            var callbacks = this.hideCallbacks.ToArray();
            this.hideCallbacks.Clear();
            foreach (var item in callbacks) item();

            // Deinit and destroy on the next frame, so code after Hide() still finds its fields.
            WindowSystem.Runner().NextFrame(() => WindowSystem.DestroyHidden(this));

        }
        #endregion

        #region Drivers
        /// <summary>Builds the layout (root, containers) and the nested components the window's fields ask for.</summary>
        internal void Construct() {

            this.events.backButtonBehaviour.window = this;
            var layoutObject = new GameObject("Layout", typeof(RectTransform));
            layoutObject.transform.SetParent(this.transform, false);
            this.layout = layoutObject.AddComponent<WindowLayout>();
            this.layout.window = this;
            this.layout.Build();

            if (this.workCamera == null) {

                var cameraObject = new GameObject("Camera");
                cameraObject.transform.SetParent(this.transform, false);
                this.workCamera = cameraObject.AddComponent<Camera>();

            }

            this.modules.AddRange(Array.FindAll(this.GetComponents<WindowModule>(), x => x.IsSupported() == true));
            foreach (var module in this.modules) {

                module.window = this;
                WindowObject.FillNested(module, new List<Type>());

            }

            // Element fields on the window itself (what its prefab would link, unless it names them as null) live in the default container.
            var root = this.layout.GetContainer((int)LayoutTag.None);
            foreach (var field in this.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)) {

                if (field.IsDefined(typeof(NonSerializedAttribute), false) == true || field.IsInitOnly == true) continue;
                if (field.IsPublic == false && field.IsDefined(typeof(SerializeField), true) == false) continue;
                var fieldType = field.FieldType;
                if (typeof(WindowObjectElement).IsAssignableFrom(fieldType) == false || fieldType.IsAbstract == true || fieldType.ContainsGenericParameters == true) continue;
                var linked = field.GetValue(this) as WindowObjectElement;
                if (linked != null) {

                    // An element of the window's prefab joins the tree with what it holds.
                    if (linked.rootComponent == null && linked.transform.IsChildOf(this.transform) == true) {

                        WindowObject.FillNested(linked, new List<Type>());
                        root.RegisterSubComponent(linked);

                    }
                    continue;

                }
                if (Headless.LeftEmpty(this, field.Name) == true) continue;
                var element = root.CreateChild(fieldType, field.Name);
                field.SetValue(this, element);

            }

        }

        internal void DoInit() {

            if (this.inited == true) return;
            this.inited = true;
            this.OnPreInit();
            this.OnInit();
            this.AdoptPlaced();
            this.layout.DoInit();
            this.ForModules(x => x.DoInit());
            this.OnWindowLayoutComplete();

        }

        /// <summary>The elements of the window's prefab that the window did not ask for join the layout too (in their tagged container).</summary>
        private void AdoptPlaced() {

            foreach (var element in this.GetComponentsInChildren<WindowObjectElement>(true)) {

                if (element == this || element is WindowModule || element.rootComponent != null || element.transform.IsChildOf(this.layout.transform) == true) continue;
                var above = element.transform.parent;
                while (above != this.transform && above.GetComponent<WindowObjectElement>() == null) above = above.parent;
                if (above != this.transform) continue;
                var tagged = element.transform.parent;
                while (tagged != this.transform && Enum.IsDefined(typeof(LayoutTag), tagged.name) == false) tagged = tagged.parent;
                var container = this.layout.GetContainer(tagged == this.transform ? (int)LayoutTag.None : (int)Enum.Parse<LayoutTag>(tagged.name));
                element.transform.SetParent(container.transform, false);
                WindowObject.FillNested(element, new List<Type>());
                container.RegisterSubComponent(element);

            }

        }

        internal void DoShow(AppearanceParameters parameters) {

            this.state = WindowObjectState.Shown;
            this.hiding = false;
            this.showWaitCounter = 0;
            var finished = false;
            this.showEnd = () => {
                if (finished == true || this.state != WindowObjectState.Shown || this.paused == true) return;
                finished = true;
                this.DoShowEnd(parameters);
            };
            var beginning = true;
            var showParameters = AppearanceParameters.Default().ReplaceCallback(() => {
                if (this.showWaitCounter > 0) --this.showWaitCounter;
                if (this.showWaitCounter == 0 && beginning == false && this.showEnd != null) this.showEnd();
            });

            // Modules begin first: the window's OnShowBegin sets them up for this show (e.g. NoConsoleKeys' back callback).
            this.ForModules(x => { if (x.showOnStart == true) x.DoShowBegin(); });
            this.OnShowBegin();
            this.OnShowBegin(showParameters);
            this.layout.DoShowBegin();
            beginning = false;
            if (this.showWaitCounter == 0 && this.showEnd != null) this.showEnd();

        }

        private void DoShowEnd(AppearanceParameters parameters) {

            this.showEnd = null;
            // The top window is active when its show ends (the game checks it in OnShowEnd).
            WindowSystem.Activate();
            this.OnShowEnd();
            this.layout.DoShowEnd();
            this.ForModules(x => x.DoShowEnd());
            this.events.Raise(WindowEventType.OnShowEnd);
            if (this.state != WindowObjectState.Shown) return;
            WindowSystem.OnShown(this);
            if (this.state != WindowObjectState.Shown) return;
            this.OnWindowOpen();
            this.layout.Broadcast(x => x.OnWindowOpen());
            parameters.Call();

        }

        internal void SetActive(bool active) {

            var state = (active == true ? ActiveState.Active : ActiveState.Inactive);
            if (this.activeState == state) return;
            this.activeState = state;
            if (this.paused == true) return;
            this.RunActive(active);

        }

        private void RunActive(bool active) {

            if (active == true) {

                this.OnWindowActive();
                this.layout.Broadcast(x => x.OnWindowActive());
                this.ForModules(x => x.OnWindowActive());
                this.events.onEveryInstance.onWindowActive.Invoke();

            } else {

                this.OnWindowInactive();
                this.layout.Broadcast(x => x.OnWindowInactive());
                this.ForModules(x => x.OnWindowInactive());

            }

        }

        internal void DoDeinit() {

            if (this.inited == false) return;
            this.inited = false;
            this.OnDeinit(null);
            this.layout.DoDeinit();
            this.ForModules(x => x.DoDeinit());

        }

        internal void ForModules(Action<WindowModule> call) {

            foreach (var module in this.modules.ToArray()) {

                if (module != null) call(module);

            }

        }

        internal void SendManualEvent<T>(T data) where T : IManualEvent {

            this.OnManualEvent(data);
            this.layout.Broadcast(x => x.OnManualEvent(data));

        }

        internal void SendLocalizationChanged() {

            this.OnLocalizationChanged();
            this.layout.Broadcast(x => x.OnLocalizationChanged());

        }
        #endregion

    }

    /// <summary>The events of one window instance.</summary>
    [Serializable]
    public class WindowEvents {

        /// <summary>Listeners that stay registered across shows of the instance.</summary>
        public class EveryInstance {

            public UnityEvent onWindowActive = new UnityEvent();
            public UnityEvent onHideBegin = new UnityEvent();
            internal readonly List<KeyValuePair<WindowEventType, UnityAction>> items = new List<KeyValuePair<WindowEventType, UnityAction>>();

            public void Register(WindowEventType type, UnityAction callback) {

                this.items.Add(new KeyValuePair<WindowEventType, UnityAction>(type, callback));

            }

            public void Unregister(WindowEventType type) {

                this.items.RemoveAll(x => x.Key == type);

            }

            public void Unregister(WindowEventType type, UnityAction callback) {

                this.items.RemoveAll(x => x.Key == type && x.Value == callback);

            }

        }

        public BackButtonBehaviour backButtonBehaviour;
        [NonSerialized] public EveryInstance onEveryInstance = new EveryInstance();
        private readonly List<KeyValuePair<WindowEventType, UnityAction>> once = new List<KeyValuePair<WindowEventType, UnityAction>>();

        internal WindowEvents() {

            this.backButtonBehaviour = new BackButtonBehaviour();

        }

        /// <summary>Calls back once, the next time the event happens.</summary>
        public void RegisterOnce(WindowEventType type, UnityAction callback) {

            this.once.Add(new KeyValuePair<WindowEventType, UnityAction>(type, callback));

        }

        internal void Raise(WindowEventType type) {

            if (type == WindowEventType.OnHideBegin) this.onEveryInstance.onHideBegin.Invoke();
            foreach (var item in this.onEveryInstance.items.ToArray()) {

                if (item.Key == type && item.Value != null) item.Value();

            }

            var onceItems = this.once.FindAll(x => x.Key == type);
            this.once.RemoveAll(x => x.Key == type);
            foreach (var item in onceItems) {

                if (item.Value != null) item.Value();

            }

        }

    }

}

namespace UnityEngine.UI.Windows.Events {

    using Action = System.Action;

    /// <summary>What the back button (or the back key) does in a window.</summary>
    [Serializable]
    public class BackButtonBehaviour {

        public enum BackAction { None, HideCurrentWindow }

        public BackAction backAction = BackAction.HideCurrentWindow;
        [NonSerialized] internal WindowBase window;
        [NonSerialized] private Action callback;

        /// <summary>Replaces what the back action does.</summary>
        public void SetCallback(Action callback) {

            this.callback = callback;

        }

        /// <summary>
        /// Runs the back action: the callback if one is set; otherwise OnBackButtonAction of the window,
        /// which is then hidden unless its own OnBackButtonAction closed it or showed a window over it.
        /// </summary>
        public void Call() {

            if (this.callback != null) {

                this.callback();
                return;

            }

            if (this.backAction == BackAction.None || this.window == null || this.window.IsVisible() == false) return;
            this.window.OnBackButtonAction();
            var method = this.window.GetType().GetMethod("OnBackButtonAction", Type.EmptyTypes);
            if ((method != null && method.DeclaringType == typeof(WindowBase)) || (this.window.IsVisible() == true && WindowSystem.GetCurrentWindow() == this.window)) this.window.Hide();

        }

        /// <summary>The last frame whose back key was taken: it reaches one back action (the window's, or its back button's).</summary>
        private static int backKeyFrame = -1;

        /// <summary>
        /// Per frame (the window system for the current window, and each back button): when the back key went down and the
        /// window is the top one, runs the callback (or OnClick), once a frame.
        /// </summary>
        public void LateUpdate(WindowBase window) {

            if (window == null || this.backAction == BackAction.None || WindowSystem.GetCurrentWindow() != window) return;
            if (Input.GetKeyDown(KeyCode.Escape) == false || backKeyFrame == Time.frameCount) return;
            backKeyFrame = Time.frameCount;
            if (this.callback != null) this.callback();
            else this.OnClick(window);

        }

        /// <summary>A back button of the window was pressed: runs the window's back action.</summary>
        public void OnClick(WindowBase window) {

            if (window == null || this.backAction == BackAction.None) return;
            window.events.backButtonBehaviour.Call();

        }

    }

}
