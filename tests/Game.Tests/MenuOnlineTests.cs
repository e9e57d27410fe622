using System.IO;
using System.Linq;
using MW2.Managers;
using MW2.Menu.Components.Leagues;
using MW2.UI.Mobile.Common.Leagues;
using MW2.UI.Mobile.Common.News;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using Xunit;

namespace Game.Tests
{
	// What the menu shows from the server stand-in (Mobile UI, guest login): news, the league board and the arena.
	public class MenuOnlineTests
	{
		// The server's news: the newest is shown after login, and the news screen of the profile tab lists them.
		[Fact]
		public void NewsFromTheServerAreListed() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			Assert.Contains("shown NewNewsScreen", output.ToString());

			host.Execute("press NewNewsScreen ButtonComponent");
			host.Execute("press MainMenuScreen newsButtonLinker/ButtonComponent");
			var screen = WindowSystem.FindOpened<NewsScreen>();
			Assert.NotNull(screen);
			var texts = screen.GetComponentsInChildren<TextComponent>(false).Select(x => x.GetText()).ToList();
			Assert.Contains("News|Welcome|Header", texts);
			Assert.False(NewsManager.HasNew());
		});

		// The league board of the profile tab lists the league's players, best rating first; the arena's data (the period's
		// condition, its end and the board) is what the arena manager reads.
		[Fact]
		public void LeagueBoardAndArenaShowTheServersPlayers() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			var others = new[] { new Online.Player(online, "second"), new Online.Player(online, "third") };

			host.Execute("press NewNewsScreen ButtonComponent");
			host.Execute("press MainMenuScreen Carousel/Profile/league");
			string[] names = null;
			Assert.True(host.RunUntil(() => (names = WindowSystem.FindOpened<LeaguesScreen>()?.GetComponentsInChildren<LeaderboardCellComponent>(false)
				.Select(x => x.username.GetText()).Where(x => string.IsNullOrEmpty(x) == false).ToArray())?.Length == 3, 5f), output.ToString());
			Assert.Equal(new[] { "Player 1", "Player 2", "Player 3" }, names);

			ArenaManager.Arena arena = null;
			ArenaManager.GetData(x => arena = x);
			Assert.True(host.RunUntil(() => arena != null, 5f));
			Assert.False(arena.response.WithError());
			Assert.Single(arena.infos);
			Assert.True(arena.infos[0].IsValid(arena.conditions));
			Assert.True(arena.response.data.finishTs > System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			Assert.Equal(others.Select(x => x.id).Prepend(SocialUtils.GetActive().GetLocalProfile().serverUserId), arena.response.data.board.list.Select(x => x.userId));
		});
	}
}
