/*
 * Extends ICancelHandler with a disabled-highlight sprite, color and trigger, automatic navigation
 * switches for each of the four directions, and a CancelEvent for cancel listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {

    public interface ICustomSelectable : ICancelHandler {
        Sprite disabledHighlightedSprite { get; set; }
        Color disabledHighlightedColor { get; set; }

        string disabledHighlightedTrigger { get; set; }

        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }

        event UnityAction CancelEvent;
    }
}
