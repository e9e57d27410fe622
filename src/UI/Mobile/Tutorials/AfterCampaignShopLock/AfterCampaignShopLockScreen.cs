/*
 * Tutorial screen whose single button hides it; the button is looked up and wired once in OnInit.
 */
namespace MW2.UI.Mobile.Tutorials.AfterCampaignShopLock
{
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;

	public class AfterCampaignShopLockScreen : AfterCampaignShopLockScreenBase
	{
		ButtonComponent button;

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out button);
			this.button.SetCallback(DoClose);
		}

		void DoClose()
		{
			Hide();
		}
	}
}
