using MW2.Managers.Multiplayer;
using MW2.UI.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.BattlePreparing.Waiting.Components
{
    /// <summary>
    /// One matched player while waiting: who it is, a loader while matching and the loading
    /// progress once the battle loads.
    /// </summary>
    public class PlayersListItemComponent : WindowComponent
    {
        public UserInfoComponent userInfo;
        public WindowComponent loader;
        public ProgressComponent progress;

        public void SetInfo(MultiplayerManager.Matching.Result.PlayerConnectionInfo info)
        {
            this.userInfo.SetInfo(info);
            this.loader.ShowHide(info == null);
            this.progress.SetValue(0f);
            this.progress.Hide();
        }

        public UserInfoComponent GetUserInfo()
        {
            return this.userInfo;
        }

        public void HideLoader()
        {
            this.loader.Hide();
        }

        public void ShowProgress()
        {
            this.progress.Show();
        }

        public void SetProgress(float value)
        {
            this.progress.SetValue(value);
        }
    }
}
