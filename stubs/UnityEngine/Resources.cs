// Stand-in for the game engine (UnityEngine): Resources, assets read from the folder the host sets (Headless.ResourcesFolder).
//
// File format. Resources.Load(path) reads <folder>/<path>.<ext>; an asset is loaded once and the same object returned after.
// * <path>.json holds one JSON object, the plainest JSON that JsonUtility reads (field name: value; enums as numbers or names;
//   engine values by their fields, e.g. Vector2 {"x":0,"y":0}, Color {"r":1,"g":1,"b":1,"a":1}), plus:
//   - "$type": the asset's class, a full name ("MW2.Database.UnitInfo") or an engine name ("GameObject", "Sprite", ...).
//     It may be left out when the type asked for is a concrete ScriptableObject; it is needed for a derived type.
//   - a field holding another asset (a UnityEngine.Object) is written as that asset's resources path ("Units/Archer"); "" or
//     null for none. Inside a prefab, "." or "./Child/Grandchild" names an object of the same prefab (by names from its root):
//     the field gets that GameObject or its component of the field's type.
//   A ScriptableObject: {"$type": "...", fields...}; its name is the file name; Awake/OnEnable are sent once it is read.
//   A prefab: {"$type": "GameObject", "name": "...", "active": true, "components": [ {"$type": "Full.Class", fields...}, ... ],
//   "children": [ {"name": ..., "components": ..., "children": ...}, ... ]}. A Transform/RectTransform entry sets the object's
//   own transform (fields m_LocalPosition, m_LocalScale, m_AnchoredPosition, m_SizeDelta, m_AnchorMin/Max, m_Pivot);
//   "m_Enabled": false disables a behaviour. A prefab is an asset: no messages until it is instantiated.
//   Other engine assets (Sprite, Material, AudioClip, ...) list the stand-in's fields the same way.
// * When a TextAsset is asked for, the file (whatever its extension) is a TextAsset of its bytes. Otherwise a .png is a Texture2D
//   of the image's size (nothing is decoded), or a Sprite over the whole texture when a Sprite is asked for; any other file is a
//   TextAsset.
// Load<T> gives null when the asset is missing or not a T; a component type asked of a prefab gives the root's component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return this.m_Asset; } }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];

        public byte[] bytes { get { return this.m_Bytes; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            Object asset = Asset(path, systemTypeInstance);
            if (asset == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            if (asset is Texture2D texture && systemTypeInstance == typeof(Sprite))
            {
                if (!cache.TryGetValue(path + "|Sprite", out Object sprite))
                {
                    sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = texture.name;
                    cache[path + "|Sprite"] = sprite;
                }
                return sprite;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_Asset = Load(path, type);
            request.Complete();
            return request;
        }

        // Loaded assets stay (objects in use keep their identity).
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset() { cache.Clear(); }

        static Object Asset(string path, Type wanted)
        {
            bool text = wanted == typeof(TextAsset);
            string key = text ? path + "|TextAsset" : path;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            string folder = Path.Combine(Headless.ResourcesFolder, Path.GetDirectoryName(path) ?? string.Empty);
            string name = Path.GetFileName(path);
            if (!Directory.Exists(folder)) return null;
            string file = null;
            foreach (string f in Directory.GetFiles(folder, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) != name) continue;
                if (file == null || (!text && f.EndsWith(".json", StringComparison.OrdinalIgnoreCase))) file = f;
            }
            if (file == null) return null;
            Object asset;
            if (!text && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                return FromDocument(JsonNode.Parse(File.ReadAllText(file)).AsObject(), path, name, wanted);
            }
            else if (!text && file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                asset = Texture2D.FromPng(File.ReadAllBytes(file));
            }
            else
            {
                asset = new TextAsset { m_Bytes = File.ReadAllBytes(file) };
            }
            asset.name = name;
            cache[key] = asset;
            return asset;
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            t = Type.GetType(name) ?? typeof(Object).Assembly.GetType("UnityEngine." + name);
            if (t == null)
            {
                // The game's assemblies are the ones loaded beside the engine.
                foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies)
                {
                    t = a.GetType(name);
                    if (t != null) break;
                }
            }
            if (t == null) throw new InvalidOperationException("Resources: unknown type '" + name + "'");
            types[name] = t;
            return t;
        }

        internal static Object FromDocument(JsonObject doc, string path, string name, Type wanted)
        {
            Type type = doc.TryGetPropertyValue("$type", out JsonNode tn) && tn != null ? FindType(tn.GetValue<string>()) : wanted;
            if (type == typeof(GameObject))
            {
                List<(JsonObject, Component)> pending = new List<(JsonObject, Component)>();
                GameObject root = Prefab(doc, name, pending);
                cache[path] = root;
                Func<JsonNode, Type, Object> reference = Reference(root);
                foreach ((JsonObject json, Component c) in pending)
                {
                    Json.Read(json, c, reference);
                    SerializedFields.FillDefaults(c);
                    if (c is Behaviour b && json.TryGetPropertyValue("m_Enabled", out JsonNode en) && en != null) b.m_Enabled = en.GetValue<bool>();
                }
                return root;
            }
            if (type.IsAbstract || type == typeof(Object) || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("Resources: '" + path + "' needs a \"$type\" naming a concrete asset class");
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.Create(type)
                : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            cache[path] = asset;
            Json.Read(doc, asset, Reference(null));
            SerializedFields.FillDefaults(asset);
            if (asset is ScriptableObject so) ScriptableObject.Awake(so);
            return asset;
        }

        static GameObject Prefab(JsonObject doc, string name, List<(JsonObject, Component)> pending)
        {
            GameObject go = new GameObject(doc.TryGetPropertyValue("name", out JsonNode n) && n != null ? n.GetValue<string>() : name, true);
            if (doc.TryGetPropertyValue("active", out JsonNode active) && active != null) go.m_ActiveSelf = active.GetValue<bool>();
            if (doc["components"] is JsonArray components)
            {
                List<Component> claimed = new List<Component>();
                foreach (JsonNode entry in components)
                {
                    JsonObject json = entry.AsObject();
                    Type type = FindType(json["$type"].GetValue<string>());
                    // A component already added (the transform, or one a [RequireComponent] brought) takes its entry.
                    Component c = go.m_Components.Find(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                    claimed.Add(c);
                    pending.Add((json, c));
                }
            }
            if (doc["children"] is JsonArray children)
            {
                foreach (JsonNode entry in children)
                {
                    GameObject child = Prefab(entry.AsObject(), "GameObject", pending);
                    child.m_Transform.m_Parent = go.m_Transform;
                    go.m_Transform.m_Children.Add(child.m_Transform);
                }
            }
            return go;
        }

        static Func<JsonNode, Type, Object> Reference(GameObject root)
        {
            return (node, type) =>
            {
                string value = node == null ? null : node.GetValue<string>();
                if (string.IsNullOrEmpty(value)) return null;
                if (value != "." && !value.StartsWith("./", StringComparison.Ordinal)) return Load(value, type);
                if (root == null) return null;
                Transform t = root.m_Transform;
                foreach (string part in value.Split('/'))
                {
                    if (part == "." || part.Length == 0) continue;
                    t = t.m_Children.Find(x => x.m_GameObject.name == part);
                    if (t == null) return null;
                }
                if (type == typeof(GameObject) || type == typeof(Object)) return t.m_GameObject;
                return typeof(Component).IsAssignableFrom(type) ? t.m_GameObject.GetComponent(type) : null;
            };
        }
    }
}
