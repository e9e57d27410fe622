// Stand-in for the pool and transform helpers (UnityEngine.Extensions plug-in): object pools keyed by source object, reparenting, transform copying and a memoizing function wrapper.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Extensions;

namespace UnityEngine.Extensions {

    [System.Flags]
    public enum TransformEntity {
        Position = 1,
        Rotation = 2,
        Scale = 4,
        All = Position | Rotation | Scale,
    }

}

/// <summary>
/// In the global namespace: the game calls these from files that import UnityEngine.Extensions, and from files that
/// import only UnityEngine or UnityEngine.UI.Windows.
/// </summary>
public static class PoolExtensions {

    private sealed class Pool {
        public Transform parent;
        public readonly Stack<GameObject> free = new Stack<GameObject>();
    }

    private static readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
    /// <summary>Live spawned copy -> its source.</summary>
    private static readonly Dictionary<GameObject, GameObject> sources = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// A pool of copies of source, kept under parent (by default the source's own parent), with initialSize
    /// inactive copies made now. A second call only changes the parent and tops the pool up.
    /// </summary>
    public static void CreatePool<T>(this T source, int initialSize = 0, Transform parent = null) where T : Component {
        if (source == null) return;
        var prefab = source.gameObject;
        if (pools.TryGetValue(prefab, out var pool) == false) {
            pool = new Pool();
            pools.Add(prefab, pool);
        }
        pool.parent = parent != null ? parent : prefab.transform.parent;
        while (pool.free.Count < initialSize) {
            var copy = Copy(prefab, pool.parent);
            copy.SetActive(false);
            pool.free.Push(copy);
        }
    }

    /// <summary>An active copy of source: a pooled one if there is one, a new one otherwise.</summary>
    public static T Spawn<T>(this T source) where T : Component {
        if (source == null) return null;
        var prefab = source.gameObject;
        GameObject copy = null;
        pools.TryGetValue(prefab, out var pool);
        if (pool != null) {
            while (copy == null && pool.free.Count > 0) copy = pool.free.Pop();
        }
        if (copy == null) copy = Copy(prefab, pool != null ? pool.parent : prefab.transform.parent);
        sources[copy] = prefab;
        copy.SetActive(true);
        return copy.GetComponent<T>();
    }

    /// <summary>A copy of prefab under parent; a window element's copy gets its nested parts as a loaded prefab does.</summary>
    private static GameObject Copy(GameObject prefab, Transform parent) {
        var copy = Object.Instantiate(prefab, parent);
        var element = copy.GetComponent<UnityEngine.UI.Windows.WindowObjectElement>();
        if (element != null) UnityEngine.UI.Windows.WindowObject.FillNested(element, new List<System.Type>());
        return copy;
    }

    public static T Spawn<T>(this T source, Vector3 position) where T : Component {
        var copy = source.Spawn();
        if (copy != null) copy.transform.position = position;
        return copy;
    }

    /// <summary>Puts a spawned copy back in its pool (inactive); anything else is destroyed.</summary>
    public static void Recycle<T>(this T obj) where T : Component {
        if (obj == null) return;
        var go = obj.gameObject;
        if (sources.TryGetValue(go, out var prefab) == true) {
            sources.Remove(go);
            if (prefab != null && pools.TryGetValue(prefab, out var pool) == true) {
                go.SetActive(false);
                go.transform.SetParent(pool.parent, false);
                pool.free.Push(go);
                return;
            }
        }
        Object.Destroy(go);
    }

    /// <summary>As Recycle; with clearParticles the particle systems of the object are stopped and emptied first.</summary>
    public static void Recycle<T>(this T obj, bool clearParticles) where T : Component {
        if (obj == null) return;
        if (clearParticles == true) {
            foreach (var system in obj.GetComponentsInChildren<ParticleSystem>(true)) {
                system.Stop(false);
                system.Clear(false);
            }
        }
        obj.Recycle();
    }

    /// <summary>Destroys the pooled copies and forgets the pool; live copies are destroyed when recycled.</summary>
    public static void ClearPool<T>(this T source) where T : Component {
        if (source == null) return;
        var prefab = source.gameObject;
        if (pools.TryGetValue(prefab, out var pool) == false) return;
        pools.Remove(prefab);
        foreach (var copy in pool.free) {
            if (copy != null) Object.Destroy(copy);
        }
        pool.free.Clear();
    }

    public static void SetParent<T, TParent>(this T obj, TParent parent, bool worldPositionStays = false, bool resetTransform = false) where T : Component where TParent : Component {
        obj.transform.SetParent(parent == null ? null : parent.transform, worldPositionStays);
        if (resetTransform == true) obj.ResetTransform(TransformEntity.All);
    }

    /// <summary>Local position, rotation and scale back to zero, identity and one.</summary>
    public static void ResetTransform<T>(this T obj, TransformEntity entity) where T : Component {
        var transform = obj.transform;
        if ((entity & TransformEntity.Position) != 0) transform.localPosition = Vector3.zero;
        if ((entity & TransformEntity.Rotation) != 0) transform.localRotation = Quaternion.identity;
        if ((entity & TransformEntity.Scale) != 0) transform.localScale = Vector3.one;
    }

    /// <summary>Takes the local transform (and rect layout) of the source it was spawned from; nothing for other objects.</summary>
    public static void SetTransformAs<T>(this T obj) where T : Component {
        if (obj == null || sources.TryGetValue(obj.gameObject, out var prefab) == false || prefab == null) return;
        CopyTransform(obj.transform, prefab.transform);
    }

    /// <summary>Takes the local transform (and rect layout) of source.</summary>
    public static void SetTransformAs<T, TSource>(this T obj, TSource source) where T : Component where TSource : Component {
        if (obj == null || source == null) return;
        CopyTransform(obj.transform, source.transform);
    }

    private static void CopyTransform(Transform target, Transform source) {
        if (target is RectTransform rect && source is RectTransform sourceRect) {
            rect.anchorMin = sourceRect.anchorMin;
            rect.anchorMax = sourceRect.anchorMax;
            rect.pivot = sourceRect.pivot;
            rect.sizeDelta = sourceRect.sizeDelta;
            rect.anchoredPosition3D = sourceRect.anchoredPosition3D;
        } else {
            target.localPosition = source.localPosition;
        }
        target.localRotation = source.localRotation;
        target.localScale = source.localScale;
    }

}

namespace UnityEngine.Extensions {

    /// <summary>Wraps a function so each argument is computed once and then remembered.</summary>
    public static class MemorizeTool {

        public static System.Func<TIn, TOut> Create<TIn, TOut>(System.Func<TIn, TOut> func) {
            var cache = new Dictionary<TIn, TOut>();
            return input => {
                if (input == null) return func(input);
                if (cache.TryGetValue(input, out var output) == false) {
                    output = func(input);
                    cache.Add(input, output);
                }
                return output;
            };
        }

    }

}
