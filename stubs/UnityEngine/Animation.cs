// Stand-in for the game engine (UnityEngine): AnimationCurve (evaluated as the engine does) and the Animator family, which keeps
// its parameters and plays nothing (no state machine runs headless).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        // Keys in time order, as the data holds them.
        internal Keyframe[] m_Curve = new Keyframe[0];

        public Keyframe[] keys { get { return (Keyframe[])this.m_Curve.Clone(); } }

        public int length { get { return this.m_Curve.Length; } }

        // Hermite interpolation between keys using their tangents; clamped before the first and after the last key.
        public float Evaluate(float time)
        {
            Keyframe[] k = this.m_Curve;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * a.value + h10 * a.outTangent * dt + h01 * b.value + h11 * b.inTangent * dt;
        }
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Neither property is ever set in this stub, so both always read 0; the engine's state
        /// info reports the current state's progress and length.
        /// </summary>
        public float normalizedTime { get; }
        public float length { get; }
    }

    public sealed class Animator : Behaviour
    {
        internal RuntimeAnimatorController m_Controller;
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get { return this.m_Controller; } set { this.m_Controller = value; } }

        // FNV-1a of the name: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            uint h = 2166136261u;
            foreach (char c in name) h = (h ^ c) * 16777619u;
            return (int)h;
        }

        public void SetTrigger(string name) { this.parameters[StringToHash(name)] = true; }
        public void SetTrigger(int id) { this.parameters[id] = true; }
        public void ResetTrigger(string name) { this.parameters[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { this.parameters[id] = false; }
        public void SetBool(string name, bool value) { this.parameters[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { this.parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { this.parameters[id] = value; }
        public int GetInteger(string name) { return this.parameters.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { this.parameters[StringToHash(name)] = value; }

        /// <summary>
        /// Nothing plays in this stub, so the animator's state never changes, whereas the engine's
        /// Animator moves to the named state.
        /// </summary>
        public void Play(string stateName) { }
        public void StopPlayback() { }
        public void Rebind() { this.parameters.Clear(); }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
