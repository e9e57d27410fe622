/*
 * Defeat screen that offers to repeat or continue, each by invoking an action the caller passes
 * through OnParametersPass. The result flag, reset on each show, lets only the first button press
 * per showing run its action. Both actions are dropped when hiding ends, so a later showing needs
 * new ones. Only the continue button is registered as a console selector.
 */
using System;
using UnityEngine.UI.Windows.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Campaign.Defeat
{

	public class DefeatScreen : DefeatScreenBase
	{
		private ButtonComponent repeatButton;
		private ButtonComponent continueButton;
		
		private System.Action onRepeat;
		private System.Action onContinue;

		private bool result;

		public void OnParametersPass(System.Action onRepeat, System.Action onContinue)
		{
			this.onRepeat = onRepeat;
			this.onContinue = onContinue;
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			// The flag is reset only here, so presses stay blocked from the first one until the
			// next showing begins.
			this.result = false;
		}

		public override void OnHideEnd()
		{
			base.OnHideEnd();
			this.onRepeat = null;
			this.onContinue = null;
		}

		public override void OnInit()
		{
			base.OnInit();
			this.GetLayoutComponent(out this.repeatButton, UnityEngine.UI.Windows.LayoutTag.Tag2);
			this.GetLayoutComponent(out this.continueButton, UnityEngine.UI.Windows.LayoutTag.Tag3);
			this.repeatButton.SetCallback(this.DoRepeatButton);
			this.continueButton.SetCallback(this.DoContinueButton);
		}

		public override void OnShowEnd()
		{
			base.OnShowEnd();
			var consoleKeys = this.GetModule<UnityEngine.UI.Windows.Modules.ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);

				consoleKeys.AddAction();

				consoleKeys.RegisterInput(() =>
				{
					consoleKeys.AddSelector(this.continueButton, UnityEngine.UI.Windows.Modules.ConsoleKeys.Axis.Vertical);
				});

				consoleKeys.RegisterNoInput(() =>
				{
				});

				consoleKeys.ChangeInput();
			}
		}

		public void DoRepeatButton()
		{
			// Shared with DoContinueButton: once either button fires, both ignore further presses
			// until the next OnShowBegin.
			if (this.result == true) return;
			this.result = true;

			if (this.onRepeat != null) this.onRepeat();
		}

		public void DoContinueButton()
		{
			if (this.result == true) return;
			this.result = true;

			if (this.onContinue != null) this.onContinue();
		}
	}

	public class DefeatScreenBase : CampaignContainer
	{
		public DefeatScreenBase() : base() { }
	}
}
