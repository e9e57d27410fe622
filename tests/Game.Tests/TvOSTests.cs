using System.IO;
using MW2.UI.Mobile.Campaign.Campaign;
using MW2.UI.TvOS.Main;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The tvOS menu: its start reaches MainScreen, and single play lists the campaign group (the grid's prefab) and opens its map.
	public class TvOSTests
	{
		[Fact]
		public void TvOSStartReachesMainScreenAndSinglePlayOpensTheCampaignMap() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("tvOS", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			Assert.NotNull(WindowSystem.FindOpened<MainScreen>());
			Assert.Equal(0, host.exceptionsBeforeMain);
			host.Type("press MainScreen Tag0/ButtonComponent", "press CampaignGridScreen Item0", "list");
			Assert.NotNull(WindowSystem.FindOpened<CampaignScreen>());
			Assert.Contains("Points/Map66661/button", output.ToString());
		});

		// Online (the e-mail login), a campaign battle left from the pause menu comes back to the platform's default window,
		// MainScreen, which registers itself as that default when shown.
		[Fact]
		public void ACampaignBattleLeftFromThePauseMenuComesBackToMainScreen() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = MatchOnlineTests.Login(online, output, "tv@example.com", "tvOS");
			host.Type("press MainScreen Tag0/ButtonComponent", "press CampaignGridScreen Item0", "press CampaignScreen Map66661/button",
				"press CampaignMapInfoScreen actionButton", "await HUDScreen 30", "background", "foreground", "press PopupMenuScreen quitButton");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainScreen>() != null, 20f), output.ToString());
		});
	}
}
