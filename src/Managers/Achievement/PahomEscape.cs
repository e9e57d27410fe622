/*
 * Searches every campaign group for the map with mapId 11019 and fires when the local profile has
 * completed it. If no group holds that map, it returns false.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class PahomEscape : AchievementHandlerBase {
        public PahomEscape(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var checkTrue = true;
            var campaign = SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign;
            var info = CampaignManager.GetCampaignMapInfoGroups();
            foreach (var campaignMapInfo in info) {
                foreach (var mapItem in campaignMapInfo.maps) {
                    if (mapItem.mapId != 11019) continue;
                    // The first matching map decides the result; checkTrue is always true, so this
                    // returns IsCompleted itself.
                    return campaign.IsCompleted(mapItem.map) == checkTrue;
                }
            }
            return false;
        }
    }
}
