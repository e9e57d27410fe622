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
			var host = online.Run("Android", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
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

		// The new account's chest slot: started from its screen, then opened at once for gems; its drop is in the profile.
		[Fact]
		public void ChestStartedThenOpenedForGemsGivesItsDrop() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = Start(online, output);
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var slot = profile.chests.GetSlotChests().Single();
			var gold = profile.resources.gold;

			ChestsManager.OpenChest(slot.slotId, result => { });
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<StartChestScreen>() != null, 5f), output.ToString());
			host.Execute("press StartChestScreen Tag5/ButtonComponent");
			Assert.True(host.RunUntil(() => slot.started, 5f), output.ToString());
			Assert.True(ServerProfile(host).data.chests.slots.Single().started);

			ChestsManager.OpenChest(slot.slotId, result => { });
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<StartChestScreen>() != null, 5f), output.ToString());
			host.Execute("press StartChestScreen Tag6/CostButtonComponent");
			Assert.True(host.RunUntil(() => profile.chests.GetSlotChests().Length == 0, 5f), output.ToString());
			Assert.NotNull(WindowSystem.FindOpened<OpenChestScreen>());
			Assert.True(host.errors.Count == 0, string.Join("\n", host.errors));
			var server = ServerProfile(host).data;
			Assert.Empty(server.chests.slots);
			Assert.True(server.gold > gold);
			Assert.Equal(server.gold, profile.resources.gold);
			Assert.Equal(server.gems, profile.resources.gems);
			Assert.Equal(server.heroes.Single(x => x.clientId == 1).cards, profile.GetHeroItem(1).cards);
		});
	}
}
