/*
 * Wraps an action together with up to two arguments captured at construction, so the call can be
 * stored as an ICallback and run later through one parameterless Invoke. Each variant does nothing
 * on Invoke when it was built with a null action.
 */
using System;

namespace MW2.Managers.Replays.Thread {
    public class Callback : ICallback {
        private readonly Action callback;

        public Callback(Action callback) {
            this.callback = callback;
        }

        public void Invoke() {
            if (this.callback == null)
                return;
            this.callback();
        }
    }

    public class Callback<T> : ICallback {
        private readonly Action<T> callback;
        private readonly T param;

        public Callback(Action<T> callback, T param) {
            this.callback = callback;
            this.param = param;
        }

        public void Invoke() {
            if (this.callback == null)
                return;
            // The argument passed is the value stored at construction, not one read at call time.
            this.callback(this.param);
        }
    }

    public class Callback<T1, T2> : ICallback {
        private readonly Action<T1, T2> callback;
        private readonly T1 param1;
        private readonly T2 param2;

        public Callback(Action<T1, T2> callback, T1 param1, T2 param2) {
            this.callback = callback;
            this.param1 = param1;
            this.param2 = param2;
        }

        public void Invoke() {
            if (this.callback == null)
                return;
            this.callback(this.param1, this.param2);
        }
    }
}
