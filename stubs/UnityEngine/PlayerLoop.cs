// Stand-in for the game engine (UnityEngine): the frame loop (messages Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy,
// Invoke, coroutine phases, deferred Destroy), driven by the host through UnityEngine.Headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Messages are found by name on the object's class and its bases (private included), as the engine does; cached per type.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == typeof(bool)))
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        // Calls the message if the class has it; an exception is logged (as the engine does) and the loop goes on.
        internal static object Send(Object target, string name, bool arg = false)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }
    }

    internal static class PlayerLoop
    {
        internal enum Phase { Outside, Start, Update, LateUpdate, EndOfFrame }

        static readonly HashSet<GameObject> gameObjects = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<ScriptableObject> scriptables = new HashSet<ScriptableObject>(ReferenceEqualityComparer.Instance);
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();

        internal static Phase phase = Phase.Outside;

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static void Register(ScriptableObject so) { scriptables.Add(so); }

        // Brings a component's messages in line with its state: Awake once its object is active, OnEnable/OnDisable on change.
        internal static void Refresh(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_IsAsset) return;
            bool active = c.m_GameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                behaviours.Add(mb);
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed) return;
                active = c.m_GameObject.activeInHierarchy;
            }
            bool on = active && mb.m_Enabled;
            if (on && !mb.m_EnabledNotified)
            {
                mb.m_EnabledNotified = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!on && mb.m_EnabledNotified)
            {
                mb.m_EnabledNotified = false;
                Messages.Send(mb, "OnDisable");
            }
            if (!active) Coroutine.Stop(mb, null);
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) Refresh(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) RefreshHierarchy(child.m_GameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            // When t is zero or less and no frame is running, the object is destroyed at once
            // here; in Unity, Destroy always waits until after the current Update loop, so code
            // that checks the object right after a call made between frames sees it already gone
            // in this stub.
            if (t <= 0f && phase == Phase.Outside)
            {
                obj.DestroyNow();
                return;
            }
            destroyQueue.Add((obj, Time.time + Math.Max(0f, t)));
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, list);
        }

        internal static void DestroyGameObject(GameObject root)
        {
            if (root.m_Destroyed) return;
            List<GameObject> all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_EnabledNotified && !mb.m_Destroyed)
                    {
                        mb.m_EnabledNotified = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                        Coroutine.Stop(mb, null);
                    }
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
                gameObjects.Remove(go);
            }
            Transform t = root.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnabledNotified)
                {
                    mb.m_EnabledNotified = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                Coroutine.Stop(mb, null);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        internal static void DestroyScriptableObject(ScriptableObject so)
        {
            if (so.m_Destroyed) return;
            Messages.Send(so, "OnDisable");
            Messages.Send(so, "OnDestroy");
            so.m_Destroyed = true;
            scriptables.Remove(so);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add((target, method, Time.time + time));
        }

        static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.isActiveAndEnabled; }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            try
            {
                phase = Phase.Start;
                for (int i = 0; i < behaviours.Count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (b.m_Started || !Runs(b)) continue;
                    b.m_Started = true;
                    if (Messages.Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
                phase = Phase.Update;
                int count = behaviours.Count;
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (b.m_Started && Runs(b)) Messages.Send(b, "Update");
                }
                foreach (var inv in invokes.ToArray())
                {
                    if (inv.time > Time.time) continue;
                    invokes.Remove(inv);
                    if (inv.target.m_Destroyed) continue;
                    MethodInfo m = Messages.Find(inv.target.GetType(), inv.method);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                    else Messages.Send(inv.target, inv.method);
                }
                Coroutine.ResumeAll(false);
                phase = Phase.LateUpdate;
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (b.m_Started && Runs(b)) Messages.Send(b, "LateUpdate");
                }
                // Destroyed objects go after the update loop, before the frame ends (as the engine does).
                foreach (var d in destroyQueue.ToArray())
                {
                    if (d.time > Time.time) continue;
                    destroyQueue.Remove(d);
                    if (d.obj != null) d.obj.DestroyNow();
                }
                phase = Phase.EndOfFrame;
                Coroutine.ResumeAll(true);
            }
            finally
            {
                phase = Phase.Outside;
                behaviours.RemoveAll(b => b.m_Destroyed);
            }
        }

        internal static void SendToAll(string message, bool arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy) Messages.Send(b, message, arg);
            }
        }

        internal static void Reset()
        {
            phase = Phase.Outside;
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.m_Transform.m_Parent == null) go.DestroyNow();
            }
            foreach (GameObject go in gameObjects.ToArray()) go.DestroyNow();
            foreach (ScriptableObject so in scriptables.ToArray()) DestroyScriptableObject(so);
            gameObjects.Clear();
            behaviours.Clear();
            scriptables.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            Coroutine.StopEverything();
        }
    }
}
