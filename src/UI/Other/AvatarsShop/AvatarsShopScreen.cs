/*
 * Screen listing the avatar borders the player has not bought yet. Every show refetches the
 * products, filters out borders already in the local profile and hands the rest to the shop
 * component. A successful purchase records the border locally and refreshes the list.
 */
namespace MW2.UI.Other.AvatarsShop
{
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using MW2.Other.AvatarsShop.Components;
	using System.Linq;

	public class AvatarsShopScreen : AvatarsShopScreenBase
	{
		AvatarsShopComponent shop;
		ButtonComponent closeButton;
		ProgressComponent loader;

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out this.loader);
			this.loader.showOnStart = false;

			this.GetLayoutComponent(out this.shop);

			this.GetLayoutComponent(out this.closeButton);
			this.closeButton.SetCallback(events.backButtonBehaviour.Call);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			this.Refresh();
		}

		public void Refresh()
		{
			this.loader.Show();

			Managers.PurchasesManager.GetProductAvatarBorders(products =>
			{
				if (products != null)
				{
					var bordersBought = Managers.SocialUtils.GetActive().GetLocalProfile(0).availableAvatarBorders;

					// Drops owned borders: products for borders 1, 2 and 3 with border 2 owned
					// leaves 1 and 3.
					var productsNotBought = products.Where(x => !bordersBought.Contains(x.borderId)).ToArray();
					this.shop.SetInfo(productsNotBought, this.OnBuy);
				}
				else
				{
					this.shop.SetInfo(null, null);
				}

				this.loader.Hide();
			});
		}

		private void OnBuy(MW2.ServerApi.ProductAvatarBorderTO product)
		{
			WindowSystem.ShowAsyncLoader();
			Managers.PurchasesManager.Purchase(product, result =>
			{
				WindowSystem.HideAsyncLoader();
				if (result == true)
				{
					// Only a true result records the border and refreshes; otherwise the async
					// loader is hidden and nothing else changes.
					Managers.SocialUtils.GetActive().GetLocalProfileForEdit(0).AddAvailableAvatarBorder(product.borderId);
					this.Refresh();
				}
			});
		}
	}
}
