// Stand-in for the window framework (UnityEngine.UI.Windows): linkers (a linked component made on demand) and lists of items.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Windows.Components {

    using Action = System.Action;

    /// <summary>
    /// Holds one linked component: a copy of prefabNoResource, of the prefab prefabResource points to
    /// (set in the data), or a new component of the type asked for. It is made when first asked for
    /// and lives as a sub-component.
    /// </summary>
    public class LinkerComponent : WindowComponent {

        [NonSerialized] public WindowComponent prefabNoResource;
        public ResourceAuto prefabResource;
        [NonSerialized] private WindowComponent instance;

        public T Get<T>(bool forceSearch = false) where T : class {

            var result = this.instance as T;
            if (result == null && this.instance != null && forceSearch == true) result = Find<T>(this.instance);
            if (result != null) return result;

            if (this.instance != null) this.Unload();
            this.instance = this.Create(DefaultType(typeof(T)));
            return this.instance as T;

        }

        public void Get<T>(ref T component) where T : class {

            component = this.Get<T>();

        }

        /// <summary>Nothing is loaded in the background headless: calls back at once.</summary>
        public void GetAsync<T>(Action<T> callback) where T : class {

            var result = this.Get<T>();
            if (callback != null) callback(result);

        }

        /// <summary>Makes the linked component now.</summary>
        public void Load() {

            if (this.instance == null) this.instance = this.Create(null);

        }

        /// <summary>Destroys the linked component; the next Get makes it again.</summary>
        public void Unload() {

            var item = this.instance;
            this.instance = null;
            if (item == null) return;
            this.UnregisterSubComponent(item);
            item.DoDeinit();
            Object.Destroy(item.gameObject);

        }

        internal bool HasLink() {

            return this.instance != null || this.prefabNoResource != null || (this.prefabResource != null && this.prefabResource.IsLoadable() == true);

        }

        private WindowComponent Create(Type type) {

            // A copied linker (a list's item made from its template) holds an unlinked copy of what the template linked: it goes.
            for (var i = this.transform.childCount - 1; i >= 0; --i) {

                if (this.transform.GetChild(i).GetComponent<WindowComponent>() != null) Object.DestroyImmediate(this.transform.GetChild(i).gameObject);

            }

            WindowComponent source = this.prefabNoResource;
            if (source == null && this.prefabResource != null) source = this.prefabResource.GetDirectRef<WindowComponent>();

            WindowComponent component = null;
            if (source != null && (type == null || type.IsInstanceOfType(source) == true)) {

                component = Object.Instantiate(source, this.transform, false);
                component.gameObject.SetActive(true);
                WindowObject.FillNested(component, new List<Type>());

            } else if (type == null || (type.IsAbstract == false && typeof(WindowComponent).IsAssignableFrom(type) == true)) {

                component = (WindowComponent)WindowObject.CreateElement(type ?? typeof(WindowComponent), this.transform);

            }

            if (component != null) this.RegisterSubComponent(component);
            return component;

        }

        /// <summary>The component type made for an interface or abstract type asked for.</summary>
        internal static Type DefaultType(Type type) {

            if (type == typeof(ITextComponent)) return typeof(TextComponent);
            if (type == typeof(IImageComponent)) return typeof(ImageComponent);
            if (type == typeof(IButtonComponent) || type == typeof(IInteractableComponent) || type == typeof(IWindowNavigation)) return typeof(ButtonComponent);
            return type;

        }

        internal static T Find<T>(WindowObjectElement root) where T : class {

            foreach (var item in root.subComponents) {

                var result = (item as T) ?? Find<T>(item);
                if (result != null) return result;

            }

            return null;

        }

    }

}

namespace UnityEngine.UI.Windows {

    using UnityEngine.UI.Windows.Components;

    public static class LinkerComponentExtensions {

        /// <summary>The linked component (as LinkerComponent.Get).</summary>
        public static void Get<T>(this LinkerComponent linker, out T component) where T : class {

            component = linker.Get<T>();

        }

    }

}

namespace UnityEngine.UI.Windows.Components {

    using Action = System.Action;

    /// <summary>An optional linker slot: empty until something is linked to it (IsEmpty), made on Get.</summary>
    public class LinkerComponentProxy : LinkerComponent {

        public bool IsEmpty() {

            return this.HasLink() == false;

        }

    }

    /// <summary>
    /// A list of items (copies of source, or new components of the asked type): SetItems makes them at
    /// once and calls back for each.
    /// </summary>
    public class ListComponent : WindowComponent {

        /// <summary>The item template (from the prefab), or none.</summary>
        public WindowComponent source;
        public GameObject content;
        public Extensions.ScrollRect scrollRect;
        /// <summary>Hints shown when the list scrolls further up or down.</summary>
        public WindowComponent top;
        public WindowComponent bottom;
        [NonSerialized] protected List<WindowComponent> list = new List<WindowComponent>();
        [NonSerialized] private bool loading;
        [NonSerialized] private int loadProgress;

        /// <summary>Height of a row (lists with rows of their own height override it).</summary>
        public virtual float GetRowHeight(int index) {

            return 0f;

        }

        public int Count() {

            return this.list.Count;

        }

        public void SetItems<T>(int count, Action<T, int> onItem) where T : WindowComponent {

            this.Clear();
            for (int i = 0; i < count; ++i) {

                var item = this.AddItem<T>();
                if (onItem != null) onItem(item, i);

            }

        }

        /// <summary>As SetItems, then calls onComplete.</summary>
        public void SetItemsAsync<T>(int count, Action onComplete, Action<T, int> onItem) where T : WindowComponent {

            this.SetItems(count, onItem);
            if (onComplete != null) onComplete();

        }

        public T AddItem<T>(bool isReusable = false) where T : WindowComponent {

            return this.AddItem(typeof(T)) as T;

        }

        public WindowComponent AddItem(bool isReusable = false) {

            return this.AddItem(this.source != null ? this.source.GetType() : typeof(WindowComponent));

        }

        private WindowComponent AddItem(Type type) {

            var parent = (this.content != null ? this.content.transform : this.transform);
            var source = this.source;
            WindowComponent item;
            if (source != null && type.IsInstanceOfType(source) == true) {

                // A template made in the tree (no prefab) is not an item itself.
                if (source.rootComponent != null) {

                    source.rootComponent.UnregisterSubComponent(source);
                    source.gameObject.SetActive(false);

                }
                item = Object.Instantiate(source, parent, false);
                item.gameObject.SetActive(true);
                WindowObject.FillNested(item, new List<Type>());

            } else {

                item = (WindowComponent)WindowObject.CreateElement(type, parent);

            }

            // Items are named by their place in the list.
            item.name = "Item" + this.list.Count;
            this.list.Add(item);
            this.RegisterSubComponent(item);
            return item;

        }

        public void RemoveItem(WindowComponent item) {

            if (item == null || this.list.Remove(item) == false) return;
            this.UnregisterSubComponent(item);
            item.DoDeinit();
            Object.Destroy(item.gameObject);

        }

        public T GetItem<T>(int index = 0) where T : class {

            return (index >= 0 && index < this.list.Count ? this.list[index] as T : null);

        }

        public WindowComponent GetItem(int index) {

            return this.GetItem<WindowComponent>(index);

        }

        /// <summary>The item at index; with create, made when the list is shorter.</summary>
        public WindowComponent GetItem(int index, bool create) {

            while (create == true && index >= this.list.Count) this.AddItem();
            return this.GetItem(index);

        }

        public List<T> GetItems<T>() where T : class {

            var result = new List<T>();
            foreach (var item in this.list) {

                var value = item as T;
                if (value != null) result.Add(value);

            }

            return result;

        }

        public int GetIndexOf(WindowComponent item) {

            return this.list.IndexOf(item);

        }

        public void ForEach<T>(Action<T, int> action) where T : class {

            var items = this.list.ToArray();
            for (int i = 0; i < items.Length; ++i) {

                var item = items[i] as T;
                if (item != null) action(item, i);

            }

        }

        public void Clear() {

            foreach (var item in this.list.ToArray()) this.RemoveItem(item);

        }

        /// <summary>Marks the list as loading (its items are being fetched).</summary>
        public void BeginLoad() {

            this.loading = true;
            this.loadProgress = 0;

        }

        public void EndLoad() {

            this.loading = false;
            this.loadProgress = 100;

        }

        public void SetLoadProgress(int value) {

            this.loadProgress = value;
            foreach (var item in this.subComponents) {

                var progress = item as IListLoadingProgressValue;
                if (progress != null) progress.SetValue(value);

            }

        }

        public bool IsLoading() {

            return this.loading;

        }

    }

    /// <summary>A list of rows filled by a row callback: AddItem adds a row, ReloadData fills every row again.</summary>
    public class ListViewComponent : ListComponent {

        public float scrollY;
        [NonSerialized] private Action<IComponent, int> onRow;

        public void AddItem(Action<IComponent, int> onRow) {

            this.onRow = onRow;
            var item = this.AddItem();
            if (onRow != null) onRow(item, this.Count() - 1);

        }

        /// <summary>Fills the rows again (and scrolls back to the top with resetScroll).</summary>
        public void Refresh(bool resetScroll = false) {

            this.ReloadData();
            if (resetScroll == true) this.scrollY = 0f;

        }

        /// <summary>Fills every row again from the row callback.</summary>
        public void ReloadData() {

            if (this.onRow == null) return;
            for (int i = 0; i < this.list.Count; ++i) this.onRow(this.list[i], i);

        }

        /// <summary>The scroll position that puts the row at the top.</summary>
        public float GetScrollYForRow(int index) {

            var y = 0f;
            for (int i = 0; i < index; ++i) y += this.GetRowHeight(i);
            return y;

        }

    }

    /// <summary>A list of toggles (items of the added type): a click on an item flips it and reports its state.</summary>
    public class ToggleComponent : ListComponent {

        [NonSerialized] private readonly List<bool> states = new List<bool>();
        [NonSerialized] private Action<bool> callback;

        public new T AddItem<T>(bool isReusable = false) where T : WindowComponent {

            var item = base.AddItem<T>(isReusable);
            var index = this.states.Count;
            this.states.Add(false);
            var button = item as ButtonComponent;
            if (button != null) button.SetCallback(() => {
                this.states[index] = !this.states[index];
                if (this.callback != null) this.callback(this.states[index]);
            });
            return item;

        }

        public void SetCallback(Action<bool> callback) {

            this.callback = callback;

        }

        public void Select(int index, bool state) {

            while (this.states.Count <= index) this.states.Add(false);
            this.states[index] = state;

        }

        public bool IsSelected(int index) {

            return index >= 0 && index < this.states.Count && this.states[index];

        }

    }

}
