/*
 * Fires when any single enabled campaign group has at least 15 completions in the local profile,
 * counted with AIComplexity.Any. Counts from different groups are not summed, so 10 and 8 in two
 * groups does not count. historyItem is not read.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class Finish15LevelsInCampaign : AchievementHandlerBase {
        public Finish15LevelsInCampaign(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var campaign = SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign;
            var info = CampaignManager.GetCampaignMapInfoGroups();
            foreach (var campaignMapInfo in info) {
                if (campaignMapInfo.enabled == false) continue;
                var value = campaign.GetCompleteCount(campaignMapInfo, AIComplexity.Any);
                if (value >= 15) {
                    return true;
                }
            }
            return false;
        }
    }
}
