// Stand-in for the game engine (UnityEngine): GameObject, a named node holding components, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        // Prefab assets (Resources) and copies under construction: no messages, never active in the scene.
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal Transform m_Transform;

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) this.AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.m_IsAsset = asset;
            this.m_Transform = new Transform();
            this.Attach(this.m_Transform);
            if (!asset) PlayerLoop.Register(this);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            this.m_Components.Add(c);
        }

        public Transform transform { get { return this.m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return this.m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (this.m_IsAsset || this.m_Destroyed || !this.m_ActiveSelf) return false;
                Transform p = this.m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (this.m_ActiveSelf == value || this.m_Destroyed) return;
            this.m_ActiveSelf = value;
            PlayerLoop.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType);
                return null;
            }
            if (componentType == typeof(Transform)) return this.m_Transform;
            if (componentType == typeof(RectTransform))
            {
                if (this.m_Transform is RectTransform existing) return existing;
                return this.ReplaceTransform(new RectTransform());
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is added here, while Unity's
                // attribute can name up to three types and the engine adds every one of them that
                // is missing.
                if (this.GetComponent(req.m_Type0) == null) this.AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            SerializedFields.FillDefaults(c);
            this.Attach(c);
            PlayerLoop.Refresh(c);
            return c;
        }

        internal RectTransform ReplaceTransform(RectTransform rt)
        {
            Transform old = this.m_Transform;
            rt.m_GameObject = this;
            rt.m_Parent = old.m_Parent;
            rt.localPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            this.m_Components[0] = rt;
            this.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)this.GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in this.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            this.GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in this.m_Components)
            {
                if (!c.m_Destroyed && c is T t) results.Add(t);
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)this.GetComponentInChildren(typeof(T), includeInactive);
        }

        Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, typeof(T), includeInactive, list, false);
            return list.ConvertAll(c => (T)(object)c).ToArray();
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) return;
            if (!includeInactive && go.m_IsAsset && !go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectInChildren(child.m_GameObject, type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            T[] all = this.GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>() { return this.GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = this.m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy && !go.m_IsAsset) continue;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && c is T item) list.Add(item);
                }
            }
            return list.ToArray();
        }

        internal override void DestroyNow()
        {
            PlayerLoop.DestroyGameObject(this);
        }
    }
}
