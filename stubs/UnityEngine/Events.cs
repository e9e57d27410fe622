// Stand-in for the game engine (UnityEngine.Events): UnityAction delegates and UnityEvent with listeners added from code
// (a listener may remove itself or others while the event runs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        internal void Add(Delegate d) { if (d != null) this.m_Listeners.Add(d); }

        /// <summary>
        /// Only the last matching listener is removed in this stub, while Unity removes every
        /// matching runtime listener.
        /// </summary>
        internal void Remove(Delegate d)
        {
            int i = this.m_Listeners.LastIndexOf(d);
            if (i >= 0) this.m_Listeners.RemoveAt(i);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { this.Add(call); }
        public void RemoveListener(UnityAction call) { this.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in this.m_Listeners.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { this.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { this.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in this.m_Listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
