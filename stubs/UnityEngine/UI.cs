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
        [SerializeField] internal bool m_RaycastTarget = true;

        public virtual Color color { get { return this.m_Color; } set { this.m_Color = value; } }
        public virtual Material material { get { return this.m_Material; } set { this.m_Material = value; } }
        public virtual bool raycastTarget { get { return this.m_RaycastTarget; } set { this.m_RaycastTarget = value; } }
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

    public class RawImage : MaskableGraphic
    {
        [SerializeField] internal Texture m_Texture;
        [SerializeField] internal Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return this.m_Texture; } set { this.m_Texture = value; } }
        public Rect uvRect { get { return this.m_UVRect; } set { this.m_UVRect = value; } }
    }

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
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return this.m_OnClick; } set { this.m_OnClick = value; } }
    }

    public class ButtonExtended : Button { }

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

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] internal RectTransform m_Content;

        public RectTransform content { get { return this.m_Content; } set { this.m_Content = value; } }
    }
}
