using System.IO;
using System.Linq;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Craft.OpenChest;
using MW2.UI.Mobile.Craft.StartChest;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The economy against the server stand-in (Mobile UI, guest login): chests, hero craft and gold for gems; what the game
	// shows follows the server's profile.
	public class EconomyOnlineTests
	{
		private static Host Start(Online online, StringWriter output)
		{
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			return host;
		}

		private static ProfileResponse ServerProfile(Host host)
		{
			ProfileResponse result = null;
			NetworkManager.GetProfile(x => result = new ProfileResponse { data = x.data });
			Assert.True(host.RunUntil(() => result != null, 10f));
			return result;
		}

		private class ProfileResponse
		{
			public MW2.ServerApi.ProfileResponseTO data;
		}

		// The new account's chest slot, from the rating tab: started from its screen, then opened at once for gems; its drop is in
		// the profile. The chest's view opens at a tap, the next tap shows the drop (its cards and gold), the next turns the
		// cards, and the last one goes back to the menu.
		[Fact]
		public void ChestStartedThenOpenedForGemsShowsItsDrop() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = Start(online, output);
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var slot = profile.chests.GetSlotChests().Single();
			var gold = profile.resources.gold;

			host.Execute("press NewNewsScreen ButtonComponent");
			host.Execute("press MainMenuScreen Rating/chests/Slot" + slot.slotId);
			Assert.NotNull(WindowSystem.FindOpened<StartChestScreen>());
			host.Execute("press StartChestScreen Tag5/ButtonComponent");
			Assert.True(host.RunUntil(() => slot.started, 5f), output.ToString());
			Assert.True(ServerProfile(host).data.chests.slots.Single().started);

			host.Execute("press MainMenuScreen Rating/chests/Slot" + slot.slotId);
			host.Execute("press StartChestScreen Tag6/CostButtonComponent");
			Assert.True(host.RunUntil(() => profile.chests.GetSlotChests().Length == 0, 5f), output.ToString());
			var server = ServerProfile(host).data;
			Assert.Empty(server.chests.slots);
			Assert.True(server.gold > gold);
			Assert.Equal(server.gold, profile.resources.gold);
			Assert.Equal(server.gems, profile.resources.gems);
			Assert.Equal(server.heroes.Single(x => x.clientId == 1).cards, profile.GetHeroItem(1).cards);

			var screen = WindowSystem.FindOpened<OpenChestScreen>();
			var cards = screen.GetComponentInChildren<MW2.UI.Mobile.Craft.OpenChest.Components.CardsComponent>();
			host.Type("touch down 960 540", "touch up 960 540");
			Assert.False(cards.list.IsVisible());
			host.Type("touch down 960 540", "touch up 960 540");
			Assert.True(cards.list.IsVisible());
			Assert.Equal(server.gold - gold, int.Parse(cards.gold.GetText()));
			Assert.True(cards.list.Count() > 0);
			host.Type("touch down 960 540", "touch up 960 540", "touch down 960 540", "touch up 960 540");
			Assert.Equal(WindowObjectState.Hidden, screen.GetState());
			Assert.IsType<MW2.UI.Mobile.MainMenu.MainMenuScreen>(WindowSystem.GetCurrentWindow());
			Assert.True(host.errors.Count == 0, string.Join("\n", host.errors));
		});

		// The new account's hero (level 1, two cards of each skill): crafted from its screen (the heroes tab) with enough cards; then it has
		// too few for the next level, the button is off and the server refuses the craft.
		[Fact]
		public void CraftWithEnoughCardsRaisesTheLevelAndWithTooFewIsRefused() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = Start(online, output);
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var hero = profile.GetHeroItem(1);
			Assert.Equal(1, hero.level);

			host.Execute("press MainMenuScreen Heroes/list/Item0");
			var screen = WindowSystem.FindOpened<MW2.UI.Mobile.Craft.Craft.CraftScreen>();
			Assert.Same(hero, screen.profileHero);
			Assert.True(screen.craftButton.IsInteractable());
			host.Execute("press CraftScreen CostButtonComponent");
			Assert.True(host.RunUntil(() => hero.level == 2, 5f), output.ToString());
			var server = ServerProfile(host).data;
			Assert.Equal(2, server.heroes.Single(x => x.clientId == 1).level);
			Assert.Equal(new[] { 0, 0, 0, 0 }, server.heroes.Single(x => x.clientId == 1).cards);
			Assert.Equal(server.gold, profile.resources.gold);
			Assert.False(screen.craftButton.IsInteractable());

			bool? result = null;
			HeroesManager.UpgradeHero(hero, x => result = x);
			Assert.True(host.RunUntil(() => result != null, 5f));
			Assert.False(result);
			Assert.Equal(2, ServerProfile(host).data.heroes.Single(x => x.clientId == 1).level);
		});

		// Gold for gems from the shop tab: the price in gems is taken and the gold given on the server, as the game shows.
		[Fact]
		public void GoldBoughtWithGemsInTheShop() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = Start(online, output);
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var before = ServerProfile(host).data;

			host.Execute("press MainMenuScreen Shop/goldForGems/Item0/button");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MW2.UI.Mobile.ShopConfirmation.ShopConfirmationScreen>() != null, 5f), output.ToString());
			host.Execute("press ShopConfirmationScreen Tag6/ButtonComponent");
			Assert.True(host.RunUntil(() => profile.resources.gold > before.gold, 5f), output.ToString());
			var after = ServerProfile(host).data;
			Assert.Equal(before.gold + 100, after.gold);
			Assert.Equal(before.gems - 10, after.gems);
			Assert.Equal(after.gold, profile.resources.gold);
			Assert.Equal(after.gems, profile.resources.gems);
		});
	}
}
