// Stand-in for the window framework (UnityEngine.UI.Windows): layout components and console navigation between them.
using System;
using System.Collections.Generic;
using UnityEngine.UI.Windows.Components;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>A component of a window's layout (the base of every widget); it can be hovered and navigated to.</summary>
    public class WindowComponent : WindowObjectElement, IComponent, IComponentElement, IWindowNavigation {

        [NonSerialized] internal IWindowNavigation customContainer;
        [NonSerialized] private Action<bool> hoverCallback;
        [NonSerialized] private bool hovered;

        public void SetCallbackHover(Action<bool> callback) {

            this.hoverCallback -= callback;
            this.hoverCallback += callback;

        }

        public void SetHoverEnter() {

            if (this.hovered == true || this.ValidateHoverPointer() == false) return;
            this.hovered = true;
            this.OnHover(true);
            if (this.hoverCallback != null) this.hoverCallback(true);

        }

        public void SetHoverExit() {

            if (this.hovered == false) return;
            this.hovered = false;
            this.OnHover(false);
            if (this.hoverCallback != null) this.hoverCallback(false);

        }

        internal virtual void OnHover(bool state) { }

        protected virtual bool ValidateHoverPointer() {

            return this.IsVisible();

        }

        public void NavigationSetCustomContainer(IWindowNavigation container) {

            this.customContainer = container;

        }


        /// <summary>Joins the given window (a component made outside a layout).</summary>
        public void Setup(WindowBase window) {

            this.SetWindow(window);

        }

        /// <summary>Takes the inspector parameters attached beside the component.</summary>
        public virtual void Setup(IComponentParameters parameters) { }

        internal override void OnInitElement() {

            var parameters = this.GetComponent<WindowComponentParametersBase>();
            if (parameters != null) this.Setup(parameters);

        }

        /// <summary>Back to the start state: hidden, shown again with its window when it shows on start.</summary>
        public void DoResetState() {

            this.SetOutState();
            if (this.showOnStart == true && this.rootComponent != null && this.rootComponent.IsVisible() == true) this.Show(true);

        }

        public void SetResetState() {

            this.DoResetState();

        }

        /// <summary>The layout container the component sits in.</summary>
        public WindowLayoutElement GetLayoutRoot() {

            for (var item = this.rootComponent; item != null; item = item.rootComponent) {

                var container = item as WindowLayoutElement;
                if (container != null) return container;

            }

            return null;

        }

    }

    /// <summary>A component the console selector can move to (left/right/up/down) and hover.</summary>
    public class WindowComponentNavigation : WindowComponent, IWindowNavigation {

        public NavigationType navigationType = NavigationType.Auto;
        public bool navigateOnDisabled = true;
        public Audio.Component sfxOnClick = new Audio.Component();
        /// <summary>The object shown on the component while the console selector is on it (none unless set).</summary>
        [NonSerialized] public WindowObjectElement customSelector;
        [NonSerialized] private readonly List<Action> enterCallbacks = new List<Action>();

        public void NavigationAddCallbackEnter(Action callback) {

            if (callback != null) this.enterCallbacks.Add(callback);

        }

        public bool HasNavigationCustomSelector() {

            return this.customSelector != null;

        }

        public WindowObjectElement GetNavigationCustomSelectorObject() {

            return this.customSelector;

        }

        /// <summary>True when the component handles that direction itself (OnNavigate…) instead of moving away.</summary>
        public virtual bool IsNavigationControlSide(NavigationSide side) {

            return false;

        }

        public virtual UnityEngine.UI.ScrollRect NavigationScrollRect() {

            return null;

        }

        /// <summary>
        /// Sends a move: a direction the component controls goes to its OnNavigate… (no move);
        /// otherwise the move succeeds when there is a neighbour that way.
        /// </summary>
        public bool NavigateSendEvents(IWindowNavigation source, NavigationSide side) {

            if (this.IsNavigationControlSide(side) == true) {

                if (side == NavigationSide.Left) this.OnNavigateLeft();
                else if (side == NavigationSide.Right) this.OnNavigateRight();
                return false;

            }

            return this.GetNavigation(side) != null;

        }

        /// <summary>The nearest visible navigable sibling in that direction (by position), or null.</summary>
        public IWindowNavigation GetNavigation(NavigationSide side) {

            if (side == NavigationSide.None) return null;
            var container = (this.customContainer as WindowObjectElement) ?? this.rootComponent;
            if (container == null) return null;

            var candidates = new List<WindowComponentNavigation>();
            Collect(container, candidates);
            var from = this.GetPosition();
            WindowComponentNavigation best = null;
            var bestDistance = float.MaxValue;
            foreach (var item in candidates) {

                if (item == this || item.navigationType == NavigationType.None || item.IsVisible() == false) continue;
                var delta = item.GetPosition() - from;
                var forward = (side == NavigationSide.Right ? delta.x : side == NavigationSide.Left ? -delta.x : side == NavigationSide.Up ? delta.y : -delta.y);
                if (forward <= 0f) continue;
                var distance = delta.sqrMagnitude;
                if (distance < bestDistance) {

                    bestDistance = distance;
                    best = item;

                }

            }

            return best;

        }

        private static void Collect(WindowObjectElement element, List<WindowComponentNavigation> result) {

            foreach (var item in element.subComponents) {

                var navigation = item as WindowComponentNavigation;
                if (navigation != null) result.Add(navigation);
                else Collect(item, result);

            }

        }

        private Vector2 GetPosition() {

            var rect = this.GetRectTransform();
            return (rect != null ? (Vector2)rect.position : (Vector2)this.transform.position);

        }

        public virtual void OnNavigateLeft() { }
        public virtual void OnNavigateRight() { }

        public virtual void OnNavigationEnter() {

            foreach (var callback in this.enterCallbacks.ToArray()) callback();
            var parent = this.rootComponent as WindowComponentNavigation;
            if (parent != null) parent.OnNavigationEnterChild();

        }

        public virtual void OnNavigationLeave() {

            var parent = this.rootComponent as WindowComponentNavigation;
            if (parent != null) parent.OnNavigationLeaveChild();

        }

        public virtual void OnNavigationEnterChild() { }
        public virtual void OnNavigationLeaveChild() { }

    }

}

namespace UnityEngine.UI.Windows.Components {

    using Action = System.Action;

    /// <summary>Marks a parameters field with the bit IsChanged tests.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ParamFlagAttribute : Attribute {

        public long flag;

        public ParamFlagAttribute(long flag) {

            this.flag = flag;

        }

    }

    /// <summary>Inspector parameters beside a component: only the fields whose flag is set in changedFlags apply.</summary>
    public class WindowComponentParametersBase : MonoBehaviour, IComponentParameters {

        public long changedFlags;

        public bool IsChanged(long flag) {

            return (this.changedFlags & flag) != 0;

        }

    }

    public class ButtonComponentParameters : WindowComponentParametersBase {

        public virtual void Setup(IButtonComponent component) { }

    }

}
