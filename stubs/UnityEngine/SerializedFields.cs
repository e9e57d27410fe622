// Stand-in for the game engine (UnityEngine): the engine serializer's rules (which fields are serialized, their default fill, copies)
// shared by AddComponent, ScriptableObject.Create, Instantiate, JsonUtility and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        internal const int MaxDepth = 10;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The reference fields that an object's document (or the one of the object it was copied from) names as null.
        internal static readonly ConditionalWeakTable<object, HashSet<string>> leftEmpty = new ConditionalWeakTable<object, HashSet<string>>();

        // Serialized fields of a class or struct, base classes first: public or [SerializeField], not static/readonly/[NonSerialized],
        // of a type the serializer writes. The engine's own types serialize all their fields but those marked [NonSerialized].
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (CanSerialize(f.FieldType)) list.Add(f);
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null; }

        internal static bool IsPlain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }

        // A class or struct of the game (or engine) marked [Serializable], written field by field.
        internal static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (IsEngine(t) && t.IsValueType);
        }

        internal static bool CanSerialize(Type t)
        {
            if (IsPlain(t) || typeof(Object).IsAssignableFrom(t)) return true;
            Type e = ElementType(t);
            if (e != null) return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(e) == null && CanSerialize(e);
            return IsComposite(t);
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static object EmptyCollection(Type t)
        {
            return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
        }

        // As the engine leaves them after creating an object: no null array/list, an instance in every [Serializable] class field
        // and array/list element.
        internal static void FillDefaults(object obj) { FillDefaults(obj, 0); }

        static void FillDefaults(object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                // String fields are left as they are, so a null string stays null; Unity's
                // serializer writes null strings as empty ones, so they come back empty.
                Type t = f.FieldType;
                object value = f.GetValue(obj);
                Type e = ElementType(t);
                if (e != null)
                {
                    if (value == null) f.SetValue(obj, EmptyCollection(t));
                    else if (IsComposite(e) && depth < MaxDepth)
                    {
                        // Elements of [Serializable] classes get their defaults too.
                        IList list = (IList)value;
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i] ?? NewInstance(e);
                            FillDefaults(item, depth + 1);
                            list[i] = item;
                        }
                    }
                }
                else if (IsComposite(t) && depth < MaxDepth)
                {
                    if (value == null) value = NewInstance(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        // A copy of a serialized value: containers and [Serializable] values copied, object references passed through `remap`.
        internal static object Copy(object value, Func<Object, Object> remap, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return remap(o);
            // The copy takes the value's runtime type and that type's fields, so a derived
            // instance in a field declared as its base class stays derived. Unity's serializer
            // (without SerializeReference) writes such a value as the declared type and drops the
            // derived fields.
            Type t = value.GetType();
            if (IsPlain(t) || (t.IsValueType && IsEngine(t))) return value;
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), remap, depth + 1), i);
                return dst;
            }
            if (IsList(t))
            {
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) dst.Add(Copy(item, remap, depth + 1));
                return dst;
            }
            if (depth > MaxDepth) return null;
            object copy = t.IsValueType ? value : NewInstance(t);
            CopyFields(value, copy, remap, depth + 1);
            return copy;
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), remap, depth));
        }
    }

    internal static class Cloning
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.Create(so.GetType());
                SerializedFields.CopyFields(so, copy, x => x, 0);
                SerializedFields.FillDefaults(copy);
                copy.name = so.name + "(Clone)";
                ScriptableObject.Awake(copy);
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original is Material material ? new Material(material) : original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = Build(source, map);
            root.name = source.name + "(Clone)";
            Func<Object, Object> remap = x => map.TryGetValue(x, out Object mapped) ? mapped : x;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from)) continue;
                Component to = (Component)pair.Value;
                SerializedFields.CopyFields(from, to, remap, 0);
                SerializedFields.FillDefaults(to);
                if (SerializedFields.leftEmpty.TryGetValue(from, out HashSet<string> empty)) SerializedFields.leftEmpty.AddOrUpdate(to, empty);
                if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
            }
            if (parent != null) root.m_Transform.SetParent(parent, worldPositionStays);
            PlaceInScene(root);
            PlayerLoop.RefreshHierarchy(root);
            return map[original];
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, true);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform)
                {
                    if (c is RectTransform) dst.ReplaceTransform(new RectTransform());
                    map[c] = dst.m_Transform;
                    continue;
                }
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject dc = Build(child.m_GameObject, map);
                dc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        // A hierarchy built as an asset (no messages) enters the scene.
        internal static void PlaceInScene(GameObject go)
        {
            go.m_IsAsset = false;
            PlayerLoop.Register(go);
            foreach (Transform child in go.m_Transform.m_Children) PlaceInScene(child.m_GameObject);
        }
    }
}
