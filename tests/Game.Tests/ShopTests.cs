using MW2.Managers;
using MW2.UI.Mobile.NoInternet;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The shop offline (Mobile shop tab): the offline answers leave no products (the campaign items are kept only when the
	// player's purchases list them, and the offline purchases answer holds none; the offline shop has no gems or offers),
	// the tab says so with its no-internet notice, and the store is not started offline, so nothing can be bought.
	public class ShopTests
	{
		[Fact]
		public void OfflineTheShopTabListsNoProductsAndShowsItsNotice() => Isolated.Run(() =>
		{
			var host = GameStart.Run("Android");
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Execute("press MainMenuScreen Tab5/DefaultButtonComponent");
			Assert.NotNull(WindowSystem.FindOpened<NoInternetScreen>());
			Assert.Empty(PurchasesManager.GetProductsCampaign());
			Assert.Empty(PurchasesManager.GetProductsGems());
			Assert.Empty(SocialUtils.GetActive().GetLocalProfile().offers.GetItems());
			Assert.False(PurchasesManager.IsReady());
		});
	}
}
