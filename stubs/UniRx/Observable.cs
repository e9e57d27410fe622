// Stand-in for UniRx: a coroutine as an observable; subscribing starts it on a hidden MonoBehaviour, disposing stops it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniRx {

    public struct Unit { }

    public static class Observable {

        /// <summary>Each subscription runs a new coroutine; the token is cancelled when the subscription is disposed.</summary>
        public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine) => new CoroutineObservable(coroutine);

        private sealed class CoroutineObservable : IObservable<Unit> {

            private readonly Func<CancellationToken, IEnumerator> coroutine;

            public CoroutineObservable(Func<CancellationToken, IEnumerator> coroutine) {
                this.coroutine = coroutine;
            }

            public IDisposable Subscribe(IObserver<Unit> observer) {
                var subscription = new Subscription();
                subscription.routine = MainThreadDispatcher.Start(Run(this.coroutine(subscription.cancel.Token), observer, subscription.cancel.Token));
                return subscription;
            }

            private static IEnumerator Run(IEnumerator routine, IObserver<Unit> observer, CancellationToken token) {
                if (routine != null) {
                    while (token.IsCancellationRequested == false) {
                        bool next;
                        try {
                            next = routine.MoveNext();
                        } catch (Exception e) {
                            observer.OnError(e);
                            yield break;
                        }
                        if (next == false) break;
                        yield return routine.Current;
                    }
                }
                if (token.IsCancellationRequested == true) yield break;
                observer.OnNext(default);
                observer.OnCompleted();
            }

        }

        private sealed class Subscription : IDisposable {

            public readonly CancellationTokenSource cancel = new CancellationTokenSource();
            public Coroutine routine;

            public void Dispose() {
                if (this.cancel.IsCancellationRequested == true) return;
                this.cancel.Cancel();
                MainThreadDispatcher.Stop(this.routine);
            }

        }

    }

    public static class ObservableExtensions {

        /// <summary>Subscribes with no handlers; errors are logged.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(new Observer<T>());

        private sealed class Observer<T> : IObserver<T> {
            public void OnNext(T value) { }
            /// <summary>
            /// Errors that reach a subscription made with no handlers are only logged here, whereas
            /// UniRx rethrows them from the default OnError.
            /// </summary>
            public void OnError(Exception error) => Debug.LogException(error);
            public void OnCompleted() { }
        }

    }

    public static class DisposableExtensions {

        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposed when gameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable {
            if (gameObject == null) {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.disposables.Add(disposable);
            return disposable;
        }

    }

    public class ObservableDestroyTrigger : MonoBehaviour {

        internal readonly List<IDisposable> disposables = new List<IDisposable>();

        private void OnDestroy() {
            foreach (var disposable in this.disposables) disposable.Dispose();
            this.disposables.Clear();
        }

    }

    /// <summary>The hidden object that runs the coroutines.</summary>
    public class MainThreadDispatcher : MonoBehaviour {

        private static MainThreadDispatcher instance;

        internal static Coroutine Start(IEnumerator routine) {
            if (instance == null) {
                var go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<MainThreadDispatcher>();
            }
            return instance.StartCoroutine(routine);
        }

        internal static void Stop(Coroutine routine) {
            if (routine != null && instance != null) instance.StopCoroutine(routine);
        }

    }

}
