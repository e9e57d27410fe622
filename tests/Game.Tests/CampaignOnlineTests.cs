using System.IO;
using System.Linq;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.UI.Consoles.Campaign.CampaignMapInfo;
using MW2.UI.GameplayTutorial.MultiSelection;
using MW2.UI.Mobile.Campaign.Campaign;
using MW2.UI.Mobile.Craft.OpenChest;
using MW2.UI.Mobile.ShopCampaign;
using MW2.UI.Mobile.Tutorials.BeforeCampaignShopLock;
using MW2.UI.Social.Login;
using MW2.UI.Social.Login.Components;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Campaign results on the server stand-in: a won battle's reward (desktop, e-mail login), the season's chest and the skirmish
	// (Mobile UI, guest login).
	public class CampaignOnlineTests
	{
		private static MW2.ServerApi.ProfileResponseTO ServerProfile(Host host)
		{
			MW2.ServerApi.ProfileResponseTO result = null;
			NetworkManager.GetProfile(x => result = x.data);
			Assert.True(host.RunUntil(() => result != null, 10f));
			return result;
		}

		private static void Win(Host host, int mapId, AIComplexity complexity)
		{
			bool? online = null;
			CampaignManager.SetCompleted(CampaignManager.GetCampaignMapInfoById(1), MapsManager.instance.GetMap(mapId), complexity, x => online = x);
			Assert.True(host.RunUntil(() => online != null, 5f));
			Assert.True(online);
		}

		// Mobile: the campaign tab opens the group's map view, as the server's shop holds its product partly free (shown to the
		// player, unbought); a map starts its battle, where a finger dragged from an own point to another sends its units.
		[Fact]
		public void TheMobileCampaignTabOpensThePartlyFreeGroupAndItsBattleTakesTouch() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output);
			Assert.True(host.ToTheMainMenu(), output.ToString());
			host.Type("press NewNewsScreen ButtonComponent", "press MainMenuScreen Tab3/DefaultButtonComponent", "press MainMenuScreen Campaign/Group1", "await CampaignScreen 5");
			Assert.NotNull(WindowSystem.FindOpened<CampaignScreen>());
			host.Type("press CampaignScreen Map66661/button", "press CampaignMapInfoScreen actionButton", "await HUDScreen 20", "wait 0.5");
			var units = GameStart.Point(0).GetValue();
			host.Type("touch down " + GameStart.At(0), "touch move " + GameStart.At(1), "touch up " + GameStart.At(1), "wait 0.1");
			Assert.True(GameStart.Point(0).GetValue() < units - 5);
			Assert.Equal(MW2.Database.Input.InputSource.Touch, MW2.Gameplay.Modules.Input.JoystickInputModule.GetLastInputSource(0));
		});

		// Mobile: map 10003 (after 10002) is locked by the league rating (the game data's CampaignRateLock keys). A player below it
		// gets the campaign shop's lock notice and then the shop; declining the shop shows the map's skirmish point, whose battle
		// (its first tier: map 10001 at Easy) is played here against the skirmish bot. The won skirmish is recorded, and once it is
		// won at every tier the locked map opens.
		[Fact]
		public void AMapLockedByRatingOffersItsSkirmishAgainstABotAfterTheShopIsDeclined() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output);
			Assert.True(host.ToTheMainMenu(), output.ToString());
			foreach (var map in new[] { 66661, 10001, 10002 }) Win(host, map, AIComplexity.Easy);
			host.Type("press NewNewsScreen ButtonComponent", "press MainMenuScreen Tab3/DefaultButtonComponent", "press MainMenuScreen Campaign/Group1", "await CampaignScreen 5");
			var mark = output.ToString().Length;
			host.Execute("list");
			Assert.DoesNotContain("Points/Skirmish1004/button", output.ToString().Substring(mark));

			host.Execute("press CampaignScreen Map10003/button");
			Assert.NotNull(WindowSystem.FindOpened<BeforeCampaignShopLockScreen>());
			host.Execute("press BeforeCampaignShopLockScreen ButtonComponent");
			Assert.NotNull(WindowSystem.FindOpened<ShopCampaignScreen>());
			host.Type("press ShopCampaignScreen Tag0/ButtonComponent", "wait 0.5");
			Assert.Null(WindowSystem.FindOpened<ShopCampaignScreen>());
			Assert.Null(WindowSystem.FindOpened<CampaignMapInfoScreen>());
			mark = output.ToString().Length;
			host.Execute("list");
			Assert.Contains("Points/Skirmish1004/button", output.ToString().Substring(mark));

			host.Type("press CampaignScreen Skirmish1004/button", "await HUDScreen 20", "wait 0.5");
			Assert.Equal(Battle.Status.Started, Battle.current.status);
			var bot = MultiplayerManager.GetMatchingResult().connectedPlayers.Single(x => x.isBot);
			Assert.Equal("Skirmish Bot", bot.user.name);
			host.Type("click " + GameStart.At(0), "click " + GameStart.At(1) + " right");
			host.Skip(10f);
			host.Type("await EndMatchScreen 10", "press EndMatchScreen ContinueButton/ButtonComponent", "await CampaignScreen 10");
			Assert.Equal(1, ServerProfile(host).data.campaign.items.Single(x => x.mapIds.Contains(1004)).stars);
			Assert.True(CampaignManager.IsCompleted(CampaignManager.GetCampaignMapInfoById(1), MapsManager.instance.GetMap(1004), AIComplexity.Easy));

			Win(host, 1004, AIComplexity.Normal);
			host.Execute("press CampaignScreen Map10003/button");
			Assert.NotNull(WindowSystem.FindOpened<CampaignMapInfoScreen>());
		});

		// The campaign's first map (its tutorial) won in battle: the server pays its star in gold and keeps it.
		[Fact]
		public void AWonCampaignBattlePaysItsStars() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<LoginScreen>()?.GetComponentInChildren<LoginComponent>(false)?.IsVisible() == true, 30f), output.ToString());
			host.Type("type LoginScreen email player@example.com", "type LoginScreen password secret", "press LoginScreen loginButton");
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			var gold = ServerProfile(host).gold;

			host.StartCampaignMap("Map66661");
			Assert.NotNull(WindowSystem.FindOpened<MultiSelectionScreen>());
			host.Type("move 150 250", "down Mouse0", "move 180 370", "move 210 490", "up Mouse0", "wait 0.4");
			host.Type("click " + GameStart.At(0), "click " + GameStart.At(2) + " right");
			host.Skip(10f);
			host.Type("await VictoryScreen 10", "press VictoryScreen continueButton", "await CampaignMapScreen");
			var profile = ServerProfile(host);
			Assert.Equal(gold + 10, profile.gold);
			Assert.Equal(1, profile.data.campaign.items.Single(x => x.mapIds.Contains(66661)).stars);
		});

		// Maps won (as a battle's victory reports them) pay their new stars in gold once; the season's stars open its chest, which
		// is opened from the campaign and gives its drop.
		[Fact]
		public void TheSeasonsChestOpensWhenItsStarsAreWon() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output);
			Assert.True(host.ToTheMainMenu(), output.ToString());
			var gold = ServerProfile(host).gold;

			Win(host, 10001, AIComplexity.Normal);
			var profile = ServerProfile(host);
			Assert.Equal(gold + 2 * 10, profile.gold);
			Assert.Equal(2, profile.data.campaign.items.Single(x => x.mapIds.Contains(10001)).stars);
			Assert.Empty(profile.data.campaign.seasons.Single(x => x.id == 1).chests);
			Assert.True(CampaignManager.IsCompleted(CampaignManager.GetCampaignMapInfoById(1), MapsManager.instance.GetMap(10001), AIComplexity.Normal));

			Win(host, 10001, AIComplexity.Normal);
			Assert.Equal(gold + 2 * 10, ServerProfile(host).gold);
			Win(host, 10001, AIComplexity.Hard);
			profile = ServerProfile(host);
			Assert.Equal(gold + 3 * 10, profile.gold);
			var chest = profile.data.campaign.seasons.Single(x => x.id == 1).chests.Single();

			// The game takes the profile again (as after a purchase or a craft): the season's chest is in its campaign data.
			SocialUtils.GetActive().SetLocalProfile(profile);
			var local = SocialUtils.GetActive().GetLocalProfile();
			Assert.True(local.binData.campaign.GetSeason(1).HasChest(chest.id));
			bool? opened = null;
			ChestsManager.OpenChestCampaign(1, chest.id, ChestsManager.GetItem(chest.clientId), x => opened = x);
			Assert.True(host.RunUntil(() => opened != null, 5f));
			Assert.True(opened);
			Assert.NotNull(WindowSystem.FindOpened<OpenChestScreen>());
			Assert.False(local.binData.campaign.GetSeason(1).HasChest(chest.id));
			profile = ServerProfile(host);
			Assert.Empty(profile.data.campaign.seasons.Single(x => x.id == 1).chests);
			Assert.True(profile.gold > gold + 3 * 10);
			Assert.Equal(profile.gold, local.resources.gold);
		});
	}
}
