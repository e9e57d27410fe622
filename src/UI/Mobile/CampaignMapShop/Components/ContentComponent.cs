/*
 * Content block in the map shop that forwards buy presses with its productId to the owning
 * CampaignMapShopScreen. When a timer is linked, it shows the remaining sale seconds each frame.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;

namespace MW2.UI.Mobile.CampaignMapShop.Components
{
	public class ContentComponent : WindowComponent
	{
		public LinkerComponent buyButtonLinker;
		private ButtonComponent buyButton;
		
		public ShowButtonComponent showButton;
		
		public LinkerComponent timerLinker;
		private TextComponent timer;
		
		public string productId;

		public override void OnInit()
		{
			base.OnInit();

			this.buyButtonLinker.Get(ref this.buyButton);
			this.buyButton.SetCallback(this.DoBuy);

			if (this.timerLinker != null)
			{
				this.timerLinker.Get(ref this.timer);
			}
		}

		public void DoBuy()
		{
			this.GetWindow<CampaignMapShopScreen>().DoBuy(this.productId);
		}

		public void LateUpdate()
		{
			if (this.IsVisible() == false) return;

			if (this.timer != null)
			{
				var timer = PurchasesManager.GetSecondsForSale();
				this.timer.SetValue(timer);
				// Once the timer drops below zero, showButton is triggered on every frame while
				// this block stays visible.
				if (timer < 0)
				{
					this.showButton.Do();
				}
			}
		}
	}
}
