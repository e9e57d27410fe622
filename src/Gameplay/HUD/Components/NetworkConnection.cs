/*
 * Pulses a canvas group's alpha with an endless tween while the component is shown, and removes
 * that tween when hiding ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;

namespace MW2.Gameplay.HUD.Components
{
    public class NetworkConnection : WindowComponent
    {
        public CanvasGroup canvasGroup;

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Clearing tweens tagged with this first keeps repeated shows from stacking several
            // endless tweens on one canvas group.
            TweenerGlobal.instance.removeTweens(this);

            TweenerGlobal.instance.addTween(canvasGroup, 0.5f, 0.0f, 1.0f).
                tag(this).
                ease(ME.Ease.InElastic).
                reflect().
                repeat().
                onUpdate((obj, value) => {

                    if (obj != null) obj.alpha = value;

                    return;
                });
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            TweenerGlobal.instance.removeTweens(this);
        }
    }
}
