// Stand-in for the game engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages run by the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        // Lifecycle state kept by the frame loop.
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_EnabledNotified;
        [NonSerialized] internal bool m_Started;

        public GameObject gameObject { get { return this.m_GameObject; } }

        public Transform transform { get { return this.m_GameObject == null ? null : this.m_GameObject.m_Transform; } }

        public override string name
        {
            get { return this.m_GameObject == null ? base.name : this.m_GameObject.name; }
            set { if (this.m_GameObject == null) base.name = value; else this.m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return this.m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return this.m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { this.m_GameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return this.m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return this.m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return this.m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return this.m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return this.m_GameObject.GetComponentInParent<T>(false); }

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + this.name + "'. Destroy the GameObject instead.");
                return;
            }
            PlayerLoop.DestroyComponent(this);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return this.m_Enabled; }
            set
            {
                if (this.m_Enabled == value) return;
                this.m_Enabled = value;
                PlayerLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this.m_Enabled && this.m_GameObject != null && this.m_GameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the enumerator to its first yield at once; the rest follows the frame loop. A coroutine ends with its object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (this.m_GameObject == null || !this.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        /// <summary>
        /// Only the form taking a Coroutine handle exists here. Unity also has StopCoroutine
        /// overloads that take an IEnumerator or a method name, and a StartCoroutine that takes a
        /// method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }

        public void StopAllCoroutines() { Coroutine.Stop(this, null); }

        // Calls the named method (private included) after `time` seconds of game time.
        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time); }
    }
}
