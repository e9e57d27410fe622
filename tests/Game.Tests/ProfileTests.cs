using System.IO;
using MW2.Managers;
using MW2.UI.Consoles.Profile.Avatars;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The profile offline: avatar and border, name, things and slots, statistics and the replays list, on both UIs.
	public class ProfileTests
	{
		[Fact]
		public void ProfileScreensShowTheLocalProfileOffline()
		{
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = GameStart.Run("LinuxPlayer", output);
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				var profile = SocialUtils.GetActive().GetLocalProfile();
				host.Execute("press MainConsoleScreen profileButton");
				host.Execute("list");
				Assert.Contains("league/caption \"Bronze League\"", output.ToString());
				// Offline the name is the platform's and is not edited (the offline profile says it is not the default one).
				Assert.DoesNotContain("usernameEditButton", output.ToString());

				// The built-in avatars (25 by default) and the one border; offline the server refuses the change and the
				// profile keeps its avatar.
				var avatar = profile.avatarIndex;
				host.Execute("press ProfileScreen ProfileAvatar(Clone)");
				host.Execute("list");
				Assert.Contains("avatars/Item24", output.ToString());
				Assert.Contains("avatarBorders/Item0", output.ToString());
				Assert.DoesNotContain("avatarBorders/Item1", output.ToString());
				host.Execute("press AvatarsScreen avatars/Item2");
				Assert.Equal(avatar, profile.avatarIndex);
				host.Execute("key Escape");
				Assert.Null(WindowSystem.FindOpened<AvatarsScreen>());

				host.Execute("press ProfileScreen statistic");
				host.Execute("list");
				Assert.Contains("statisticGrid/Item6/caption \"Hours in battle\"", output.ToString());
				host.Execute("press StatisticScreen backButton");

				host.Execute("press ProfileScreen things");
				Assert.Empty(profile.things.things);
				Assert.Empty(profile.things.slots);
				host.Execute("press ThingsScreen backButton");

				var mark = output.ToString().Length;
				host.Execute("press ProfileScreen matchesHistoryButtonLinker/ButtonComponent");
				host.Execute("list");
				Assert.Contains("ReplaysScreen (current)", output.ToString().Substring(mark));
				Assert.DoesNotContain("ReplaysComponent/", output.ToString().Substring(mark));
			});
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = GameStart.Run("Android", output, GameStart.AfterFirstMaps());
				Assert.True(host.ToTheMainMenu());
				host.Execute("press MainMenuScreen Profile/statistic");
				host.Execute("list");
				Assert.Contains("statisticGrid/Item0/caption \"Games\"", output.ToString());
				host.Execute("key Escape");
				host.Execute("press MainMenuScreen Profile/avatarLinker/ProfileAvatar(Clone)");
				host.Execute("list");
				Assert.Contains("AvatarsScreen (current)", output.ToString());
			});
		}
	}
}
