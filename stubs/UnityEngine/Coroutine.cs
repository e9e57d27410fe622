// Stand-in for the game engine (UnityEngine): coroutines and what they can wait on (null/0: next frame, WaitForSeconds,
// WaitForEndOfFrame, a nested IEnumerator or Coroutine run to its end, an AsyncOperation until done).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { this.m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // An IEnumerator that keeps its coroutine waiting (one frame at a time) while keepWaiting holds.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return this.keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>
    /// Unity's AsyncOperation also has progress, priority, allowSceneActivation and a completed
    /// event. This stub keeps only isDone, which stays false until Complete is called.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        bool done;

        public bool isDone { get { return this.IsDone(); } }

        internal virtual bool IsDone() { return this.done; }

        internal void Complete() { this.done = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { None, Frame, Seconds, EndOfFrame, Coroutine, Operation }

        static readonly List<Coroutine> running = new List<Coroutine>();

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        bool done;
        Wait wait;
        int resumeFrame;
        float resumeTime;
        AsyncOperation operation;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            c.Step();
            return c;
        }

        void Finish()
        {
            if (this.done) return;
            this.done = true;
            running.Remove(this);
            this.stack.Clear();
            foreach (Coroutine w in this.waiters.ToArray())
            {
                if (!w.done && w.wait == Wait.Coroutine) w.Step();
            }
            this.waiters.Clear();
        }

        void Step()
        {
            this.wait = Wait.None;
            while (!this.done)
            {
                if (this.owner.m_Destroyed || this.stack.Count == 0)
                {
                    this.Finish();
                    return;
                }
                IEnumerator top = this.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this.owner);
                    this.Finish();
                    return;
                }
                if (this.done) return;
                if (!more)
                {
                    this.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    this.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    this.wait = Wait.Coroutine;
                    other.waiters.Add(this);
                    return;
                }
                if (y is AsyncOperation op)
                {
                    if (op.isDone) continue;
                    this.wait = Wait.Operation;
                    this.operation = op;
                    return;
                }
                this.resumeFrame = Time.frameCount + 1;
                if (y is WaitForEndOfFrame)
                {
                    this.wait = Wait.EndOfFrame;
                    if (PlayerLoop.phase != PlayerLoop.Phase.Outside && PlayerLoop.phase != PlayerLoop.Phase.EndOfFrame) this.resumeFrame = Time.frameCount;
                }
                else if (y is WaitForSeconds ws)
                {
                    this.wait = Wait.Seconds;
                    this.resumeTime = Time.time + ws.m_Seconds;
                }
                else
                {
                    this.wait = Wait.Frame;
                }
                return;
            }
        }

        bool Due(bool endOfFrame)
        {
            switch (this.wait)
            {
                case Wait.Frame: return !endOfFrame && Time.frameCount >= this.resumeFrame;
                case Wait.Seconds: return !endOfFrame && Time.frameCount >= this.resumeFrame && Time.time >= this.resumeTime;
                case Wait.EndOfFrame: return endOfFrame && Time.frameCount >= this.resumeFrame;
                case Wait.Operation: return !endOfFrame && this.operation.isDone;
                default: return false;
            }
        }

        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.done && c.Due(endOfFrame)) c.Step();
            }
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner == (object)owner && !c.done && (match == null || match(c))) c.Finish();
            }
        }

        internal static void StopEverything()
        {
            foreach (Coroutine c in running.ToArray()) c.done = true;
            running.Clear();
        }
    }
}
