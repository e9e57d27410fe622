using System.Collections;
using System.Collections.Generic;

namespace Assets.Tools.Utils {

    public static class CoroutineTools {

        /// <summary>
        /// Runs the coroutines side by side, one step of each per frame, and ends once all of them
        /// have ended. A coroutine that yields another enumerator runs that one to its end first,
        /// as the engine does; any other yielded value waits one frame. The list is copied at the
        /// call, so the caller may clear it afterwards.
        /// </summary>
        public static IEnumerator WaitCoroutinesAsync(List<IEnumerator> coroutines) {

            var running = new List<Stack<IEnumerator>>(coroutines.Count);
            for (int i = 0; i < coroutines.Count; ++i) {

                var stack = new Stack<IEnumerator>();
                stack.Push(coroutines[i]);
                running.Add(stack);

            }
            return CoroutineTools.Wait(running);

        }

        private static IEnumerator Wait(List<Stack<IEnumerator>> running) {

            while (true) {

                var anyRunning = false;
                for (int i = 0; i < running.Count; ++i) {

                    if (CoroutineTools.Step(running[i]) == true) anyRunning = true;

                }

                if (anyRunning == false) yield break;
                yield return null;

            }

        }

        /// <summary>
        /// Advances one coroutine to its next yield; false once it has ended.
        /// </summary>
        private static bool Step(Stack<IEnumerator> stack) {

            while (stack.Count > 0) {

                var top = stack.Peek();
                if (top.MoveNext() == false) {

                    stack.Pop();
                    continue;

                }

                var nested = top.Current as IEnumerator;
                if (nested != null) {

                    stack.Push(nested);
                    continue;

                }

                return true;

            }

            return false;

        }

    }

}
