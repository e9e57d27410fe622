/*
 * Victory screen that shows the star result and a rewards chest, then continues through an action
 * supplied by the caller, possibly passing through a rate-us window first. While the screen is
 * shown it listens for profile data changes and redraws through SetInfo. The listener is added in
 * OnShowBegin and removed in OnHideBegin. Only the first continue press per showing proceeds, and
 * RateUsManager decides whether the rate-us flow opens before the continue action. The base class
 * opens that window through the flow system, optionally hiding this screen first.
 */
using System;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows;
using MW2.Database;
using MW2.Managers;
using MW2.UI.Functions.RateUs.RateUs;

namespace MW2.UI.Mobile.Campaign.Victory
{
	public class VictoryScreen : VictoryScreenBase
	{
		private WindowLayoutElement chestContainer;
		private Victory.Components.StarsComponent stars;
		private MW2.UI.Mobile.Campaign.Campaign.Components.AwardsButtonComponent chest;
		private ButtonComponent continueButton;

		private System.Action onContinue;
		private bool result;

		public void OnParametersPass(System.Action onContinue)
		{
			this.onContinue = onContinue;
		}

		public override void OnHideEnd()
		{
			base.OnHideEnd();
			this.onContinue = null;
		}

		public override void OnInit()
		{
			base.OnInit();
			this.GetLayoutComponent(out this.stars, UnityEngine.UI.Windows.LayoutTag.None);
			this.GetLayoutComponent(out this.chest, UnityEngine.UI.Windows.LayoutTag.Tag2);
			this.chestContainer = this.GetLayoutContainer(UnityEngine.UI.Windows.LayoutTag.Tag2);

			this.GetLayoutComponent(out this.continueButton, UnityEngine.UI.Windows.LayoutTag.Tag3);
			
			this.continueButton.SetCallback(this.DoContinueButtonWithRateUs);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			this.result = false;
			// Pairs with UnregisterEvents in OnHideBegin, so profile changes redraw the screen
			// only between show and hide.
			this.RegisterEvents();
			this.UpdateAll();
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

		public override void OnHideBegin()
		{
			base.OnHideBegin();
			this.UnregisterEvents();
		}

		public void RegisterEvents()
		{
			var localProfile = SocialUtils.GetActive().GetLocalProfile();
			localProfile.AddCallback(MW2.Managers.SocialPlatforms.CallbackEventType.BinDataChanged, this.SetInfo);
		}
		
		public void UnregisterEvents()
		{
			var localProfile = SocialUtils.GetActive().GetLocalProfile();
			localProfile.RemoveCallback(MW2.Managers.SocialPlatforms.CallbackEventType.BinDataChanged, this.SetInfo);
		}

		public void UpdateAll()
		{
			this.SetInfo(SocialUtils.GetActive().GetLocalProfile());
		}
		
		public void SetInfo(MW2.Managers.SocialPlatforms.IProfile profile)
		{
			// The last played difficulty gives the number of checked stars, and the last maximum
			// difficulty gives the number of visible slots, both cast to int.
			var value = (int)CampaignManager.GetLastComplexity();
			this.stars.SetValue(value, (int)CampaignManager.GetLastMaxComplexity());
			if (this.chest != null)
			{
				var allRewards = CampaignManager.GetMapGroupInfo();
				this.chest.SetInfo(profile as MW2.Managers.SocialPlatforms.ILocalProfile, allRewards, () => { });
				// The chest container is hidden on tvOS and shown on every other platform.
				this.chestContainer.ShowHide(UnityEngine.UI.Windows.WindowSystem.GetCurrentRuntimePlatform() != UnityEngine.RuntimePlatform.tvOS);
			}
		}
		
		public void DoContinueButtonWithRateUs()
		{
			if (this.result == true) return;
			this.result = true;
			
			// The first callback opens the rate-us window and continues once its function ends.
			// The second continues directly.
			RateUsManager.CheckRateUs(() =>
			{
				this.FlowFunctionRateUs(
					routes =>
					{
						this.DoContinueButton();
					});
			}, () =>
			{
				this.DoContinueButton();
			});
		}
		
		public void DoContinueButton()
		{
			// Can also run after the rate-us window ends. onContinue is cleared when hiding ends,
			// so a call after that does nothing.
			if (this.onContinue != null) this.onContinue();
		}
	}

	public class VictoryScreenBase : CampaignContainer
	{
		public VictoryScreenBase() : base() { }
		
		/// <summary>
		/// Every public overload forwards to INTERNAL_FlowFunctionRateUs. The Hide variants also
		/// hide this screen, and the WaitHide variants open the rate-us window only after this
		/// screen's hide completes.
		/// </summary>
		public virtual RateUsScreen FlowFunctionRateUs(System.Action<VictoryScreenBase.FlowFunctionRateUsRoutes> onFunctionEnds)
		{
			return this.INTERNAL_FlowFunctionRateUs(false, false, onFunctionEnds);
		}

		public virtual RateUsScreen FlowHideFunctionRateUs(System.Action<VictoryScreenBase.FlowFunctionRateUsRoutes> onFunctionEnds)
		{
			return this.INTERNAL_FlowFunctionRateUs(true, false, onFunctionEnds);
		}

		public virtual RateUsScreen FlowWaitHideFunctionRateUs(System.Action<VictoryScreenBase.FlowFunctionRateUsRoutes> onFunctionEnds)
		{
			return this.INTERNAL_FlowFunctionRateUs(true, true, onFunctionEnds);
		}

		public virtual RateUsScreen FlowFunctionRateUs()
		{
			return this.INTERNAL_FlowFunctionRateUs(false, false, null);
		}

		public virtual RateUsScreen FlowHideFunctionRateUs()
		{
			return this.INTERNAL_FlowFunctionRateUs(true, false, null);
		}

		public virtual RateUsScreen FlowWaitHideFunctionRateUs()
		{
			return this.INTERNAL_FlowFunctionRateUs(true, true, null);
		}

		private RateUsScreen INTERNAL_FlowFunctionRateUs(bool hide, bool hideWait, System.Action<VictoryScreenBase.FlowFunctionRateUsRoutes> onFunctionEnds, System.Action<RateUsScreen> onParametersPassCall = null)
		{
			RateUsScreen newWindow = null;
			// The same 227 and 229 pair is passed to OnDoTransition in both branches below.
			var item = UnityEngine.UI.Windows.Plugins.Flow.FlowSystem.GetAttachItem(227, 229);
			// In the waiting branch, newWindow is assigned inside the hide callback, so the
			// returned value reflects it only if that callback runs before this method returns.
			if (hide == true && hideWait == true)
			{
				this.Hide(() =>
				{
					if (onFunctionEnds != null)
					{
						// With a callback, the new window registers a function callback that wraps
						// the window and its end index in a routes object for onFunctionEnds.
						newWindow = UnityEngine.UI.Windows.WindowSystem.Show((MW2.UI.Functions.RateUs.RateUs.RateUsScreen w) =>
						{
							UnityEngine.UI.Windows.WindowSystem.RegisterFunctionCallback(w, (int index) => {
								onFunctionEnds.Invoke(new VictoryScreenBase.FlowFunctionRateUsRoutes(w, index));
							});
						}, item, onParametersPassCall);
					}
					else
					{
						newWindow = UnityEngine.UI.Windows.WindowSystem.Show<RateUsScreen>(null, item, onParametersPassCall);
					}
					UnityEngine.UI.Windows.WindowSystem.OnDoTransition(item.index, 227, 229, hide);
				}, item);
			}
			else
			{
				if (onFunctionEnds != null)
				{
					newWindow = UnityEngine.UI.Windows.WindowSystem.Show((MW2.UI.Functions.RateUs.RateUs.RateUsScreen w) =>
					{
						UnityEngine.UI.Windows.WindowSystem.RegisterFunctionCallback(w, (int index) => {
							onFunctionEnds.Invoke(new VictoryScreenBase.FlowFunctionRateUsRoutes(w, index));
						});
					}, item, onParametersPassCall);
				}
				else
				{
					newWindow = UnityEngine.UI.Windows.WindowSystem.Show<RateUsScreen>(null, item, onParametersPassCall);
				}
				UnityEngine.UI.Windows.WindowSystem.OnDoTransition(item.index, 227, 229, hide);
				// Without waiting, the rate-us window opens first, and this screen hides
				// afterwards only when hide is set.
				if (hide == true) this.Hide(item);
			}
			return newWindow;
		}

		/// <summary>
		/// Pairs a function window with the index it ended with, in the form passed to
		/// onFunctionEnds.
		/// </summary>
		public class FlowFunctionRateUsRoutes : WindowRoutes
		{
			public FlowFunctionRateUsRoutes(UnityEngine.UI.Windows.IFunctionIteration window, int index) : base(window, index)
			{
			}
		}
	}
}
