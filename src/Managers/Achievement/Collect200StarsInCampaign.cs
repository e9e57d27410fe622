/*
 * Fires when any single enabled campaign group reaches at least 200 season stars in the local
 * profile. Stars from different groups are not added together, so 150 and 120 in two groups does
 * not count. historyItem is not read.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class Collect200StarsInCampaign : AchievementHandlerBase {
        public Collect200StarsInCampaign(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var campaign = SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign;
            var info = CampaignManager.GetCampaignMapInfoGroups();
            foreach (var campaignMapInfo in info) {
                if (campaignMapInfo.enabled == false) continue;
                var stars = campaign.GetSeasonStars(campaignMapInfo);
                if (stars >= 200) return true;
            }
            return false;
        }
    }
}
