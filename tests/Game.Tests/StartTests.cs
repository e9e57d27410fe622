using System.IO;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.UI.Consoles.MainConsole;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.NoInternet;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The start job: MainLoaderScreen, the offline guest login and the main window of each UI, and the database it reads.
	public class StartTests
	{
		[Fact]
		public void DesktopStartReachesTheMainConsole() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			Assert.NotNull(WindowSystem.FindOpened<MainConsoleScreen>());
			Assert.Equal(0, host.exceptionsBeforeMain);
			Assert.Contains("shown LoginScreen", output.ToString());
		});

		// A fresh Mobile start is sent into the first map (the tutorial). Three fingers together turn the touch multi-selection
		// on, and one finger's drag over both houses to the enemy sends from both. The won map leads on to the main menu.
		[Fact]
		public void AFreshAndroidStartPlaysTheFirstMapByTouchAndGoesOnToTheMainMenu() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("Android", output);
			Assert.True(host.RunUntil(() => Host.FindWindow("UnitsGoScreen") != null, 30f), output.ToString());
			Assert.Equal(66661, CampaignManager.GetMapInfo().mapId);
			Assert.False(host.mainReached);
			host.Type("wait 1", "touch down 600 450 0", "touch down 650 450 1", "touch down 700 450 2", "touch up 600 450 0", "touch up 650 450 1", "touch up 700 450 2");
			var first = GameStart.Point(0).GetValue();
			var second = GameStart.Point(1).GetValue();
			host.Type("touch down " + GameStart.At(0), "touch move " + GameStart.At(1), "touch move " + GameStart.At(2), "touch up " + GameStart.At(2), "wait 0.5");
			Assert.True(GameStart.Point(0).GetValue() < first && GameStart.Point(1).GetValue() < second);
			Assert.Contains("hidden UnitsGoScreen", output.ToString());
			host.Skip(10f);
			host.Type("await VictoryScreen 10", "press VictoryScreen continueButton");
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			Assert.True(CampaignManager.IsCompleted(CampaignManager.GetCampaignMapInfoById(1), MapsManager.instance.GetMap(66661)));
			Assert.Equal(0, host.exceptionsBeforeMain);
		});

		// Look-ups by type (a derived item found as its base type) and predicate; an item outside the version range or the
		// profile's test variant is left out.
		[Fact]
		public void DatabaseLookUpsFilterByTypePredicateVersionAndTestVariant() => Isolated.Run(() =>
		{
			var host = GameStart.Run("LinuxPlayer");
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			Assert.IsType<AIBishopComplexityInfo>(DatabaseManager.GetFilteredFirst<AIComplexityInfo>());
			Assert.Single(DatabaseManager.GetFiltered<HeroInfo>(x => x.clientId == 1));
			Assert.Empty(DatabaseManager.GetFiltered<HeroInfo>(x => x.clientId == 2));
			Assert.Null(DatabaseManager.GetFiltered<TipInfo>());

			var hero = DatabaseManager.GetFilteredFirst<HeroInfo>();
			hero.versionTo = new VersionCheck { enabled = true, version = new Version(2, 3, 0, "b") };
			Assert.Null(DatabaseManager.GetFilteredFirst<HeroInfo>());
			hero.versionTo = default;
			hero.testVariantCheck = true;
			var variant = MW2.Managers.SocialUtils.GetActive().GetLocalProfile().testVariant;
			hero.testVariant = (TestVariantMask)~(1 << ((int)variant - 1));
			Assert.Empty(DatabaseManager.GetFiltered<HeroInfo>());
			hero.testVariant = (TestVariantMask)(1 << ((int)variant - 1));
			Assert.Single(DatabaseManager.GetFiltered<HeroInfo>());
		});

		// Offline, a screen that needs the server is refused with the no-internet notice and the main console stays.
		[Fact]
		public void OnlineOnlyScreenOfflineShowsTheNoInternetNotice() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Execute("press MainConsoleScreen mpButton1");
			Assert.Contains("shown NoInternetScreen", output.ToString());
			host.Execute("wait 1.5");
			Assert.Null(WindowSystem.FindOpened<NoInternetScreen>());
			Assert.NotNull(WindowSystem.FindOpened<MainConsoleScreen>());
		});
	}
}
