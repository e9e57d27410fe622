/*
 * Completes the step when the battle AI raises onShowNextTutorialPanel, listening between show
 * begin and hide end. Both subscribing and unsubscribing do nothing when no battle exists.
 */
using MW2.Gameplay;

namespace MW2.UI.GameplayTutorial.Tutorial7Event1
{
    public class Tutorial7Event1Screen : TutorialScreenBase
    {
        public Tutorial7Event1Screen()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            if (Battle.current == null)
            {
                return;
            }

            Battle.current.ai.onShowNextTutorialPanel.AddListener(this.OnEvent);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if (Battle.current == null)
            {
                return;
            }

            Battle.current.ai.onShowNextTutorialPanel.RemoveListener(this.OnEvent);
        }

        /// <summary>
        /// Completes on the first event received while listening, without checking any state.
        /// </summary>
        private void OnEvent()
        {
            this.Complete();
        }
    }
}
