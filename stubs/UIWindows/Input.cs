// Stand-in for the window framework (UnityEngine.UI.Windows): pointer/key events and the tutorial "wait for click" on an element.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Components.Events;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>
    /// Pointer and key events, read from the engine's Input each frame; and the tutorial wait: while a
    /// wait is set, clicks in the registered windows go only to the awaited element (or the also-allowed
    /// ones), and a click on the element ends the wait and calls back.
    /// </summary>
    public static class WindowSystemInput {

        private class Wait {
            public WindowComponent element;
            public List<WindowComponent> alsoAllowed;
            public Action callback;
        }

        public static ComponentEvent onAnyPointerDown = new ComponentEvent();
        public static ComponentEvent onAnyKeyDown = new ComponentEvent();
        public static ComponentEvent<int> onPointerDown = new ComponentEvent<int>();
        public static ComponentEvent<int> onPointerUp = new ComponentEvent<int>();

        private static readonly List<Type> windowsWaitingForClicks = new List<Type>();
        private static Wait wait;
        private static IInteractableComponent selected;

        public static void WaitForClickOnElement(WindowComponent element, Action callback, int waitId = 0) {

            WaitForClickOnElement(element, null, callback, waitId);

        }

        public static void WaitForClickOnElement(WindowComponent element, IEnumerable<WindowComponent> alsoAllowed, Action callback, int waitId = 0) {

            WindowSystem.Runner();
            wait = new Wait() { element = element, alsoAllowed = (alsoAllowed != null ? new List<WindowComponent>(alsoAllowed) : new List<WindowComponent>()), callback = callback };

        }

        public static bool HasWaitForClickOnElement() {

            return wait != null;

        }

        /// <summary>The windows in which a wait lets only its elements be clicked.</summary>
        public static void RegisterWindowsWaitingForClicks(params Type[] windowTypes) {

            foreach (var type in windowTypes) {

                if (type != null && windowsWaitingForClicks.Contains(type) == false) windowsWaitingForClicks.Add(type);

            }

        }

        /// <summary>Ends the tutorial waits: no wait, no registered windows.</summary>
        public static void ResetWindowsWaitingForClicks() {

            windowsWaitingForClicks.Clear();
            wait = null;

        }

        /// <summary>False when a wait keeps this component from being clicked.</summary>
        internal static bool CanClick(WindowComponent component) {

            if (wait == null || component == null) return true;
            if (component == wait.element || wait.alsoAllowed.Contains(component) == true) return true;
            var window = component.GetWindow();
            return window == null || windowsWaitingForClicks.Contains(window.GetType()) == false;

        }

        /// <summary>A component was clicked: a click on the awaited element ends the wait.</summary>
        internal static void OnClicked(WindowComponent component) {

            if (wait == null || component != wait.element) return;
            var callback = wait.callback;
            wait = null;
            if (callback != null) callback();

        }

        /// <summary>The component the console selector is on.</summary>
        public static void Select(IInteractableComponent component) {

            selected = component;

        }

        public static void Deselect(IInteractableComponent component) {

            if (selected == component) selected = null;

        }

        /// <summary>Per frame: raises the pointer and key events from the engine's input.</summary>
        internal static void Update() {

            for (int i = 0; i < 3; ++i) {

                if (Input.GetMouseButtonDown(i) == true) {

                    onPointerDown.Invoke(-1 - i);
                    onAnyPointerDown.Invoke();

                }
                if (Input.GetMouseButtonUp(i) == true) onPointerUp.Invoke(-1 - i);

            }

            for (int i = 0; i < Input.touchCount; ++i) {

                var touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began) {

                    onPointerDown.Invoke(touch.fingerId);
                    onAnyPointerDown.Invoke();

                } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

                    onPointerUp.Invoke(touch.fingerId);

                }

            }

            if (Input.anyKeyDown == true) onAnyKeyDown.Invoke();

        }

    }

    /// <summary>The window system's input module: gives the raycast under each pointer (nothing is hit headless).</summary>
    public class WindowSystemInputModule : BaseInputModule {

        public RaycastResult GetCurrentRaycast(int pointerId) {

            return default(RaycastResult);

        }

        public virtual bool IsModuleSupported() {

            return true;

        }

        public override void Process() { }

    }

}

namespace UnityEngine.UI.Windows.Components.Events {

    using Action = System.Action;

    /// <summary>A list of callbacks; a callback may remove itself (or be added twice) while it runs.</summary>
    public class ComponentEvent {

        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action callback) { if (callback != null) this.listeners.Add(callback); }
        public void RemoveListener(Action callback) { this.listeners.Remove(callback); }
        public void RemoveAllListeners() { this.listeners.Clear(); }
        public IEnumerable<Action> GetListeners() { return this.listeners.ToArray(); }

        public void Invoke() {

            foreach (var listener in this.listeners.ToArray()) listener();

        }

    }

    public class ComponentEvent<T> {

        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> callback) { if (callback != null) this.listeners.Add(callback); }
        public void RemoveListener(Action<T> callback) { this.listeners.Remove(callback); }
        public void RemoveAllListeners() { this.listeners.Clear(); }
        public IEnumerable<Action<T>> GetListeners() { return this.listeners.ToArray(); }

        public void Invoke(T arg) {

            foreach (var listener in this.listeners.ToArray()) listener(arg);

        }

    }

    public class ComponentEvent<T1, T2, T3, T4> {

        private readonly List<Action<T1, T2, T3, T4>> listeners = new List<Action<T1, T2, T3, T4>>();

        public void AddListener(Action<T1, T2, T3, T4> callback) { if (callback != null) this.listeners.Add(callback); }
        public void RemoveListener(Action<T1, T2, T3, T4> callback) { this.listeners.Remove(callback); }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3, T4 arg4) {

            foreach (var listener in this.listeners.ToArray()) listener(arg1, arg2, arg3, arg4);

        }

    }

}
