/*
 * Sets up one floating tip. It fills the optional icon, value and signed delta texts, then anchors
 * the tip to a world view point through hudItem using the given cameras and offset.
 */
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Gameplay.HUD.Components
{
    public class TipItemComponent : WindowComponent
    {
        public WindowComponent content;
        public ImageComponent icon;
        public TextComponent value;
        public TextComponent delta;

        public HUDItem hudItem;

        public void SetInfo(Transform viewPoint, Camera uiCamera, Camera gameplayCamera, ResourceAuto icon, int currentValue, int delta, Vector3 offset, bool showDelta)
        {
            if (this.icon != null) this.icon.SetImage(icon);

            if (this.value != null)
            {

                this.value.SetValue(currentValue);
            }

            if (this.delta != null)
            {
                // A negative delta shows as a minus sign and its magnitude, so -5 becomes "-5" and
                // 3 becomes "+3". Zero gives "+0" but is hidden by the next line.
                this.delta.SetText(delta >= 0 ? $"+{delta}" : $"-{-delta}");
                this.delta.ShowHide(delta != 0 && showDelta == true);
            }

            this.hudItem.InitHUD(viewPoint, uiCamera, gameplayCamera, offset);
        }
    }
}
