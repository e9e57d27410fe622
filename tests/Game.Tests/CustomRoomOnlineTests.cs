using System.IO;
using System.Linq;
using MW2.Gameplay;
using MW2.Managers;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Custom rooms on the game server stand-in (desktop UI, e-mail login).
	public class CustomRoomOnlineTests
	{
		// The host makes a room from the local game screen, puts a bot in the second seat and gets ready (the server keeps the room
		// and its seats); everyone in it being on this machine, the battle is played here, against the bot.
		[Fact]
		public void ACustomRoomWithABotIsStarted() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = MatchOnlineTests.Login(online, output, "host@example.com");
			host.Type("press MainConsoleScreen localButton2Players", "press LocalMultiplayerMainScreen RepeatButtonComponent");
			Assert.True(host.RunUntil(() => CustomGameManager.GetRoom()?.matchingResult?.roomId > 0 && CustomGameManager.GetRoom().GetSlot(0).userInfo != null, 10f), output.ToString());
			var room = CustomGameManager.GetRoom();
			Assert.Equal(SocialUtils.GetActive().GetLocalProfile().serverUserId, room.GetSlot(0).userInfo.id);

			host.Type("press LocalMultiplayerMainScreen slots/Item1", "await SlotInviteScreen 5", "wait 0.2", "press SlotInviteScreen Item2/botButton");
			Assert.True(host.RunUntil(() => room.GetSlot(1).userInfo?.name == "Easy Bot", 5f), output.ToString());
			host.Type("press LocalMultiplayerMainScreen goBattle/ButtonComponent", "await LocalMultiplayerHeroSelectionScreen 5", "press LocalMultiplayerHeroSelectionScreen actionButton");
			Assert.True(host.RunUntil(() => Battle.current != null && Battle.current.status == Battle.Status.Started, 20f), output.ToString());

			var bot = Battle.current.players.players.Single(x => x.isBot);
			Assert.Equal("Easy Bot", bot.userInfo.name);
			Assert.Equal(SocialUtils.GetActive().GetLocalProfile().serverUserId, Battle.current.players.firstLocalPlayer.userInfo.id);
		});

		// A friend invited to a room (the host's game is a peer process): this game's player is added as a friend from the peer's
		// friends screen and accepts from its notifications popup; the peer makes a room and invites it from the slot's friends
		// screen; the chat's game request, accepted in the popup, seats this player in the room; both ready and the battle starts in both.
		[Fact]
		public void AFriendInvitedToARoomPlaysTheBattle() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			using var peer = new Peer(online);
			peer.Login("host@example.com");
			var output = new StringWriter();
			var host = MatchOnlineTests.Login(online, output, "friend@example.com");
			InvitedByAFriend(host, output, peer);

			foreach (var lines in new[] { peer.Type, (System.Action<string[]>)host.Type })
			{
				lines(new[] { "press LocalMultiplayerMainScreen goBattle/ButtonComponent", "await LocalMultiplayerHeroSelectionScreen 5", "press LocalMultiplayerHeroSelectionScreen actionButton" });
			}
			Assert.True(host.RunUntil(() => Battle.current != null && Battle.current.status == Battle.Status.Started, 30f), output + "\npeer:\n" + peer.Output);
			Assert.True(Battle.current.matchingParameters.real);
			Assert.True(host.RunUntil(() => peer.Printed("Battle / Started / Multiplayer: True"), 10f), peer.Output);
		});

		// On Android the accepted invitation opens the room's popup over the platform's default window, the main menu (it
		// registers itself as that default when shown); the back key leaves the room, and the main menu stays shown.
		[Fact]
		public void AnAndroidFriendLeavesTheRoomItWasInvitedToForTheMainMenu() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			using var peer = new Peer(online);
			peer.Login("host@example.com");
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			InvitedByAFriend(host, output, peer);
			Assert.NotNull(GameStart.Shown<MW2.UI.Mobile.Multiplayer.CustomPopup.CustomPopupScreen>());

			host.Type("key Escape");
			Assert.True(host.RunUntil(() => GameStart.Shown<MW2.UI.Mobile.Multiplayer.CustomPopup.CustomPopupScreen>() == null, 5f), output.ToString());
			Assert.NotNull(GameStart.Shown<MW2.UI.Mobile.MainMenu.MainMenuScreen>());
		});

		// The peer adds this game's player as a friend, makes a room and invites it; this game accepts both in its popup and sits
		// in the room.
		private static void InvitedByAFriend(Host host, StringWriter output, Peer peer)
		{
			Assert.True(host.RunUntil(() => peer.Printed("shown MainConsoleScreen"), 30f), peer.Output);
			peer.Type("press MainConsoleScreen profileButton", "press ProfileScreen friendsButtonLinker/ButtonComponent", "type FriendsScreen inputField Player",
				"press FriendsScreen searchButtonLinker/ButtonComponent", "wait 1", "press FriendsScreen FriendsView(Clone)/Item1", "wait 1",
				"press ProfileScreen addFriendButtonLinker/ButtonComponent", "wait 0.5", "press ProfileScreen backButton", "press FriendsScreen backButton");
			Accept<MW2.Managers.Notifications.INotificationFriendRequest>(host, output, peer);
			Assert.True(host.RunUntil(() => Pending<MW2.Managers.Notifications.INotificationFriendRequest>() == false, 5f), output.ToString());

			peer.Type("press MainConsoleScreen localButton2Players", "press LocalMultiplayerMainScreen RepeatButtonComponent", "wait 2",
				"press LocalMultiplayerMainScreen slots/Item1", "await SlotInviteScreen 5", "wait 0.2", "press SlotInviteScreen Item0/inviteFriend", "wait 1",
				"press FriendsScreen friends/Item3");
			Accept<MW2.Managers.Notifications.INotificationGameRequest>(host, output, peer);
			Assert.True(host.RunUntil(() => CustomGameManager.GetRoom()?.GetSlot(1).userInfo?.id == SocialUtils.GetActive().GetLocalProfile().serverUserId, 10f), output.ToString());
		}

		// The notification of that kind arrives and its row in the notifications popup is accepted.
		private static void Accept<T>(Host host, StringWriter output, Peer peer)
		{
			Assert.True(host.RunUntil(() => GameStart.Shown<MW2.UI.Menu.NotificationsPopup.NotificationsPopupScreen>()?.GetComponentsInChildren<MW2.UI.Menu.NotificationsPopup.Components.NotificationsCellComponent>(false)
				.Any(x => x.IsVisible()) == true && Pending<T>(), 20f), output + "\npeer:\n" + peer.Output);
			host.Type("press NotificationsPopupScreen yesButtonLinker/ButtonComponent");
		}

		private static bool Pending<T>()
		{
			var found = false;
			MW2.Managers.NotificationsManager.GetList(list => found = list.Any(x => x is T), null);
			return found;
		}

		// A second local player: a pad plugged in for Rewired player 2 (the controller the second seat's invite names), the local
		// player entry and the pad's A button seat it (the server seats it as this client's guest, readied as a local player); the
		// host readies after its mouse is the last input, and the battle is played here with both as local players.
		[Fact]
		public void ASecondLocalPlayerJoinsByPad() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = MatchOnlineTests.Login(online, output, "host@example.com");
			host.Type("press MainConsoleScreen localButton2Players", "press LocalMultiplayerMainScreen RepeatButtonComponent");
			Assert.True(host.RunUntil(() => CustomGameManager.GetRoom()?.GetSlot(0).userInfo != null, 10f), output.ToString());
			var room = CustomGameManager.GetRoom();

			host.Type("pad 2 connect", "press LocalMultiplayerMainScreen slots/Item1", "await SlotInviteScreen 5",
				"press SlotInviteScreen Item1/inviteLocalPlayer", "await AddLocalPlayerScreen 5", "pad 2 press BottomRow1");
			Assert.True(host.RunUntil(() => room.GetSlot(1).userInfo != null && room.GetSlot(1).isReady == true, 5f), output.ToString());
			Assert.True(room.GetSlot(1).userInfo.id < 0);
			host.Type("key Escape", "click 5 5", "press LocalMultiplayerMainScreen goBattle/ButtonComponent",
				"await LocalMultiplayerHeroSelectionScreen 5", "press LocalMultiplayerHeroSelectionScreen actionButton");
			Assert.True(host.RunUntil(() => Battle.current != null && Battle.current.status == Battle.Status.Started, 20f), output.ToString());
			Assert.Equal(new[] { SocialUtils.GetActive().GetLocalProfile().serverUserId, room.GetSlot(1).userInfo.id },
				Battle.current.players.localPlayers.Select(x => x.userInfo.id).OrderByDescending(x => x));
		});
	}
}
