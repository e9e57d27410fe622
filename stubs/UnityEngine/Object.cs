// Stand-in for the game engine (UnityEngine): Object, the base of every engine object (identity, Instantiate, Destroy, null semantics).
using System;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;

        [NonSerialized] internal int m_InstanceID;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal string m_Name = string.Empty;

        public Object()
        {
            this.m_InstanceID = ++nextInstanceId;
        }

        // A plain copy for objects that are neither GameObjects, components nor ScriptableObjects (materials, textures, ...).
        internal Object ShallowCopy()
        {
            Object copy = (Object)this.MemberwiseClone();
            copy.m_InstanceID = ++nextInstanceId;
            return copy;
        }

        public virtual string name
        {
            get { return this.m_Name; }
            set { this.m_Name = value ?? string.Empty; }
        }

        public int GetInstanceID() { return this.m_InstanceID; }

        public override int GetHashCode() { return this.m_InstanceID; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null && other != null) return false;
            return Compare(this, o);
        }

        public override string ToString()
        {
            return this == null ? "null" : this.name + " (" + this.GetType().FullName + ")";
        }

        static bool Compare(Object x, Object y)
        {
            if (x is null && y is null) return true;
            if (y is null) return x.m_Destroyed;
            if (x is null) return y.m_Destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y) { return Compare(x, y); }
        public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
        public static implicit operator bool(Object exists) { return !Compare(exists, null); }

        // Instantiate makes a real copy: a GameObject with its components (serialized field values) and children,
        // references inside the copied hierarchy pointing to the copies; a ScriptableObject with its fields.
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloning.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloning.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloning.Clone(original, parent, worldPositionStays); }

        // Inside a frame the object goes at the end of the frame (as the engine does); outside the frame loop at once.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            obj.DestroyNow();
        }

        // There is one scene: objects live until destroyed.
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow()
        {
            this.m_Destroyed = true;
        }
    }
}
