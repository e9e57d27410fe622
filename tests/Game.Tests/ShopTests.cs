using MW2.Managers;
using MW2.UI.Mobile.NoInternet;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The shop offline (Mobile shop tab): the offline answers leave no products (the campaign items are kept only when the
	// player's purchases list them, and the offline purchases answer holds none; the offline shop has no gems or offers),
	// the tab says so with its no-internet notice, and the store is not started offline, so nothing can be bought. Online a
	// purchase reaches the store, which leaves it unpaid.
	public class ShopTests
	{
		[Fact]
		public void OfflineTheShopTabListsNoProductsAndShowsItsNotice() => Isolated.Run(() =>
		{
			var host = GameStart.Run("Android", null, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu());
			host.Execute("press MainMenuScreen Tab5/DefaultButtonComponent");
			Assert.NotNull(WindowSystem.FindOpened<NoInternetScreen>());
			Assert.Empty(PurchasesManager.GetProductsCampaign());
			Assert.Empty(PurchasesManager.GetProductsGems());
			Assert.Empty(SocialUtils.GetActive().GetLocalProfile().offers.GetItems());
			Assert.False(PurchasesManager.IsReady());
		});

		// Online the shop lists the server's gem items; buying one goes to the store, which declines every payment: the game
		// takes its failure path (logged, nothing given: gems and gold as they were).
		[Fact]
		public void APurchaseGoesToTheStoreAndIsLeftUnpaid() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new System.IO.StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			host.Type("press NewNewsScreen ButtonComponent", "press MainMenuScreen Tab5/DefaultButtonComponent");
			Assert.True(PurchasesManager.IsReady());
			var before = SocialUtils.GetActive().GetLocalProfile().resources;
			var (gems, gold) = (before.gems, before.gold);
			host.Type("press MainMenuScreen Carousel/Shop/gemsReal/Item0", "wait 1");
			Assert.Contains(host.errors, x => x.StartsWith("StoreService Purchase error: "));
			var after = SocialUtils.GetActive().GetLocalProfile().resources;
			Assert.Equal((gems, gold), (after.gems, after.gold));
		});
	}
}
