/*
 * Hides the owning window a set number of seconds after it finishes showing, instead of completing
 * a tutorial screen. A zero-to-zero tween serves as the timer and is cancelled when hiding begins.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;

namespace MW2.GameplayTutorial.Modules
{
    public class HideByTime : WindowModule
    {
        public float time = 2f;

        public HideByTime()
        {
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            TweenerGlobal.instance.removeTweens(this);
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            if (time > 0f)
            {
                // Clears any earlier timer, so showing again restarts the countdown.
                TweenerGlobal.instance.removeTweens(this);

                TweenerGlobal.instance.addTween(this, this.time, 0f, 0f).tag(this)
                    .onComplete(delegate
                    {
                        this.GetWindow().Hide();
                    });
            }
        }
    }
}
