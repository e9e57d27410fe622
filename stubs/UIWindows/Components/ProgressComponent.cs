// Stand-in for the window framework (UnityEngine.UI.Windows): progress bars, input fields and carousels (values kept, nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI.Windows.Components {

    using Action = System.Action;

    /// <summary>
    /// A progress bar (0..1). SetValue moves to the value over duration seconds on the frame loop (at once
    /// when immediately or duration is 0), reporting each change; in continious mode the value runs back
    /// and forth.
    /// </summary>
    public class ProgressComponent : WindowComponent {

        public float duration;
        public bool continious;
        public float continiousWidth = 0.1f;
        public UnityEngine.UI.Slider bar;
        [NonSerialized] private float value;
        [NonSerialized] private float target;
        [NonSerialized] private float speed;
        [NonSerialized] private float continiousDirection = 1f;
        [NonSerialized] private float stepMin;
        [NonSerialized] private float stepMax = 1f;
        [NonSerialized] private bool stepWhole;
        [NonSerialized] private Color color = Color.white;
        [NonSerialized] private Action onReached;
        [NonSerialized] private Action<float> onChanged;
        [NonSerialized] private Action<ProgressComponent, float> onChangedWithSource;
        [NonSerialized] private Func<float> source;

        public void SetCallback(Action<float> callback) {

            this.onChanged = callback;

        }

        public void SetCallback(Action<ProgressComponent, float> callback) {

            this.onChangedWithSource = callback;

        }

        /// <summary>The range the user's value is reported in (whole steps with wholeNumbers).</summary>
        public void SetStep(float min, float max, bool wholeNumbers) {

            this.stepMin = min;
            this.stepMax = max;
            this.stepWhole = wholeNumbers;

        }

        /// <summary>The bar follows the function's value (read every frame).</summary>
        public void SetValue(Func<float> source, bool immediately = true) {

            this.source = source;
            if (source != null) this.SetValue(source(), immediately);

        }

        public void SetValue(float value, bool immediately = false, Action callback = null) {

            this.target = Mathf.Clamp01(value);
            this.onReached = callback;
            if (immediately == true || this.duration <= 0f || this.IsVisible() == false) {

                this.SetCurrent(this.target);
                this.Reached();

            } else {

                this.speed = Mathf.Abs(this.target - this.value) / this.duration;

            }

        }

        public float GetValueNormalized() {

            return this.value;

        }

        /// <summary>The user moved the bar to the normalized value: it is kept and reported (in the step range).</summary>
        public void SetValueByUser(float normalized) {

            this.SetValue(normalized, true);
            var scaled = Mathf.Lerp(this.stepMin, this.stepMax, this.value);
            if (this.stepWhole == true) scaled = Mathf.Round(scaled);
            if (this.onChangedWithSource != null) this.onChangedWithSource(this, scaled);

        }

        public float GetContiniousDirection() {

            return this.continiousDirection;

        }

        public void SetColor(Color color) {

            this.color = color;

        }

        public Color GetColor() {

            return this.color;

        }

        public virtual void LateUpdate() {

            if (this.source != null) {

                this.target = Mathf.Clamp01(this.source());
                this.SetCurrent(this.target);
                return;

            }

            if (this.continious == true && this.duration > 0f && this.IsVisible() == true) {

                var next = this.value + this.continiousDirection * Time.deltaTime / this.duration;
                if (next >= 1f || next <= 0f) this.continiousDirection = -this.continiousDirection;
                this.SetCurrent(Mathf.Clamp01(next));
                return;

            }

            if (this.value == this.target) return;
            var step = this.speed * Time.deltaTime;
            this.SetCurrent(Mathf.Abs(this.target - this.value) <= step ? this.target : this.value + Mathf.Sign(this.target - this.value) * step);
            if (this.value == this.target) this.Reached();

        }

        private void SetCurrent(float value) {

            this.value = value;
            if (this.bar != null) this.bar.value = value;
            if (this.onChanged != null) this.onChanged(value);

        }

        private void Reached() {

            var callback = this.onReached;
            this.onReached = null;
            if (callback != null) callback();

        }

    }

    /// <summary>A text input: keeps its text, focus and caret; SetText by the user reports changes.</summary>
    public class InputFieldComponent : WindowComponent {

        [NonSerialized] private string text = string.Empty;
        [NonSerialized] private bool interactable = true;
        [NonSerialized] private bool focused;
        [NonSerialized] private int caretPosition;
        [NonSerialized] private Action<string> onChange;
        [NonSerialized] private Action<string> onEditEnd;

        public string GetText() {

            return this.text;

        }

        public void SetText(string text) {

            this.text = text ?? string.Empty;

        }

        public void SetCallbacks(Action<string> onChange, Action<string> onEditEnd) {

            this.onChange = onChange;
            this.onEditEnd = onEditEnd;

        }

        public void SetOnChangeCallback(Action<string> callback) {

            this.onChange = callback;

        }

        public void SetOnEditEndCallback(Action<string> callback) {

            this.onEditEnd = callback;

        }

        /// <summary>The user typed: the text changes and the change callback runs.</summary>
        public void Type(string text) {

            if (this.interactable == false) return;
            this.SetText(text);
            this.caretPosition = this.text.Length;
            if (this.onChange != null) this.onChange(this.text);

        }

        /// <summary>The user ended editing: focus goes and the edit-end callback runs.</summary>
        public void EndEdit() {

            this.focused = false;
            if (this.onEditEnd != null) this.onEditEnd(this.text);

        }

        public void SetFocus() {

            if (this.interactable == true) this.focused = true;

        }

        public bool HasFocus() {

            return this.focused;

        }

        public void SetCaretPosition(int position) {

            this.caretPosition = Mathf.Clamp(position, 0, this.text.Length);

        }

        public int GetCaretPosition() {

            return this.caretPosition;

        }

        public void MoveCaretToEnd(bool selectAll) {

            this.caretPosition = this.text.Length;

        }

        public void SetEnabled() {

            this.interactable = true;

        }

        public void SetDisabled() {

            this.interactable = false;
            this.focused = false;

        }

        public bool IsInteractable() {

            return this.interactable;

        }

    }

    /// <summary>
    /// A carousel over its items: value is the (fractional) position; the nearest item is the selected
    /// one, reported through onItemSelected and the callback when it changes.
    /// </summary>
    public class CarouselComponent : ListComponent {

        public bool draggable = true;
        public bool scrollable = true;
        public Action<int, WindowComponent> onItemSelected;
        [NonSerialized] private float position;
        [NonSerialized] private int selected = -1;
        [NonSerialized] private Action<int> callback;

        public float value {

            get { return this.position; }
            set { this.position = value; this.UpdateSelection(); }

        }

        public void SetCallback(Action<int> callback) {

            this.callback = callback;

        }

        /// <summary>The items placed below the carousel in its prefab are its items.</summary>
        internal override void OnInitElement() {

            base.OnInitElement();
            if (this.list.Count == 0) this.list.AddRange(this.subComponents.FindAll(x => x is WindowComponent && x != this.source && x != this.top && x != this.bottom && x.transform.parent == this.transform).ConvertAll(x => (WindowComponent)x));

        }

        public void MoveTo(int index, bool immediately = false) {

            this.value = index;

        }

        /// <summary>The item of that type (a linked one included); made when the carousel has none.</summary>
        public T FindItem<T>() where T : WindowComponent {

            foreach (var item in this.list) {

                var result = (item as T) ?? (item is LinkerComponent ? ((LinkerComponent)item).Get<T>(true) : LinkerComponent.Find<T>(item));
                if (result != null) return result;

            }

            return this.AddItem<T>();

        }

        public int GetCurrentIndex() {

            return this.selected;

        }

        public override void OnShowBegin() {

            base.OnShowBegin();
            for (int i = 0; i < this.list.Count; ++i) {

                var item = this.list[i] as ICarouselItem;
                var index = i;
                if (item != null) item.OnSelect(index, x => this.MoveTo(x));

            }
            this.UpdateSelection();

        }

        private void UpdateSelection() {

            var count = this.list.Count;
            if (count == 0) return;
            var index = ((Mathf.RoundToInt(this.position) % count) + count) % count;

            for (int i = 0; i < count; ++i) {

                var alpha = this.list[i] as ICarouselItemAlpha;
                if (alpha != null) alpha.SetCarouselAlpha(Mathf.Clamp01(1f - Mathf.Abs(i - this.position)));
                var canvas = this.list[i] as ICarouselItemCanvas;
                if (canvas != null) canvas.SetSiblingIndex(count - Mathf.Abs(i - index));

            }

            if (index == this.selected) return;
            var previous = this.selected;
            this.selected = index;
            if (previous >= 0 && previous < count) {

                var old = this.list[previous] as ICarouselItemSelectable;
                if (old != null) old.OnElementDeselected(previous);

            }
            var current = this.list[index] as ICarouselItemSelectable;
            if (current != null) current.OnElementSelected(index);
            if (this.onItemSelected != null) this.onItemSelected(index, this.list[index]);
            if (this.callback != null) this.callback(index);

        }

    }

    /// <summary>A raw image masked to a rect (the rect is kept).</summary>
    public class RawImageMask : WindowComponent {

        public Rect rect;

    }

}

namespace UnityEngine.UI.Windows.Extensions {

    using Action = System.Action;

    /// <summary>The engine's scroll rect with MoveTo (puts the content at a position).</summary>
    public class ScrollRect : UnityEngine.UI.ScrollRect {

        public void MoveTo(Vector2 position) {

            if (this.content != null) this.content.anchoredPosition = position;

        }

    }

}

namespace UnityEngine.UI.Windows.Components {

    /// <summary>A progress bar that animates to its values (over duration, as ProgressComponent).</summary>
    public class ProgressAnimatedComponent : ProgressComponent { }

}
