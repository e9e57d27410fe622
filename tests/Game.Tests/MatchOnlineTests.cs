using System.IO;
using System.Linq;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.Multiplayer.EndMatch;
using MW2.UI.Social.Login;
using MW2.UI.Social.Login.Components;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Matches on the game server stand-in between this game and another one (a peer: the host program in its own process), both
	// on the desktop UI with their own e-mail accounts: rating matching, the battle relayed between them, its end.
	public class MatchOnlineTests
	{
		// This game logged in by e-mail, up to the main console (tvOS: its main screen).
		public static Host Login(Online online, StringWriter output, string email, string platform = "LinuxPlayer")
		{
			var host = online.Run(platform, output);
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<LoginScreen>()?.GetComponentInChildren<LoginComponent>(false)?.IsVisible() == true, 30f), output.ToString());
			host.Type("type LoginScreen email " + email, "type LoginScreen password secret", "press LoginScreen loginButton");
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			return host;
		}

		// Both players ask for a rating match from the multiplayer screen; the server puts them in one battle, which starts.
		public static void StartRatingMatch(Host host, Peer peer, StringWriter output)
		{
			peer.Type("press MainConsoleScreen mpButton2", "press MultiplayerHeroSelectionScreen actionButton");
			host.Type("press MainConsoleScreen mpButton2", "press MultiplayerHeroSelectionScreen actionButton");
			Assert.True(host.RunUntil(() => Battle.current != null && Battle.current.status == Battle.Status.Started, 40f), output + "\npeer:\n" + peer.Output);
			Assert.True(Battle.current.parameters.common.isMultiplayer);
		}

		public static T Answer<T>(Host host, System.Action<System.Action<ResponseData<T>>> call) where T : ModelTO
		{
			ResponseData<T> answer = null;
			call(x => answer = x);
			Assert.True(host.RunUntil(() => answer != null, 10f));
			Assert.False(answer.WithError());
			return answer.data;
		}

		// This Android player asks for a rating match from the rating tab (past the first-match warning and, its hero's charges
		// spent as its skill used in real matches spends them, the recharge screen's skip), the desktop peer from its multiplayer screen; the peer gives up (its surrender
		// key): the server tells this player it has won; both report the end, and the server's merged result comes back: the win,
		// the rating taken from the loser, the match in both histories, a chest in a free slot, which the tab shows and opens.
		[Fact]
		public void ARatingMatchFromTheAndroidRatingTabToItsEndAndItsChestOpened() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			using var peer = new Peer(online);
			peer.Login("peer@example.com");
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			var me = SocialUtils.GetActive().GetLocalProfile().serverUserId;
			var before = Answer<ProfileResponseTO>(host, NetworkManager.GetProfile);
			var charges = SocialUtils.GetActive().GetLocalProfile().GetHeroItem().charges;
			charges.sec = charges.secMax;

			peer.Type("press MainConsoleScreen mpButton2", "press MultiplayerHeroSelectionScreen actionButton");
			host.Type("press MainMenuScreen goBattleButtonLinker/ButtonComponent", "press RequestPopupScreen BUTTON_2/ButtonComponent",
				"press RechargeVariantsScreen skipButton");
			Assert.True(host.RunUntil(() => Battle.current != null && Battle.current.status == Battle.Status.Started, 40f), output + "\npeer:\n" + peer.Output);
			Assert.True(Battle.current.parameters.common.isMultiplayer);

			peer.Type("key F10");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<EndMatchScreen>() != null, 20f), output + "\npeer:\n" + peer.Output);
			Assert.Equal(Battle.Results.LocalStatus.Victory, Battle.current.results.localStatus);
			Assert.True(host.RunUntil(() => peer.Printed("shown EndMatchScreen"), 10f), peer.Output);
			// The winner's screen shows the players with the rating change and the chest won (the defeat hint alone is hidden).
			host.Type("list");
			Assert.Contains("players/ffa/Item0/ratingDelta \"+16\"", output.ToString());
			Assert.Contains("chest/caption \"Chest|1\"", output.ToString());
			Assert.DoesNotContain("hint/text", output.ToString());

			var match = Answer<HistoryListTO>(host, x => NetworkManager.GetBattlesHistory(me, x)).list.Single();
			Assert.Equal(20001, match.mapId);
			var mine = match.players.Single(x => x.userInfo.userId == me);
			var theirs = match.players.Single(x => x.userInfo.userId != me);
			Assert.True(mine.win);
			Assert.False(theirs.win);
			Assert.Equal(16, mine.score);
			Assert.Equal(16, mine.scoreTotal);
			Assert.Equal(0, theirs.scoreTotal);
			Assert.Equal(match.matchId, Answer<HistoryListTO>(host, x => NetworkManager.GetBattlesHistory(theirs.userInfo.userId, x)).list.Single().matchId);
			var profile = Answer<ProfileResponseTO>(host, NetworkManager.GetProfile);
			Assert.Equal(16, profile.leagueRating);
			var won = profile.chests.slots.Single(x => before.chests.slots.All(y => y.slotId != x.slotId));

			// Back in the menu, the rating tab's league board shows the new ratings (the winner first), and the won chest is in
			// its slot: opened there for gems before its time.
			host.Type("press EndMatchScreen ContinueButton/ButtonComponent", "await MainMenuScreen", "press MainMenuScreen Rating/leagueInfo", "await LeaguesScreen");
			string[] rows = null;
			Assert.True(host.RunUntil(() => (rows = WindowSystem.FindOpened<MW2.UI.Mobile.Common.Leagues.LeaguesScreen>().GetComponentsInChildren<MW2.Menu.Components.Leagues.LeaderboardCellComponent>(false)
				.Where(x => x.name.StartsWith("Item") && x.containerContent.IsVisible()).Select(x => x.username.GetText() + " " + x.score.GetText()).ToArray()).Length == 2, 5f), output.ToString());
			Assert.Equal(new[] { mine.userInfo.name + " 16", theirs.userInfo.name + " 0" }, rows);
			host.Type("press MainMenuScreen Rating/chests/Slot" + won.slotId, "press StartChestScreen Tag6/CostButtonComponent", "await OpenChestScreen");
			var after = Answer<ProfileResponseTO>(host, NetworkManager.GetProfile);
			Assert.DoesNotContain(after.chests.slots, x => x.slotId == won.slotId);
			Assert.True(after.gold > profile.gold);
			Assert.True(after.gems < profile.gems);
			Assert.True(host.RunUntil(() => SocialUtils.GetActive().GetLocalProfile().resources.gems == after.gems, 5f));
		});

		// The match played, it is in this player's history of replays: played from there, the replay runs the battle again from the
		// server's log of both players' packages, to its end.
		[Fact]
		public void TheReplayOfAFinishedMatchPlaysToItsEnd() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			using var peer = new Peer(online);
			peer.Login("peer@example.com");
			var output = new StringWriter();
			var host = Login(online, output, "me@example.com");
			StartRatingMatch(host, peer, output);
			var color = Battle.current.players.firstLocalPlayer.info.color;
			host.Type("click " + GameStart.At(0), "click " + GameStart.At(2) + " right");
			Assert.True(host.RunUntil(() => GameStart.Point(2).GetOwner().info.color == color, 10f));
			peer.Type("key F10");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<EndMatchScreen>() != null, 20f), output.ToString());
			host.Type("press EndMatchScreen ContinueButton/ButtonComponent", "await MainConsoleScreen");

			host.Type("press MainConsoleScreen profileButton", "press ProfileScreen matchesHistoryButtonLinker/ButtonComponent", "wait 0.5");
			host.Type("press ReplaysScreen Item0/button", "await HUDScreen", "wait 1");
			var replay = Battle.current;
			Assert.True(replay.HasMode(Battle.Mode.Replay));
			// It waits paused at its start until Play.
			Assert.Equal(Battle.Status.Paused, replay.status);
			Assert.InRange(replay.GetTick(), 0, 5);

			// Played, paused (the battle holds), sought to the middle, played to its end: the moves of the match are done again.
			host.Type("press HUDScreen Replay/playButton");
			Assert.True(host.RunUntil(() => replay.status == Battle.Status.Started && replay.GetTick() > 10, 5f));
			host.Type("press HUDScreen Replay/pauseButton", "wait 0.1");
			var paused = replay.GetTick();
			host.Type("wait 0.5");
			Assert.Equal(Battle.Status.Paused, replay.status);
			Assert.Equal(paused, replay.GetTick());
			var end = replay.network.GetMaxReplayTick();
			host.Type("slide HUDScreen Replay/slider 0.5", "wait 0.3");
			Assert.InRange(replay.GetTick(), end / 2 - 10, end / 2 + 10);
			host.Type("press HUDScreen Replay/playButton");
			Assert.True(host.RunUntil(() => GameStart.Point(2).GetOwner().info.color == color, 10f));
			// At its end the replay stops by itself (its HUD pauses it) and shows its last board, each point's label its count.
			Assert.True(host.RunUntil(() => replay.status == Battle.Status.Paused, 10f), replay.GetTick() + " of " + end);
			host.Type("wait 0.3");
			Assert.InRange(replay.GetTick(), end - 15, end);
			Assert.Equal(color, GameStart.Point(2).GetOwner().info.color);
			Assert.All(replay.gameplay.points, x => Assert.Equal(((int)x.GetValue()).ToString(), x.viewController.hud.text.GetText()));
		});

		// This game loses its connection mid-battle (the game's own network failure path) while the peer moves: it connects again,
		// rejoins its room and gets the packages it missed; its battle runs them again from the start and goes on.
		[Fact]
		public void AReconnectMidBattleCatchesUp() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			using var peer = new Peer(online);
			peer.Login("peer@example.com");
			var output = new StringWriter();
			var host = Login(online, output, "me@example.com");
			StartRatingMatch(host, peer, output);
			var battle = Battle.current;
			var mine = battle.players.firstLocalPlayer.info.color;
			var theirs = GameStart.Point(0).GetOwner().info.color == mine ? 1 : 0;
			var theirColor = GameStart.Point(theirs).GetOwner().info.color;

			MW2.Managers.Multiplayer.MultiplayerManager.DebugDisconnect();
			peer.Type("click " + GameStart.At(theirs), "click " + GameStart.At(2) + " right");
			System.Threading.Thread.Sleep(2000);

			Assert.True(host.RunUntil(() => battle.isReconnecting == false && MW2.Managers.Multiplayer.MultiplayerManager.IsConnected(), 10f), output.ToString());
			Assert.True(host.RunUntil(() => GameStart.Point(2).GetOwner().info.color == theirColor, 10f), output.ToString());
			Assert.Same(battle, Battle.current);
			Assert.Equal(Battle.Status.Started, battle.status);
		});

		// This game's battle state goes wrong (a point's units changed outside the simulation): its state hash for a tick differs from
		// the peer's, and the server answers both with SyncFail, which the battle handles by running again from that tick.
		[Fact]
		public void AStateHashMismatchIsAnsweredWithSyncFail() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			using var peer = new Peer(online);
			peer.Login("peer@example.com");
			var output = new StringWriter();
			var host = Login(online, output, "me@example.com");
			StartRatingMatch(host, peer, output);
			host.Type("wait 1");
			Assert.DoesNotContain(host.errors, x => x.Contains("OnSyncFail"));

			GameStart.Point(2).baseModule.value += 3;
			Assert.True(host.RunUntil(() => host.errors.Any(x => x.Contains("OnSyncFail: RestoreLight")), 10f), output.ToString());
			Assert.Equal(Battle.Status.Started, Battle.current.status);
		});
	}
}
