/*
 * Completes the step when input reports a percent equal to the expected value. That value defaults
 * to 0.25 and can be set through OnParametersPass. Listening lasts only from show begin to hide
 * end.
 */
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.UI.GameplayTutorial.PercentChooser
{
    public class PercentChooserScreen : TutorialScreenBase
    {
        float percent = 0.25f;

        public PercentChooserScreen()
        {
        }

        public void OnParametersPass(float percent = 0.25f)
        {
            this.percent = percent;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            Battle.current.input.onPercentChanged.AddListener(OnPercentChanged);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if(Battle.current != null)
            {
                Battle.current.input.onPercentChanged.RemoveListener(OnPercentChanged);
            }
        }

        private void OnPercentChanged(Player actor, float value)
        {
            // An exact float comparison: an expected 0.5 matches only a reported 0.5, not a nearby
            // value.
            if(this.percent == value)
            {
                this.Complete();
            }
        }
    }
}
