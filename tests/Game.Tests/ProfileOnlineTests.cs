using System.IO;
using System.Linq;
using MW2.Managers;
using MW2.Managers.Notifications;
using MW2.UI.Menu.FriendsPopup.Components;
using MW2.UI.Mobile.Common.Friends;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Social.Username;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The player's profile on the server stand-in (Mobile UI, guest login): the name, and friends.
	public class ProfileOnlineTests
	{
		// The default name is changed from the profile tab; it is the server's name, read back at the next login.
		[Fact]
		public void NameSavedFromTheProfileTabIsReadBackAtTheNextLogin() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			var profile = SocialUtils.GetActive().GetLocalProfile();
			Assert.True(profile.nameIsDefault);

			host.Execute("press MainMenuScreen usernameEditButton");
			Assert.NotNull(WindowSystem.FindOpened<UsernameScreen>());
			host.Execute("type UsernameScreen username Alice");
			host.Execute("press UsernameScreen SAVE_BUTTON/ButtonComponent");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<UsernameScreen>() == null, 5f), output.ToString());
			Assert.Equal("Alice", profile.userName);

			GameManager.Restart();
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainMenuScreen>() == null, 5f));
			Assert.True(host.ToTheMainMenu(), output.ToString());
			profile = SocialUtils.GetActive().GetLocalProfile();
			Assert.Equal("Alice", profile.userName);
			Assert.False(profile.nameIsDefault);
		});

		private static INotificationFriendRequest[] FriendRequests()
		{
			INotificationFriendRequest[] result = null;
			NotificationsManager.GetList<INotificationFriendRequest>(x => result = x.ToArray());
			return result;
		}

		// This player online (its chat connected), and another player's client that asks it to be friends: the request arrives.
		private static Host AskedByAnother(Online online, StringWriter output, out long me, out Online.Player other)
		{
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu() && host.RunUntil(() => ChatManager.instance.IsConnected(), 30f), output.ToString());
			me = SocialUtils.GetActive().GetLocalProfile().serverUserId;
			other = new Online.Player(online, "other-device");
			other.Call("v/friend/add", "IdTO", "\"id\":" + me);
			Assert.True(host.RunUntil(() => FriendRequests().Length == 1, 5f), output.ToString());
			return host;
		}

		// Another player asks this one: the requester lists no friend yet and this player takes it for none; the request shows in
		// this player's friends screen, whose row opens the requester's profile, and adding from there accepts it: both list
		// each other as friends.
		[Fact]
		public void FriendRequestShownInTheFriendsScreenAndAcceptedFromItsProfile() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = AskedByAnother(online, output, out var me, out var other);
			Assert.Empty(other.Call("v/friend/getAll")["list"]);

			host.Execute("press MainMenuScreen friendsButtonLinker/ButtonComponent");
			var row = WindowSystem.FindOpened<FriendsScreen>().GetComponentsInChildren<FriendsCellComponent>(false).Single(x => x.GetItem()?.request != null);
			Assert.False(FriendsManager.IsMyFriend(other.id));
			host.Type("press FriendsScreen friends/" + row.name, "press ProfilePopupScreen addFriendButtonLinker/ButtonComponent");
			Assert.True(host.RunUntil(() => FriendsManager.IsMyFriend(other.id), 5f), output.ToString());
			Assert.Equal(me, (long)other.Call("v/friend/getAll")["list"].Single()["userId"]);
		});

		// Another player adds this one: the request comes as a chat notification; accepting it (as the notifications view
		// does) makes them friends both ways and tells the other one; a remove ends it for both.
		[Fact]
		public void FriendRequestAcceptedFromItsNotificationThenRemoved() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = AskedByAnother(online, output, out var me, out var other);
			var request = FriendRequests()[0];
			Assert.Equal(other.id, request.GetSenderId());

			var accepted = false;
			NotificationsManager.Accept(request, () => NotificationsManager.ApplyAccept(request, () => accepted = true));
			Assert.True(host.RunUntil(() => accepted, 5f), output.ToString());
			MW2.Managers.SocialPlatforms.IProfile[] friends = null;
			FriendsManager.GetFriends(x => friends = x);
			Assert.True(host.RunUntil(() => friends != null, 5f));
			Assert.True(friends.Single().serverUserId == other.id && friends.Single().isFriend);
			Assert.Equal((byte)MW2.ServerApi.FriendConnection.Both, (byte)other.Call("v/friend/getAll")["list"].Single()["connectionType"]);

			var removed = false;
			FriendsManager.Remove(other.id, () => removed = true);
			Assert.True(host.RunUntil(() => removed, 5f));
			Assert.False(FriendsManager.IsMyFriend(other.id));
			Assert.Empty(other.Call("v/friend/getAll")["list"]);
		});
	}
}
