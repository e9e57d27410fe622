/*
 * Looks only at the first campaign group and picks its maps whose mapId lies in the inclusive
 * range 66661 to 66667. It fires once every one of them is completed in the local profile.
 */
using System.Linq;
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement
{
    public class FinishAllTutorials : AchievementHandlerBase {
        public FinishAllTutorials(AchievementInfo info) : base(info) {
        }

        private static bool CheckTutorialId(int id) {
            return id >= 66661 && id <= 66667;
        }
        
        public override bool CheckArrived(HistoryItem historyItem) {
            var campaign = SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign;
            var campaignInfos = CampaignManager.GetCampaignMapInfoGroups();
            // Indexing [0] requires at least one campaign group.
            var campaignMapInfo = campaignInfos[0];
            var tutorialPresent = campaignMapInfo.maps.Where(x=>CheckTutorialId(x.mapId));
            var mapItems = tutorialPresent.ToArray();
            // All would return true for an empty sequence, so a group with none of these maps must
            // return false here instead.
            if (mapItems.Any() == false) return false;
            var tutorialsAllPassed = mapItems.All(x => campaign.IsCompleted(x.map));
            return tutorialsAllPassed;
        }
    }
}
