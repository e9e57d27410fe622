/*
 * Fires when any enabled campaign group has all of its available stars, comparing the profile's
 * season stars with that group's maximum; historyItem is not read.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class CollectMaxStarsInCampaign : AchievementHandlerBase {
        public CollectMaxStarsInCampaign(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var campaign = SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign;
            var info = CampaignManager.GetCampaignMapInfoGroups();
            foreach (var campaignMapInfo in info) {
                if (campaignMapInfo.enabled == false) continue;
                var stars = campaign.GetSeasonStars(campaignMapInfo);
                var maxStars = campaign.GetStarsMaxCount(campaignMapInfo);
                // Groups with a maximum of 0 are skipped; otherwise 0 stars >= 0 would fire the
                // achievement for a group with no stars to earn.
                if (maxStars == 0) continue;
                if (stars >= maxStars) return true;
            }
            return false;
        }
    }
}
