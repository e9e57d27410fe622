/*
 * Completes the result step autoHideTime seconds after it finishes showing, using a coroutine. A
 * value of zero or less turns the timer off.
 */
using UnityEngine;
using System.Collections;

namespace MW2.UI.GameplayTutorial.Result
{
    public class ResultScreen : TutorialScreenBase
    {
        public float autoHideTime = 4f;

        public ResultScreen()
        {
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            if(this.autoHideTime > 0f)
            {
                this.StartCoroutine(HideByTime());
            }
        }

        private IEnumerator HideByTime()
        {
            yield return new WaitForSeconds(this.autoHideTime);
            this.Complete();
        }
    }
}
