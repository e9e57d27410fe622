using System.Linq;
using MW2.Database;
using MW2.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Local progress and achievements: the campaign battles won by the shared profile (GameStart.AfterFirstMaps) wrote the
	// player's local data as they ended (the maps won, the achievement of a win with one point: map 10001 is won by taking the
	// enemy's only point from a single point); it is in PlayerPrefs and read back at the next start, in the other UI too.
	public class ProgressTests
	{
		[Fact]
		public void TheCampaignProgressAndAnAchievementWonInBattleAreKeptAfterARestart() => Isolated.Run(GameStart.AfterFirstMaps(), () =>
		{
			var host = GameStart.Run("Android", null, GameStart.Data);
			Assert.True(host.ToTheMainMenu());
			Assert.NotEmpty(PlayerPrefs.GetString("LocalProfile.BinData", string.Empty));
			var profile = SocialUtils.GetActive().GetLocalProfile();
			Assert.Equal(new[] { (int)AchievementManager.AchievementType.WinWithOnePoint }, profile.binData.achievements.GetItems().Select(x => x.id));
			var group = CampaignManager.GetCampaignMapInfoById(1);
			Assert.True(CampaignManager.IsCompleted(group, MapsManager.instance.GetMap(66661), AIComplexity.Any));
			Assert.True(CampaignManager.IsCompleted(group, MapsManager.instance.GetMap(10001), AIComplexity.Any));
			Assert.Equal(2, profile.binData.campaign.GetStarsCurrentCount());
		});
	}
}
