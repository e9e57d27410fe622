namespace MW2.UI.EditorTools.Components
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Marker of one spline point in the map editor. When editable, dragging it reports the drag
    /// delta (screen space) and the pointer id through onDrag.
    /// </summary>
    public class ControlPointComponent : WindowComponent, IDragHandler
    {
        public ImageComponent image;
        public TextComponent label;

        [NonSerialized]
        public bool editable;
        [NonSerialized]
        public int index;

        public Action<ControlPointComponent, Vector2, int> onDrag;

        public void SetColor(Color color)
        {
            this.image.SetColor(color);
        }

        public void SetText(string text)
        {
            this.label.SetText(text);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (this.editable == false || this.onDrag == null) return;
            this.onDrag(this, eventData.delta, eventData.pointerId);
        }
    }
}
