namespace MW2.UI.GameplayTutorial
{
    using MW2.Managers;

    /// <summary>
    /// One step of a campaign map's tutorial. The step waits for its battle event and calls
    /// Complete, which hands over to the campaign manager: it hides this window and shows the
    /// map's next tutorial window. Outside a campaign the window just closes.
    /// </summary>
    public class TutorialScreenBase : GameplayTutorialContainer
    {
        private bool completed;

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.completed = false;
        }

        /// <summary>
        /// Ends the step; later calls during the same show do nothing.
        /// </summary>
        public void Complete()
        {
            if (this.completed == true) return;
            this.completed = true;

            if (CampaignManager.IsActive() == true)
            {
                CampaignManager.PlayNext();
            }
            else
            {
                this.Hide();
            }
        }
    }
}
