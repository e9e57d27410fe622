/*
 * Fires when the local profile's campaign reports the first campaign group as completed. It reads
 * GetLocalProfile rather than the editable profile and needs at least one group.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class FinishEpisode1 : AchievementHandlerBase {
        public FinishEpisode1(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var campaign = SocialUtils.GetActive().GetLocalProfile().binData.campaign;
            var info = CampaignManager.GetCampaignMapInfoGroups();
            return campaign.IsCompleted(info[0]);
        }
    }
}
