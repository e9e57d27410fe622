// Stand-in for the window framework (UnityEngine.UI.Windows): buttons (click callbacks, enabled state, label, image, colours).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Windows.Components {

    using Action = System.Action;

    /// <summary>
    /// The click callbacks of a button (declared below ButtonComponent so that a callback written as
    /// "delegate { }" binds to one overload).
    /// </summary>
    public class ButtonComponentBase : WindowComponentNavigation {

        [NonSerialized] internal readonly List<Action> callbacks = new List<Action>();

        /// <summary>Replaces the click callbacks with this one.</summary>
        public virtual IButtonComponent SetCallback(Action callback) {

            this.RemoveAllCallbacks();
            if (callback != null) this.callbacks.Add(callback);
            return this as IButtonComponent;

        }

        public IButtonComponent RemoveCallback(Action callback) {

            this.callbacks.Remove(callback);
            return this as IButtonComponent;

        }

        public virtual IButtonComponent RemoveAllCallbacks() {

            this.callbacks.Clear();
            return this as IButtonComponent;

        }

    }

    /// <summary>A button: Click() runs its callbacks while it is enabled; label, image and colours are kept.</summary>
    public class ButtonComponent : ButtonComponentBase, IButtonComponent, IInteractableComponent, IInteractableControllerComponent, ITextComponent, IImageComponent {

        public bool hoverCursorDefaultOnInactive;
        public UnityEngine.UI.Button button;
        public UnityEngine.UI.Graphic[] images = new UnityEngine.UI.Graphic[0];
        [NonSerialized] private readonly List<Action<ButtonComponent>> buttonCallbacks = new List<Action<ButtonComponent>>();
        [NonSerialized] private bool interactable = true;
        [NonSerialized] private readonly TextComponent.Data label = new TextComponent.Data();
        [NonSerialized] private readonly ImageComponent.Data image = new ImageComponent.Data();
        [NonSerialized] private readonly Dictionary<ColorState, Color> stateColors = new Dictionary<ColorState, Color>();
        [NonSerialized] private readonly Dictionary<ColorState, Color> labelStateColors = new Dictionary<ColorState, Color>();
        [NonSerialized] private float alpha = 1f;
        [NonSerialized] private float textAlpha = 1f;

        internal override void OnCreated() {

            if (this.button == null) this.button = this.GetComponent<UnityEngine.UI.Button>() ?? this.gameObject.AddComponent<UnityEngine.UI.Button>();

        }

        /// <summary>A click on the engine button (its onClick) presses the component.</summary>
        internal override void OnInitElement() {

            base.OnInitElement();
            this.OnCreated();
            this.button.onClick.RemoveListener(this.Click);
            this.button.onClick.AddListener(this.Click);

        }

        [NonSerialized] private bool onState;
        [NonSerialized] private bool valueAnimate;

        /// <summary>The button's on/off (selected) state.</summary>
        public void SetState(bool state) {

            this.onState = state;

        }

        public bool GetState() {

            return this.onState;

        }

        /// <summary>Whether SetValue counts up to the new value (there is no animation headless).</summary>
        public void SetValueAnimate(bool state) {

            this.valueAnimate = state;

        }

        /// <summary>Shows the button hovered or not.</summary>
        public void SetHoverState(bool state) {

            if (state == true) this.SetHoverEnter();
            else this.SetHoverExit();

        }

        #region Callbacks
        /// <summary>Replaces the click callbacks with this one (it gets the button).</summary>
        public virtual IButtonComponent SetCallback(Action<ButtonComponent> callback) {

            this.RemoveAllCallbacks();
            if (callback != null) this.buttonCallbacks.Add(callback);
            return this;

        }

        public virtual IButtonComponent AddCallback(Action<ButtonComponent> callback) {

            if (callback != null) this.buttonCallbacks.Add(callback);
            return this;

        }

        public override IButtonComponent RemoveAllCallbacks() {

            this.buttonCallbacks.Clear();
            return base.RemoveAllCallbacks();

        }

        /// <summary>A press: runs OnClick when the button is enabled.</summary>
        public void Click() {

            if (this.interactable == false || WindowSystemInput.CanClick(this) == false) return;
            this.sfxOnClick.Play();
            this.OnClick();
            WindowSystemInput.OnClicked(this);

        }

        /// <summary>Runs the click callbacks.</summary>
        public virtual void OnClick() {

            foreach (var callback in this.callbacks.ToArray()) callback();
            foreach (var callback in this.buttonCallbacks.ToArray()) callback(this);

        }

        #endregion

        #region Interactable
        public virtual IInteractableComponent SetEnabledState(bool state) {

            return (state == true ? this.SetEnabled() : this.SetDisabled());

        }

        public virtual IInteractableComponent SetEnabled() {

            this.SetInteractable(true);
            return this;

        }

        public virtual IInteractableComponent SetDisabled() {

            this.SetInteractable(false);
            return this;

        }

        private void SetInteractable(bool state) {

            if (this.button != null) this.button.interactable = state;
            if (this.interactable == state) return;
            this.interactable = state;
            this.OnInteractableChanged();

        }

        /// <summary>Called when the enabled state changes.</summary>
        public virtual void OnInteractableChanged() { }

        public bool IsInteractable() {

            return this.interactable;

        }

        public bool IsInteractableAndHasEvents() {

            return this.interactable == true && (this.callbacks.Count > 0 || this.buttonCallbacks.Count > 0);

        }

        public bool IsHoverCursorDefaultOnInactive() {

            return this.interactable == false && this.hoverCursorDefaultOnInactive == true;

        }
        #endregion

        #region Label
        public ITextComponent SetText(string text) {

            this.label.SetText(text);
            return this;

        }

        public ITextComponent SetText(Plugins.Localization.LocalizationKey key, params object[] parameters) {

            this.label.SetText(key, parameters);
            return this;

        }

        public string GetText() {

            return this.label.text;

        }

        public ITextComponent SetValue(long value) {

            this.label.SetText(TextComponent.FormatValue(value));
            return this;

        }

        public void SetHyphenSymbol() {

            this.label.SetText(TextComponent.GetHyphenSymbol());

        }

        public float GetContentHeight(string text, Vector2 size) {

            return TextComponent.MeasureHeight(text, size);

        }

        public void SetTextAlpha(float alpha) {

            this.textAlpha = alpha;

        }

        public void SetLabelStateColor(ColorState state, Color color) {

            this.labelStateColors[state] = color;

        }

        public override void OnLocalizationChanged() {

            base.OnLocalizationChanged();
            this.label.Relocalize();

        }
        #endregion

        #region Image
        public void SetImage(Sprite sprite, Action onDataLoaded = null, Action onComplete = null, Action onFailed = null) {

            this.image.Set(sprite, null, onDataLoaded, onComplete, onFailed);

        }

        public void SetImage(ResourceAuto resource, Action onDataLoaded = null, Action onComplete = null, Action onFailed = null) {

            this.image.Set(resource, onDataLoaded, onComplete, onFailed);

        }

        public UnityEngine.UI.Image GetImageSource() {

            return this.image.GetSource(this.gameObject);

        }

        public void SetColor(Color color) {

            this.image.color = color;

        }

        public virtual void SetColors(Color color) {

            this.image.color = color;
            this.label.color = color;

        }

        public void SetStateColor(ColorState state, Color color) {

            this.stateColors[state] = color;

        }

        public void SetAlpha(float alpha, bool withChilds = false) {

            this.alpha = alpha;
            if (withChilds == true) this.textAlpha = alpha;

        }

        public void SetMaterial(Material material, bool withChilds = true) {

            this.image.material = material;

        }
        #endregion

    }

    /// <summary>A button with a checked state; a click flips it and reports it.</summary>
    public class CheckboxButtonComponent : ButtonComponent {

        [NonSerialized] private bool isChecked;
        [NonSerialized] private Action<bool> stateCallback;

        public void SetCallback(Action<bool> callback) {

            this.stateCallback = callback;

        }

        public override void OnClick() {

            this.isChecked = !this.isChecked;
            base.OnClick();
            if (this.stateCallback != null) this.stateCallback(this.isChecked);

        }

        public void SetCheckedState(bool state) {

            this.isChecked = state;

        }

        public void SetChecked() {

            this.SetCheckedState(true);

        }

        public void SetUnchecked() {

            this.SetCheckedState(false);

        }

    }

    /// <summary>A button with a second callback for a long press (held longer than longPressTime).</summary>
    public class ButtonLongPressComponent : ButtonComponent {

        public float longPressTime = 0.5f;
        [NonSerialized] private Action longPressCallback;

        public void SetLongPressCallback(Action callback) {

            this.longPressCallback = callback;

        }

        /// <summary>A press held for the given time: a long press runs the long-press callback instead of the click.</summary>
        public void Press(float duration) {

            if (this.IsInteractable() == false) return;
            if (duration >= this.longPressTime && this.longPressCallback != null) this.longPressCallback();
            else this.Click();

        }

    }

    /// <summary>A button with an open animation, on its own canvas (nothing is drawn headless).</summary>
    public class AnimatedButtonComponent : ButtonComponent {

        public Canvas canvas;

        internal override void OnCreated() {

            base.OnCreated();
            if (this.canvas == null) this.canvas = this.GetComponent<Canvas>() ?? this.gameObject.AddComponent<Canvas>();

        }

        /// <summary>Plays the open animation: onOpening when it starts, onOpened when it ends (at once headless).</summary>
        public void ShowOpenAnimation(Action onOpening, Action onOpened) {

            if (onOpening != null) onOpening();
            if (onOpened != null) onOpened();

        }

    }

    /// <summary>A button of a tab strip.</summary>
    public class TabButtonComponent : ButtonComponent { }

    /// <summary>A button that shows a tip window of type T while hovered.</summary>
    public class ButtonWithTipComponent<T> : ButtonComponent where T : Types.TipWindowType {

        [NonSerialized] private T tip;

        /// <summary>Fills the tip window before it shows.</summary>
        public virtual void OnParametersPass(T window) { }

        internal override void OnHover(bool state) {

            if (state == true) {

                this.tip = WindowSystem.Show<T>(x => this.OnParametersPass(x));

            } else if (this.tip != null) {

                this.tip.Hide();
                this.tip = null;

            }

        }

        public override void OnHideBegin() {

            base.OnHideBegin();
            this.OnHover(false);

        }

    }

    /// <summary>A button with a text tip (kept; the tip is drawn on hover, and nothing is drawn headless).</summary>
    public class ButtonWithTipComponent : ButtonComponent {

        [NonSerialized] private Plugins.Localization.LocalizationKey tipText;

        [NonSerialized] private object[] tipParameters;

        public void SetTextToTip(Plugins.Localization.LocalizationKey key, params object[] parameters) {

            this.tipText = key;
            this.tipParameters = parameters;

        }

    }

}
