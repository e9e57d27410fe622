/*
 * A window listing battle replays for the profile passed in before showing, or the best battles
 * when none is passed. Each show reloads the list. Choosing an entry marks it as server-stored and
 * opens the waiting screen with it.
 */
using MW2.Managers;
using MW2.Managers.Replays;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Mobile.Profile.Replays.Components;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.Replays
{
    public class ReplaysScreen : ReplaysScreenBase
    {
        private IProfile profile;
        private Components.ReplaysComponent replays;
        private ButtonComponent backButton;

        public ReplaysScreen() { }
        
        public void OnParametersPass(IProfile profile)
        {
            this.profile = profile;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(LayoutTag.Content, out this.backButton);
            this.backButton.SetCallback(() => this.events.backButtonBehaviour.Call());

            this.GetLayoutComponent(LayoutTag.Content, out this.replays);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Reloads every time the window begins showing, so the list is fetched again on each
            // return.
            this.SetInfo(this.profile);
        }

        public void SetInfo(IProfile profile)
        {
            this.replays.SetInfo(profile, this.DoShowReplay);
        }

        private void DoShowReplay(HistoryListTO.HistoryItem historyItem)
        {
            // Marks the entry as stored on the server before it reaches the waiting screen.
            historyItem.storageType = ReplayStorageBase.StorageType.Server;

            WindowSystem.Show<WaitingScreen>((x) =>
            {
                x.OnParametersPass(historyItem);
            });
        }
    }
}
