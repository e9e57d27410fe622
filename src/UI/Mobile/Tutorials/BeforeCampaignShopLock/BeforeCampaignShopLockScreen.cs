/*
 * Tutorial screen whose button runs an optional callback passed in OnParametersPass and then hides
 * the screen.
 */
namespace MW2.UI.Mobile.Tutorials.BeforeCampaignShopLock
{
	using System;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;

	public class BeforeCampaignShopLockScreen : BeforeCampaignShopLockScreenBase
	{
		ButtonComponent button;

		Action callback;

		public void OnParametersPass(Action callback)
		{
			this.callback = callback;
		}

		public override void OnHideEnd()
		{
			base.OnHideEnd();

			// Cleared after hiding, so a later show without new parameters does not rerun the old
			// callback.
			callback = null;
		}

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out button);
			this.button.SetCallback(DoClose);
		}

		void DoClose()
		{
			if (callback != null)
			{
				callback();
			}

			Hide();
		}
	}
}
