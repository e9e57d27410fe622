/*
 * Shows its tutorial when the campaign map info window becomes active with the mission whose mapId
 * equals missionId. The base handling runs first, so showOnActive can also trigger it.
 */
using MW2.Database;

namespace UnityEngine.UI.Windows.Modules {
    public class CampaignMapInfoShown : TutorialModule {
        
        public int missionId;
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            MW2.UI.Mobile.Campaign.CampaignMapInfo.CampaignMapInfoScreen window = this.GetWindow<MW2.UI.Mobile.Campaign.CampaignMapInfo.CampaignMapInfoScreen>();
            MapBaseInfo mission = window.mapInfo;
            if (mission.mapId == this.missionId) {
                this.ShowTutorial();
            }
        }
    }
}
