/*
 * Groups campaign, awards, achievements and statistics sections; CopyWaitForSync takes another
 * instance of the same contract.
 */
using MW2.ServerApi;

namespace MW2.Managers.SocialPlatforms
{
	public interface IBinData
	{
		BinData.ICampaign            campaign { get; }
		BinData.IAwards              awards { get; }
		BinData.IAchievements        achievements { get; }
		BinData.ICollectedStatistics statistics { get; }
		void CopyWaitForSync(IBinData other);
	}
}
