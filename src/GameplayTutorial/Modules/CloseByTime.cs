/*
 * Completes the owning tutorial screen a set number of seconds after the window finishes showing.
 * A tween that runs from zero to zero acts only as a timer, and hiding cancels it.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;

namespace MW2.GameplayTutorial.Modules
{
    public class CloseByTime : WindowModule
    {
        public float time = 2f;

        public CloseByTime()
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

            // A time of zero or less schedules no automatic completion.
            if (time > 0f)
            {
                // Clears any earlier timer, so showing again restarts the countdown instead of
                // stacking a second one.
                TweenerGlobal.instance.removeTweens(this);

                TweenerGlobal.instance.addTween(this, this.time, 0f, 0f).tag(this)
                    .onComplete(delegate
                    {
                        this.GetWindow<UI.GameplayTutorial.TutorialScreenBase>().Complete();
                    });
            }
        }
    }
}
