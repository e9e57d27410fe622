using System.IO;
using MW2.Database;
using MW2.Managers;
using MW2.UI.Consoles.Campaign.CampaignMap;
using MW2.UI.GameplayTutorial.MultiSelection;
using MW2.UI.GameplayTutorial.Result;
using MW2.UI.Mobile.Campaign.Victory;
using UnityEngine;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The campaign: its map view opens the tutorial first, a won map opens the next one and keeps its stars; the tutorial shows
	// its windows in order.
	public class CampaignTests
	{
		// Played here (this class runs first), and kept for every test that starts later in the campaign (GameStart.AfterFirstMaps).
		[Fact]
		public void TheTutorialAndTheFirstMapAreWonInTurnAndOpenTheNextMaps()
		{
			GameStart.PlayFirstMaps();
		}

		internal static void WinTheTutorialAndTheFirstMap()
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Type("press MainConsoleScreen campaignButton", "press CampaignEpisodeSelectionScreen Item0", "list");
			Assert.Contains("Points/Map66661/button", output.ToString());
			Assert.DoesNotContain("Points/Map10001/button", output.ToString());

			// The tutorial: its windows in the order its module lists them for this platform and input.
			host.StartCampaignMap("Map66661");
			Assert.NotNull(WindowSystem.FindOpened<MultiSelectionScreen>());
			Assert.Null(WindowSystem.FindOpened<ResultScreen>());
			host.Type("move 150 250", "down Mouse0", "move 180 370", "move 210 490", "up Mouse0", "wait 0.4");
			Assert.Null(WindowSystem.FindOpened<MultiSelectionScreen>());
			Assert.NotNull(WindowSystem.FindOpened<ResultScreen>());
			host.Type("click " + GameStart.At(0), "click " + GameStart.At(2) + " right");
			host.Skip(10f);
			host.Type("await VictoryScreen 10", "press VictoryScreen continueButton",
				"await CampaignMapScreen");
			var mark = output.ToString().Length;
			host.Execute("list");
			Assert.Contains("Points/Map10001/button\n", output.ToString().Substring(mark));
			Assert.DoesNotContain("Points/Map10002/button", output.ToString().Substring(mark));
			Assert.Contains("StarsComponent \"1/22\"", output.ToString().Substring(mark));

			host.StartCampaignMap("Map10001");
			host.Type("click " + GameStart.At(0), "click " + GameStart.At(1) + " right");
			host.Skip(10f);
			host.Execute("await VictoryScreen 10");
			Assert.NotNull(WindowSystem.FindOpened<VictoryScreen>());
			host.Type("press VictoryScreen continueButton", "await CampaignMapScreen");
			mark = output.ToString().Length;
			host.Execute("list");
			Assert.Contains("Points/Map10002/button\n", output.ToString().Substring(mark));
			Assert.Contains("StarsComponent \"2/22\"", output.ToString().Substring(mark));
			var group = CampaignManager.GetCampaignMapInfoById(1);
			Assert.True(CampaignManager.IsCompleted(group, MapsManager.instance.GetMap(10001), AIComplexity.Any));
			Assert.False(CampaignManager.IsCompleted(group, MapsManager.instance.GetMap(10002), AIComplexity.Any));
			Assert.Equal(0, host.exceptionsBeforeMain);
			Headless.ApplicationQuit();
		}
	}
}
