/*
 * Shop screen for campaign maps that switches between four purchasable content blocks and buys
 * products through PurchasesManager. All blocks start hidden. On show, UpdateAll picks the Episode
 * 1 sale block while the sale timer is positive and the plain Episode 1 block otherwise.
 * LateUpdate swaps to the plain block once the timer reaches zero. Each Show method hides every
 * block first, so one block is visible at a time. DoBuy shows a loader during the purchase and
 * hides the screen on success.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.CampaignMapShop
{
	using MW2.Database;
	using MW2.Managers;
	using MW2.ServerApi;

	public class CampaignMapShopScreen : CampaignMapShopScreenBase
	{
		private WindowLayoutElement seasonPack;
		private WindowLayoutElement seasonPackSale;
		private WindowLayoutElement episode1;
		private WindowLayoutElement episode1Sale;

		public LayoutTag seasonPackTag;
		public LayoutTag seasonPackSaleTag;
		public LayoutTag episode1Tag;
		public LayoutTag episode1SaleTag;

		private bool secondsOff;

		public override void OnInit()
		{
			base.OnInit();
			this.seasonPack = this.GetLayoutContainer(this.seasonPackTag);
			this.seasonPackSale = this.GetLayoutContainer(this.seasonPackSaleTag);
			this.episode1 = this.GetLayoutContainer(this.episode1Tag);
			this.episode1Sale = this.GetLayoutContainer(this.episode1SaleTag);

			this.seasonPack.showOnStart = false;
			this.seasonPackSale.showOnStart = false;
			this.episode1.showOnStart = false;
			this.episode1Sale.showOnStart = false;
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();
			this.UpdateAll();
		}

		public void LateUpdate()
		{
			if (this.IsVisible() == false) return;

			var timer = PurchasesManager.GetSecondsForSale();
			if (timer <= 0)
			{
				// secondsOff limits the swap to the first visible frame in which the timer is at
				// or below zero.
				if (this.secondsOff == false)
				{
					this.ShowEpisode1();
					this.secondsOff = true;
				}
			}
		}

		public void UpdateAll()
		{
			var timer = PurchasesManager.GetSecondsForSale();
			if (timer > 0) this.ShowEpisode1Sale();
			else this.ShowEpisode1();
		}

		public void DoBuy(string productId)
		{
			var productTO = new ProductTO(){ id = productId };
			
			// The loader is hidden whatever the result; the screen hides only when the purchase
			// succeeds.
			WindowSystem.ShowAsyncLoader();
			PurchasesManager.Purchase(productTO, (bool result) =>
			{
				WindowSystem.HideAsyncLoader();

				if (result == true)
				{
					this.Hide();
				}
			}, 0);
		}
		
		public void HideAll()
		{
			this.episode1Sale.Hide();
			this.episode1.Hide();
			this.seasonPack.Hide();
			this.seasonPackSale.Hide();
		}
		
		public void ShowEpisode1Sale()
		{
			this.HideAll();
			this.episode1Sale.Show();
		}
		
		public void ShowEpisode1()
		{
			this.HideAll();
			this.episode1.Show();
		}

		public void ShowSeasonPack()
		{
			this.HideAll();
			this.seasonPack.Show();
		}
		
		public void ShowSeasonPackSale()
		{
			this.HideAll();
			this.seasonPackSale.Show();
		}
	}

	public class CampaignMapShopScreenBase : MobileContainer
	{
		public CampaignMapShopScreenBase() : base() { }
	}
}
