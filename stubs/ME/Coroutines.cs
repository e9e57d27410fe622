// Stand-in for the ME plug-in: coroutines of IEnumerator<byte> (each yield waits one frame) and next-frame calls, pumped by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ME {

    public static class Coroutines {

        private sealed class Routine {
            public IEnumerator<byte> enumerator;
            public object owner;
            public bool stopped;
            public int frame;
        }

        private struct Call {
            public object owner;
            public Delegate action;
            public object[] args;
            public int frame;
        }

        private sealed class Runner : MonoBehaviour {
            private void Update() => Coroutines.Pump();
        }

        private static readonly List<Routine> routines = new List<Routine>();
        private static List<Call> nextFrame = new List<Call>();
        private static List<Call> running = new List<Call>();
        private static Runner runner;
        private static bool pumping;

        /// <summary>The work belongs to the hidden object: when it was destroyed (engine reset), the work went with it.</summary>
        private static void EnsureRunner() {
            if (runner != null) return;
            if ((object)runner != null) {
                routines.Clear();
                nextFrame.Clear();
            }
            var go = new GameObject("ME.Coroutines");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }

        /// <summary>Runs to the first yield now; after that one step per frame.</summary>
        public static void Run(IEnumerator<byte> routine, object owner = null) {
            if (routine == null) return;
            EnsureRunner();
            var item = new Routine { enumerator = routine, owner = owner, frame = Time.frameCount };
            if (Step(item) == true) routines.Add(item);
        }

        public static void RunNextFrame(Action action) {
            if (action == null) return;
            EnsureRunner();
            nextFrame.Add(new Call { action = action, frame = Time.frameCount });
        }

        /// <summary>Queues each delegate for the next frame with args, once per owner and delegate however often it is asked.</summary>
        public static void AccumulateRunNextFrame(object owner, Delegate[] actions, object[] args) {
            if (actions == null) return;
            EnsureRunner();
            foreach (var action in actions) {
                if (action == null) continue;
                if (nextFrame.Exists(x => ReferenceEquals(x.owner, owner) && Equals(x.action, action))) continue;
                nextFrame.Add(new Call { owner = owner, action = action, args = args, frame = Time.frameCount });
            }
        }

        public static void StopAll(object owner) {
            foreach (var routine in routines) {
                if (ReferenceEquals(routine.owner, owner)) routine.stopped = true;
            }
            if (pumping == false) routines.RemoveAll(x => x.stopped);
        }

        /// <summary>Stops every coroutine and drops the calls queued for the next frame.</summary>
        public static void StopAll() {
            foreach (var routine in routines) routine.stopped = true;
            if (pumping == false) routines.Clear();
            nextFrame.Clear();
        }

        private static bool Step(Routine routine) {
            if (routine.stopped == true) return false;
            routine.frame = Time.frameCount;
            try {
                if (routine.enumerator.MoveNext() == true) return true;
            } catch (Exception e) {
                Debug.LogException(e);
            }
            routine.stopped = true;
            return false;
        }

        /// <summary>Runs what was queued and steps what yielded on an earlier frame; work of this frame waits for the next.</summary>
        private static void Pump() {
            var frame = Time.frameCount;
            var calls = nextFrame;
            nextFrame = running;
            running = calls;
            foreach (var call in calls) {
                if (call.frame == frame) nextFrame.Add(call);
            }
            pumping = true;
            try {
                foreach (var call in calls) {
                    if (call.frame == frame) continue;
                    try {
                        if (call.action is Action action && call.args == null) {
                            action.Invoke();
                        } else {
                            call.action.DynamicInvoke(call.args);
                        }
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }

                for (int i = 0; i < routines.Count; ++i) {
                    if (routines[i].frame != frame) Step(routines[i]);
                }
            } finally {
                calls.Clear();
                pumping = false;
                routines.RemoveAll(x => x.stopped);
            }
        }

    }

}
