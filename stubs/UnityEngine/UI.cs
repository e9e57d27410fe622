// Stand-in for the game engine (UnityEngine.UI): UI widgets; they keep their values and draw nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal Material m_Material;

        public virtual Color color { get { return this.m_Color; } set { this.m_Color = value; } }
        public virtual Material material { get { return this.m_Material; } set { this.m_Material = value; } }
        public RectTransform rectTransform { get { return this.transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal float m_FillAmount = 1f;

        public Sprite sprite { get { return this.m_Sprite; } set { this.m_Sprite = value; } }
        public float fillAmount { get { return this.m_FillAmount; } set { this.m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = string.Empty;

        public virtual string text { get { return this.m_Text; } set { this.m_Text = value ?? string.Empty; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] internal bool m_Interactable = true;

        public bool interactable { get { return this.m_Interactable; } set { this.m_Interactable = value; } }

        // Interactable unless a parent CanvasGroup says otherwise (as the engine does).
        public virtual bool IsInteractable()
        {
            if (!this.m_Interactable) return false;
            // Checks the CanvasGroup of every ancestor up to the root; Unity stops climbing at a
            // group that has ignoreParentGroups set.
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(this.gameObject);
        }

        [SerializeField] internal Navigation m_Navigation;

        /// <summary>The neighbours a gamepad move goes to (set in the data).</summary>
        public Navigation navigation { get { return this.m_Navigation; } }

        // Hovering only changes how the widget is drawn: nothing to do headless.
        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    [Serializable]
    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return this.m_OnClick; } }
    }

    public class ButtonExtended : Button { }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] internal Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution { get { return this.m_ReferenceResolution; } set { this.m_ReferenceResolution = value; } }
    }

    public class Slider : Selectable
    {
        [SerializeField] internal float m_Value;

        /// <summary>
        /// Stores any value as given and raises no event, whereas Unity's slider clamps to its
        /// minimum and maximum, rounds when set to whole numbers and invokes onValueChanged.
        /// </summary>
        public float value { get { return this.m_Value; } set { this.m_Value = value; } }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] internal float m_MinHeight = -1f;
        [SerializeField] internal float m_PreferredHeight = -1f;
        [SerializeField] internal float m_FlexibleWidth = -1f;

        public virtual float minHeight { get { return this.m_MinHeight; } set { this.m_MinHeight = value; } }
        public virtual float preferredHeight { get { return this.m_PreferredHeight; } set { this.m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return this.m_FlexibleWidth; } set { this.m_FlexibleWidth = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] internal TextAnchor m_ChildAlignment;

        public TextAnchor childAlignment { get { return this.m_ChildAlignment; } set { this.m_ChildAlignment = value; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] internal int m_ConstraintCount = 2;

        public int constraintCount { get { return this.m_ConstraintCount; } set { this.m_ConstraintCount = Math.Max(1, value); } }
    }

    // The normalized position places the content inside the viewport (0: content's left/bottom edge at the viewport's, 1: its
    // right/top edge at the viewport's); setting it moves the content and raises onValueChanged.
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] internal RectTransform m_Content;
        [SerializeField] internal RectTransform m_Viewport;
        [SerializeField] internal bool m_Horizontal = true;
        [SerializeField] internal bool m_Vertical = true;
        [SerializeField] internal ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return this.m_Content; } }
        public bool horizontal { get { return this.m_Horizontal; } }
        public bool vertical { get { return this.m_Vertical; } }
        public ScrollRectEvent onValueChanged { get { return this.m_OnValueChanged; } }

        RectTransform View { get { return this.m_Viewport != null ? this.m_Viewport : this.transform as RectTransform; } }

        float Get(int axis)
        {
            if (this.m_Content == null) return 0f;
            Rect view = this.View.rect, content = this.m_Content.rect;
            float contentMin = this.m_Content.localPosition[axis] + content.min[axis];
            float hidden = content.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > contentMin ? 1f : 0f;
            return (view.min[axis] - contentMin) / hidden;
        }

        void Set(int axis, float value)
        {
            if (this.m_Content == null) return;
            Vector2 before = this.normalizedPosition;
            Rect view = this.View.rect, content = this.m_Content.rect;
            float hidden = Math.Max(0f, content.size[axis] - view.size[axis]);
            Vector3 p = this.m_Content.localPosition;
            p[axis] = view.min[axis] - value * hidden - content.min[axis];
            this.m_Content.localPosition = p;
            Vector2 after = this.normalizedPosition;
            // The event fires at once inside the setter here; Unity raises onValueChanged later,
            // from the scroll rect's LateUpdate, once it sees that the content moved.
            if (after != before) this.m_OnValueChanged.Invoke(after);
        }

        public float horizontalNormalizedPosition { get { return this.Get(0); } set { this.Set(0, value); } }
        public float verticalNormalizedPosition { get { return this.Get(1); } set { this.Set(1, value); } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(this.Get(0), this.Get(1)); }
            set
            {
                this.Set(0, value.x);
                this.Set(1, value.y);
            }
        }
    }
}
