// Stand-in for the window framework (UnityEngine.UI.Windows): window layouts, their containers, layout window types and modules.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>The layout instance of a window: its root and the containers (one per tag), made on demand.</summary>
    public class WindowLayout : WindowObjectElement {

        public WindowLayoutRoot root;
        public Canvas canvas;
        public UnityEngine.UI.CanvasScaler canvasScaler;
        [NonSerialized] private readonly Dictionary<int, WindowLayoutElement> containers = new Dictionary<int, WindowLayoutElement>();

        /// <summary>The layout's canvas covers the screen: its centre is the screen's centre (screen points are pixels from the bottom left).</summary>
        internal void Build() {

            this.transform.position = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);
            var rootObject = new GameObject("Root", typeof(RectTransform));
            rootObject.transform.SetParent(this.transform, false);
            this.root = rootObject.AddComponent<WindowLayoutRoot>();
            this.canvas = this.gameObject.AddComponent<Canvas>();
            this.canvasScaler = this.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
            this.canvasScaler.referenceResolution = this.GetSize();

        }

        /// <summary>The layout fills the screen.</summary>
        public Vector2 GetSize() {

            return new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);

        }

        internal WindowLayoutElement GetContainer(int tag) {

            WindowLayoutElement container;
            if (this.containers.TryGetValue(tag, out container) == true && container != null) return container;

            var name = (tag < 1000 ? ((LayoutTag)tag).ToString() : ((WindowLayoutLayer)(tag - 1000)).ToString());
            // In the window's prefab a tag object may stand inside another one: its container is inside that one's.
            WindowObjectElement parent = this;
            foreach (var placed in this.window.GetComponentsInChildren<Transform>(true)) {

                if (placed.name != name || placed.IsChildOf(this.transform) == true) continue;
                for (var above = placed.parent; above != null && above != this.window.transform; above = above.parent) {

                    if (Enum.IsDefined(typeof(LayoutTag), above.name) == true) { parent = this.GetContainer((int)Enum.Parse<LayoutTag>(above.name)); break; }

                }
                break;

            }
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent == this ? this.root.transform : parent.transform, false);
            container = go.AddComponent<WindowLayoutElement>();
            this.containers[tag] = container;
            parent.RegisterSubComponent(container);
            return container;

        }

    }

    /// <summary>The root object of a layout instance.</summary>
    public class WindowLayoutRoot : MonoBehaviour {

        public RectTransform rectTransform { get { return this.transform as RectTransform; } }

        /// <summary>Puts the root back to its full-size place (no offsets).</summary>
        public void Reset(bool resetScale) {

            var rect = this.rectTransform;
            if (rect == null) return;
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = Vector2.zero;
            if (resetScale == true) rect.localScale = Vector3.one;

        }

    }

    /// <summary>A layout container that can hold one loaded component (its "current" component).</summary>
    public class WindowLayoutBase : WindowObjectElement {

        [NonSerialized] protected WindowComponent currentComponent;

        /// <summary>Puts content in the container (a copy of the source, or a new one of its type), unloading what was there.</summary>
        public void Load(WindowComponent source, Action<WindowComponent> onLoaded, bool async) {

            this.Load<WindowComponent>(source, onLoaded, null, async);

        }

        public void Load<T>(T source, Action<T> onLoaded) where T : WindowComponent {

            this.Load(source, onLoaded, null, false);

        }

        public void Load<T>(T source, Action<T> onLoaded, Action<T> onInstance, bool async) where T : WindowComponent {

            if (this.currentComponent != null) this.Unload(null);

            T instance;
            if (source != null) {

                instance = Object.Instantiate(source, this.transform, false);
                instance.gameObject.SetActive(true);
                WindowObject.FillNested(instance, new List<Type>());

            } else {

                instance = this.CreateChild(typeof(T)) as T;

            }

            if (onInstance != null) onInstance(instance);
            this.currentComponent = instance;
            this.RegisterSubComponent(instance);
            if (onLoaded != null) onLoaded(instance);

        }

        /// <summary>Destroys the loaded component.</summary>
        public void Unload(Action callback = null) {

            var component = this.currentComponent;
            this.currentComponent = null;
            if (component != null) {

                this.UnregisterSubComponent(component);
                component.DoDeinit();
                Object.Destroy(component.gameObject);

            }

            if (callback != null) callback();

        }

        internal WindowObjectElement CreateChild(Type type, string name = null) {

            var element = WindowObject.CreateElement(type, this.transform, name);
            this.RegisterSubComponent(element);
            return element;

        }

        public WindowComponent GetCurrentComponent() {

            return this.currentComponent;

        }

        /// <summary>The loaded component; a container with none loaded takes the one of its prefab it holds, or the one its window's prefab holds below its tag.</summary>
        public T GetCurrentComponent<T>() where T : class {

            if (this.currentComponent == null && this is WindowLayoutElement element) this.currentComponent = (this.subComponents.Find(x => x is T) as WindowComponent) ?? element.Adopt<WindowComponent>(true);
            return this.currentComponent as T;

        }

    }

    /// <summary>A container of a window's layout (found by tag), holding the layout components.</summary>
    public class WindowLayoutElement : WindowLayoutBase {

        /// <summary>
        /// An element of that type from the window's prefab that no other part holds yet, moved into this container;
        /// in the prefab, what goes in a tagged container may stand below an object named after the tag (e.g. "Tag4").
        /// </summary>
        internal T Adopt<T>(bool taggedOnly = false) where T : class {

            var window = this.GetWindow();
            if (window == null) return null;
            foreach (var element in window.GetComponentsInChildren<WindowObjectElement>(true)) {

                if (element is T == false || element == window || element.rootComponent != null || element.transform.IsChildOf(window.layout.transform) == true) continue;
                var tagged = element.transform.parent;
                while (tagged != window.transform && Enum.IsDefined(typeof(LayoutTag), tagged.name) == false) tagged = tagged.parent;
                if (tagged == window.transform ? taggedOnly : tagged.name != this.name) continue;
                element.transform.SetParent(this.transform, false);
                WindowObject.FillNested(element, new List<Type>());
                this.RegisterSubComponent(element);
                return element as T;

            }

            return null;

        }

        /// <summary>The component of that type in the container: the one there, else one the prefab holds (Adopt), else a new one (with its nested components).</summary>
        internal T GetOrCreate<T>() where T : class {

            for (int i = 0; i < this.subComponents.Count; ++i) {

                var item = this.subComponents[i] as T;
                if (item != null) return item;

            }

            var adopted = this.Adopt<T>();
            if (adopted != null) return adopted;

            var type = Components.LinkerComponent.DefaultType(typeof(T));
            if (type.IsAbstract == true || typeof(WindowObjectElement).IsAssignableFrom(type) == false) return null;
            return this.CreateChild(type) as T;

        }

    }

    /// <summary>Size settings of a layout.</summary>
    public class WindowLayoutPreferences : ScriptableObject { }

    /// <summary>Platform filter: valid when the current platform is in the list (or when it runs on any target).</summary>
    [Serializable]
    public class TargetPreferences {

        public bool runOnAnyTarget;
        public RuntimePlatform[] platforms = new RuntimePlatform[0];

        public bool GetRunOnAnyTarget() {

            return this.runOnAnyTarget;

        }

        public bool IsValid() {

            if (this.runOnAnyTarget == true) return true;
            if (this.platforms == null) return false;
            return Array.IndexOf(this.platforms, WindowSystem.GetCurrentRuntimePlatform()) >= 0;

        }

    }

    /// <summary>Keeps a canvas drawn above (or below) its window's canvas by orderDelta.</summary>
    public class CanvasLinker : MonoBehaviour {

        public int orderDelta;
        public Canvas canvas;

        public void Init() {

            this.UpdateOrderDelta();

        }

        public void UpdateOrderDelta() {

            if (this.canvas == null) this.canvas = this.GetComponent<Canvas>();
            if (this.canvas == null) return;
            var parent = (this.transform.parent != null ? this.transform.parent.GetComponentInParent<Canvas>() : null);
            this.canvas.sortingOrder = (parent != null ? parent.sortingOrder : 0) + this.orderDelta;

        }

    }

    /// <summary>Behaviour attached to a window object; GetModule finds it, and it follows the window's life cycle.</summary>
    public class WindowModule : WindowObjectElement {

        public virtual bool IsInstantiate() { return false; }
        public virtual bool IsDestroyable() { return true; }
        public virtual bool IsSupported() { return true; }

    }

}

namespace UnityEngine.UI.Windows.Types {

    using Action = System.Action;

    /// <summary>A window built from a layout (the base of the game's screens).</summary>
    public class LayoutWindowType : WindowBase {

        /// <summary>The window's current layout.</summary>
        public class Layout {

            public WindowLayoutPreferences layoutPreferences;
            internal WindowBase window;

            public WindowLayout GetLayoutInstance() {

                return this.window.GetLayout();

            }

        }

        [NonSerialized] private Layout currentLayout;

        public Layout GetCurrentLayout() {

            if (this.currentLayout == null) this.currentLayout = new Layout() { window = this, layoutPreferences = WindowSystem.customLayoutPreferences };
            return this.currentLayout;

        }

        /// <summary>The size of the window's layout.</summary>
        public Vector2 GetSize() {

            return this.GetCurrentLayout().GetLayoutInstance().GetSize();

        }

    }

    /// <summary>A small tip window shown over others.</summary>
    public class TipWindowType : LayoutWindowType { }

}
