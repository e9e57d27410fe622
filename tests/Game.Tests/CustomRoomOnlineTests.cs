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
	}
}
