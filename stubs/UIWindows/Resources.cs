// Stand-in for the window framework (UnityEngine.UI.Windows): resource references, loading through the engine's Resources, copies.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>
    /// A reference to an asset: a direct object (resourceObject), or a path the engine's Resources loads
    /// (resourcesPath; asset bundles are not used headless, their assets are looked up in Resources too).
    /// </summary>
    [Serializable]
    public class ResourceBase {

        public enum ControlType { None, Hide }

        /// <summary>When set, references are resolved from their objects only (editor tools).</summary>
        public static bool IsDirectSourceMode;

        public Object resourceObject;
        public string resourcesPath;
        public string assetBundleName;
        public bool async;
        public bool isMono;
        public long[] resourceIds = new long[0];
        public ControlType controlType;
        [NonSerialized] private Object loaded;

        public T GetDirectRef<T>() where T : class {

            return Convert<T>(this.resourceObject != null ? this.resourceObject : this.Load());

        }

        /// <summary>The asset (loaded once from Resources when it is not a direct object).</summary>
        public Object Load() {

            if (this.resourceObject != null) return this.resourceObject;
            if (this.loaded == null && IsDirectSourceMode == false && string.IsNullOrEmpty(this.resourcesPath) == false) this.loaded = Resources.Load(this.resourcesPath);
            return this.loaded;

        }

        /// <summary>Releases what Load loaded (a direct object stays).</summary>
        public void Unload() {

            this.loaded = null;

        }

        public bool IsLoadable() {

            return this.resourceObject != null || string.IsNullOrEmpty(this.resourcesPath) == false;

        }

        /// <summary>As IsLoadable; movies are streamed from their path, so a path alone is enough for them.</summary>
        public bool IsLoadable(bool movie) {

            return this.IsLoadable();

        }

        /// <summary>Takes the direct object's kind (a prefab component or an asset).</summary>
        public void Validate() {

            if (this.resourceObject != null) this.isMono = (this.resourceObject is Component || this.resourceObject is GameObject);

        }

        /// <summary>Makes this a reference to the given object.</summary>
        public void Validate(Object obj, bool direct) {

            this.resourceObject = obj;
            if (obj != null && string.IsNullOrEmpty(this.resourcesPath) == true) this.resourcesPath = obj.name;
            this.Validate();

        }

        /// <summary>Path of a streamed movie: the resource path under the streaming assets.</summary>
        public string GetStreamPath() {

            return System.IO.Path.Combine(Application.streamingAssetsPath, this.resourcesPath ?? string.Empty);

        }

        /// <summary>Path of a streamed movie's sound: the movie's path with the .ogg extension.</summary>
        public string GetMovieAudioStreamPath(bool streaming) {

            if (string.IsNullOrEmpty(this.resourcesPath) == true) return string.Empty;
            var path = System.IO.Path.ChangeExtension(this.resourcesPath, ".ogg");
            return (streaming == true ? System.IO.Path.Combine(Application.streamingAssetsPath, path) : path);

        }

        internal static T Convert<T>(Object obj) where T : class {

            if (obj == null) return null;
            var result = obj as T;
            if (result != null) return result;
            var go = obj as GameObject;
            if (go == null && obj is Component) go = ((Component)obj).gameObject;
            if (go != null) {

                if (typeof(T) == typeof(GameObject)) return go as T;
                if (typeof(Component).IsAssignableFrom(typeof(T)) == true || typeof(T).IsInterface == true) return go.GetComponent(typeof(T)) as T;

            }

            return null;

        }

    }

    [Serializable]
    public class ResourceAuto : ResourceBase {

        public ResourceAuto() { }

        /// <summary>A reference to what the given reference points to.</summary>
        public ResourceAuto(ResourceBase source) {

            if (source == null) return;
            this.resourceObject = source.resourceObject;
            this.resourcesPath = source.resourcesPath;
            this.assetBundleName = source.assetBundleName;
            this.async = source.async;
            this.isMono = source.isMono;
            this.controlType = source.controlType;

        }

    }

    /// <summary>A reference to a prefab component.</summary>
    [Serializable]
    public class ResourceMono : ResourceBase { }

    /// <summary>A reference to an asset of type T.</summary>
    [Serializable]
    public class ResourceAutoItem<T> : ResourceAuto where T : Object { }

    /// <summary>A list of references resolved together.</summary>
    [Serializable]
    public class ResourcesAutoContainer {

        public ResourceAuto[] items = new ResourceAuto[0];

        public T[] GetItems<T>() where T : class {

            var result = new List<T>();
            if (this.items != null) {

                for (int i = 0; i < this.items.Length; ++i) {

                    var item = (this.items[i] != null ? this.items[i].GetDirectRef<T>() : null);
                    if (item != null) result.Add(item);

                }

            }

            return result.ToArray();

        }

        public void SetItems<T>(T[] items) where T : Object {

            this.items = new ResourceAuto[items == null ? 0 : items.Length];
            for (int i = 0; i < this.items.Length; ++i) {

                this.items[i] = new ResourceAuto();
                this.items[i].Validate(items[i], true);

            }

        }

        public void Validate() {

            if (this.items == null) this.items = new ResourceAuto[0];
            for (int i = 0; i < this.items.Length; ++i) if (this.items[i] != null) this.items[i].Validate();

        }

    }

    /// <summary>What UnloadResourceByTagsAndCleanUp frees and does after.</summary>
    public class ResourceUnloadData {

        public AssetBundlesModule.ResourceGroupTag[] groupTags;
        public bool UnloadAssets;
        public bool CallGC;
        public bool LoadScene;

    }

    /// <summary>How a resource field is handled (inspector setting; kept).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResourceParametersAttribute : Attribute {

        public ResourceBase.ControlType controlType;

        public ResourceParametersAttribute(ResourceBase.ControlType controlType = ResourceBase.ControlType.None) {

            this.controlType = controlType;

        }

    }

    /// <summary>The asset type a resource field accepts (inspector setting; kept).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResourceTypeAttribute : Attribute {

        public Type type;

        public ResourceTypeAttribute(Type type) {

            this.type = type;

        }

    }

    /// <summary>A prefab holding a sprite.</summary>
    public class SpriteReference : MonoBehaviour {

        public Sprite sprite;

    }

    /// <summary>Makes and destroys copies of assets.</summary>
    public static class Instantiator {

        public static T Instantiate<T>(T source, bool activeState = true) where T : Object {

            if (source == null) return null;
            var copy = Object.Instantiate(source);
            var go = (copy is Component ? ((Component)(Object)copy).gameObject : copy as GameObject);
            if (go != null) go.SetActive(activeState);
            var element = copy as WindowObjectElement;
            if (element != null) WindowObject.FillNested(element, new List<Type>());
            return copy;

        }

        public static void Destroy(Object obj) {

            if (obj == null) return;
            if (obj is Component) Object.Destroy(((Component)obj).gameObject);
            else Object.Destroy(obj);

        }

    }

    /// <summary>
    /// Loads assets for their owners and counts who holds them: a resource is released when its last
    /// owner unloads it.
    /// </summary>
    public static class WindowSystemResources {

        private static readonly Dictionary<ResourceBase, HashSet<object>> owners = new Dictionary<ResourceBase, HashSet<object>>();
        private static readonly Dictionary<string, Object> loadedByPath = new Dictionary<string, Object>();

        /// <summary>The asset at the Resources path (the same object on every call).</summary>
        public static T Load<T>(string path) where T : Object {

            Object obj;
            if (loadedByPath.TryGetValue(path, out obj) == false || obj == null) {

                obj = Resources.Load<T>(path);
                if (obj != null) loadedByPath[path] = obj;

            }

            return obj as T;

        }

        /// <summary>Loads the owner's current resource (ILoadableResource.GetResource).</summary>
        public static void LoadRefCounter<T>(object owner, Action<T> onComplete, Action onFailed = null, bool async = false) where T : class {

            var loadable = owner as ILoadableResource;
            LoadRefCounter<T>(owner, (loadable != null ? loadable.GetResource() : null), onComplete, onFailed, async);

        }

        /// <summary>Loads the resource for the owner; onFailed runs when there is no asset.</summary>
        public static void LoadRefCounter<T>(object owner, ResourceBase resource, Action<T> onComplete, Action onFailed = null, bool async = false) where T : class {

            var asset = (resource != null ? resource.GetDirectRef<T>() : null);
            if (asset == null) {

                if (onFailed != null) onFailed();
                return;

            }

            HashSet<object> set;
            if (owners.TryGetValue(resource, out set) == false) owners[resource] = set = new HashSet<object>();
            set.Add(owner);
            if (onComplete != null) onComplete(asset);

        }

        /// <summary>The owner lets the resource go; when nobody holds it any more it is released.</summary>
        public static void Unload(object owner, ResourceBase resource, bool resetController = true) {

            if (resource == null) return;
            HashSet<object> set;
            if (owners.TryGetValue(resource, out set) == true) {

                set.Remove(owner);
                if (set.Count > 0) return;
                owners.Remove(resource);

            }

            resource.Unload();

        }

        /// <summary>Frees the resources nobody holds, then does what the data asks (unused assets, GC).</summary>
        public static void UnloadResourceByTagsAndCleanUp(ResourceUnloadData data) {

            Cleanup();
            if (data == null) return;
            if (data.UnloadAssets == true) Resources.UnloadUnusedAssets();
            if (data.CallGC == true) GC.Collect();

        }

        /// <summary>Drops the resources without owners (and destroyed owners).</summary>
        public static void Cleanup() {

            foreach (var pair in new List<KeyValuePair<ResourceBase, HashSet<object>>>(owners)) {

                pair.Value.RemoveWhere(x => x == null || (x is Object && (Object)x == null));
                if (pair.Value.Count == 0) {

                    owners.Remove(pair.Key);
                    pair.Key.Unload();

                }

            }

        }

        public static void CleanupUnityMemory() {

            Cleanup();
            Resources.UnloadUnusedAssets();
            GC.Collect();

        }

        /// <summary>The asset of that type named after it (asset bundles are looked up in Resources).</summary>
        public static T LoadBundleResource<T>() where T : Object {

            return Load<T>(typeof(T).Name);

        }

        public static IEnumerator LoadBundleResourceAsync<T>(string assetBundleName, string resourcesPath, Action<T> onComplete) where T : Object {

            yield return null;
            var asset = Load<T>(resourcesPath);
            if (onComplete != null) onComplete(asset);

        }

    }

}
