/*
 * Level-up screen that shows the new level, its rewards and the unlocked maps. The profile and
 * award come in through OnParametersPass, which must run before showing because OnShowBegin passes
 * them straight to the three components. OnInit looks those components up and binds the back
 * button to the window's back behaviour.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.NewLevel.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.NewLevel
{
    public class NewLevelScreen : NewLevelScreenBase
    {
        private LevelComponent levelComponent;
        private MapsComponent mapsComponent;
        private RewardComponent rewardComponent;
        private ButtonComponent backButton;

        private ILocalProfile userInfo;
        private AwardInfo awardInfo;

        public void OnParametersPass(ILocalProfile userInfo, AwardInfo awardInfo)
        {
            this.userInfo = userInfo;
            this.awardInfo = awardInfo;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.levelComponent);
            this.GetLayoutComponent(out this.rewardComponent);
            this.GetLayoutComponent(out this.mapsComponent);

            this.GetLayoutComponent(out this.backButton);
            this.backButton.SetCallback(this.events.backButtonBehaviour.Call);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.UpdateAll();
        }

        /// <summary>
        /// All three components get the same profile and award pair, and calling this again
        /// refreshes them.
        /// </summary>
        public void UpdateAll()
        {
            this.levelComponent.SetInfo(this.userInfo, this.awardInfo);
            this.rewardComponent.SetInfo(this.userInfo, this.awardInfo);
            this.mapsComponent.SetInfo(this.userInfo, this.awardInfo);
        }
    }
}
