/*
 * Holds every registered IManager and runs the Initialize, InitializeLate and InitializeAfterAuth
 * phases across them in registration order. Each phase hands every manager a callback that
 * increments a shared counter, then yields until the counter equals the list size. Only after that
 * does it run its own base phase. With parallel loading, each manager's coroutine is started
 * through UniRx and its subscription is kept so CleanUp can dispose it. The onManager callback
 * receives progress from 0 to 0.5 during Initialize and from 0.5 to 1 during InitializeLate.
 */
using Assets.Scripts.ProfilerTools;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace MW2.Managers
{
    public class Managers : BaseManager<Managers>, IBaseManager
    {
        /// <summary>
        /// Action<Manager, overall progress> .
        /// </summary>
        public Action<IManager, float> onManager;

        /// <summary>
        /// Registration order is the invocation order in every phase.
        /// </summary>
        private List<IManager> list = new List<IManager>();
        /// <summary>
        /// Subscriptions of coroutines started in parallel mode. CleanUp disposes them.
        /// </summary>
        private List<IDisposable> disposables = new List<IDisposable>();
        
        private bool useParallelLoading = true;

        public void SetCallback(Action<IManager, float> onManager)
        {
            this.onManager = onManager;
        }

        /// <summary> 
        /// Returns true if the manager is already registered.
        /// </summary>
        public static bool IsRegistered<T>() where T : IManager
        {
            // Reports false until a Managers instance exists.
            if (instance == null)
            {
                return false;
            }

            List<IManager> temp = instance.list;

            for (int i = 0, count = temp.Count; i < count; i++)
            {
                // The is check also matches subclasses and interface implementers of T.
                if (temp[i] is T)
                {
                    return true;
                }
            }

            return  false;
        }

        public override void OnCreate()
        {
            list.Clear();
        }

        public void OnCreateManager(IManager manager)
        {
            list.Add(manager);
        }

        public static void CleanUp()
        {
            // Requires an existing instance.
            instance.CleanUp_INTERNAL();
        }

        private void CleanUp_INTERNAL()
        {
            // Running coroutines and subscriptions are stopped first, so no manager coroutine
            // keeps running once the manager objects are destroyed below.
            StopAllCoroutines();
            for (int index = 0, count = disposables.Count; index < count; index++)
            {
                disposables[index].Dispose();
            }
            disposables.Clear();
            for (int index = 0, count = list.Count; index < count; index++)
            {
                // Each registered manager has to be a MonoBehaviour, because the cast result is
                // dereferenced here.
                Destroy((list[index] as UnityEngine.MonoBehaviour).gameObject);
            }
            list.Clear();
        }

        IEnumerator InvokeManager(string methodName, string managerName, bool parallelMode, Action callback, Func<Action, IEnumerator> managerMethod)
        {
            long id = GameProfiler.BeginWatch(string.Format("{0} Loading {1}", methodName, managerName));

            // Wraps the callback so a null callback is skipped instead of invoked.
            IEnumerator enumerator = managerMethod(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });

            // Parallel mode starts the coroutine and returns without waiting for it. Sequential
            // mode nests it, so the caller resumes only after it finishes.
            if (parallelMode)
            {
                Observable.FromCoroutine((x) => enumerator)
                    .Subscribe()
                    .AddTo(disposables);
            }
            else
            {
                yield return enumerator;
            }
        }

        public override System.Collections.IEnumerator Initialize(Action callback)
        {
            UnityEngine.UI.Windows.WindowSystemResources.Cleanup();

            int loadedCount = 0;
            int count = list.Count;
            // Completion is counted only through this callback, so a manager that never calls it
            // keeps the wait loop below yielding.
            Action itemCallback = () => { loadedCount += 1; };

            long id = GameProfiler.BeginWatch("[Managers Initialize]");

            float progress = 0;
            for (int i = 0; i < count; i++)
            {
                IManager item = list[i];
                // With 4 managers, this reports 0, 0.125, 0.25 and 0.375.
                progress = ((float)i) / count * 0.5f;

                if (onManager != null)
                {
                    onManager(item, progress);
                }

                yield return InvokeManager("Initialize", item.GetType().FullName, useParallelLoading, itemCallback, item.Initialize);
            }

            // Yields once per frame until every manager has reported. With an empty list, count is
            // 0 and this passes at once.
            while (loadedCount != count)
            {
                yield return 0;
            }

            // The base phase runs only after every manager has finished its own phase.
            yield return base.Initialize(callback);
        }

        public override System.Collections.IEnumerator InitializeLate(Action callback)
        {
            UnityEngine.UI.Windows.WindowSystemResources.Cleanup();

            int loadedCount = 0;
            int count = list.Count;
            Action itemCallback = () => { loadedCount += 1; };

            long id = GameProfiler.BeginWatch("[Managers InitializeLate]");

            float progress = 0;
            for (int i = 0; i < list.Count; i++)
            {
                IManager item = list[i];
                // With 4 managers, this reports 0.5, 0.625, 0.75 and 0.875, continuing where
                // Initialize stopped.
                progress = ((float)i + list.Count) / list.Count * 0.5f;

                if (onManager != null)
                {
                    onManager(item, progress);
                }

                yield return InvokeManager("InitializeLate", item.GetType().FullName, useParallelLoading, itemCallback, item.InitializeLate);
            }

            while (loadedCount != count)
            {
                yield return 0;
            }
            yield return base.InitializeLate(callback);
        }

        /// <summary>
        /// Method is called after initializing the game server authentication.
        /// </summary>
        public override System.Collections.IEnumerator InitializeAfterAuth(Action callback)
        {
            UnityEngine.UI.Windows.WindowSystemResources.Cleanup();

            int loadedCount = 0;
            int count = list.Count;
            Action itemCallback = () => { loadedCount += 1; };

            long id = GameProfiler.BeginWatch("[Managers InitializeAfterAuth ]");

            // Unlike the earlier phases, this one sends no onManager progress.
            for (int i = 0; i < list.Count; i++)
            {
                IManager item = list[i];

                yield return InvokeManager("InitializeAfterAuth", item.GetType().FullName, useParallelLoading, itemCallback, item.InitializeAfterAuth);
            }

            // Waits for every InitializeAfterAuth callback in the same way as the earlier phases.
            while (loadedCount != count)
            {
                yield return 0;
            }

            yield return base.InitializeAfterAuth(callback);
        }
    }
}
