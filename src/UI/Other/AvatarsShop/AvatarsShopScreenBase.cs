/*
 * Opens the ShopScreen function window from this container through the flow system. Every public
 * method forwards to INTERNAL_FlowFunctionShopFunction, and the methods differ in two ways. The
 * prefix picks whether this window stays open (Flow), hides while the shop opens (FlowHide), or
 * hides first and opens the shop only after hiding completes (FlowWaitHide). The arguments pick
 * whether a route callback is registered and which OnParametersPass overload, if any, the new shop
 * screen receives. Every variant looks up the attach item for ids 202 and 203 and reports the
 * transition with those same ids.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Extensions;

namespace MW2.UI.Other.AvatarsShop
{
	public class AvatarsShopScreenBase : Container
	{
		/// <summary>
		/// Routes object handed to onFunctionEnds, built from the shop window and the index it
		/// reports when its function ends.
		/// </summary>
		public class FlowFunctionShopFunctionRoutes : WindowRoutes
		{
			public FlowFunctionShopFunctionRoutes(IFunctionIteration window, Int32 index) : base(window, index)
			{

			}
		}
		
		/// <summary>
		/// Keeps this window open and shows the shop without passing parameters.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds)
		{
			return this.INTERNAL_FlowFunctionShopFunction(false, false, onFunctionEnds);
		}

		/// <summary>
		/// Shows the shop at once and starts hiding this window after it, without waiting.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowHideFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, false, onFunctionEnds);
		}

		/// <summary>
		/// Hides this window first and opens the shop only in the hide completion callback.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowWaitHideFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, true, onFunctionEnds);
		}

		/// <summary>
		/// Same as the routed form, but no function-end callback is registered.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowFunctionShopFunction()
		{
			return this.INTERNAL_FlowFunctionShopFunction(false, false, null);
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowHideFunctionShopFunction()
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, false, null);
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowWaitHideFunctionShopFunction()
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, true, null);
		}

		/// <summary>
		/// Shows the shop and reports the transition, hiding this window according to the two
		/// flags. onParametersPassCall is given to Show as onParametersPass, which is how the
		/// public overloads pass shopLayout, onResult and onClose to the new window.
		/// </summary>
		MW2.UI.Functions.ShopFunction.Shop.ShopScreen INTERNAL_FlowFunctionShopFunction(Boolean hide, Boolean hideWait, System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, System.Action<MW2.UI.Functions.ShopFunction.Shop.ShopScreen> onParametersPassCall = null)
		{
			MW2.UI.Functions.ShopFunction.Shop.ShopScreen newWindow = null;
			var item = FlowSystem.GetAttachItem(202, 203);
			// Waits only when both flags are true. hide false with hideWait true falls to the else
			// branch and behaves like the plain Flow variant.
			if (hide == true && hideWait != false)
			{
				this.Hide(() =>
				{
					// With onFunctionEnds, a function callback is registered on the new window, so
					// its ending index reaches the caller as a routes object.
					if (onFunctionEnds != null)
					{
						newWindow = WindowSystem.Show<MW2.UI.Functions.ShopFunction.Shop.ShopScreen>(w => WindowSystem.RegisterFunctionCallback(w, index => { onFunctionEnds(new FlowFunctionShopFunctionRoutes(w, index)); }), item, onParametersPass: onParametersPassCall);
					}
					else
					{
						newWindow = WindowSystem.Show<MW2.UI.Functions.ShopFunction.Shop.ShopScreen>(item, onParametersPass: onParametersPassCall);
					}

					// Reported after Show from inside the hide callback, so it runs only once this
					// window has hidden.
					WindowSystem.OnDoTransition(item.index, 202, 203, hide);
				}, item);
			}
			else
			{
				if (onFunctionEnds != null)
				{
					newWindow = WindowSystem.Show<MW2.UI.Functions.ShopFunction.Shop.ShopScreen>(w => WindowSystem.RegisterFunctionCallback(w, index => { onFunctionEnds(new FlowFunctionShopFunctionRoutes(w, index)); }), item, onParametersPass: onParametersPassCall);
				}
				else
				{
					newWindow = WindowSystem.Show<MW2.UI.Functions.ShopFunction.Shop.ShopScreen>(item, onParametersPass: onParametersPassCall);
				}

				// In this branch the transition is reported before this window starts hiding.
				WindowSystem.OnDoTransition(item.index, 202, 203, hide);

				if (hide == true)
				{
					// Hide is started after the shop is shown and is not awaited.
					this.Hide(item);
				}
			}
			
			// In the waiting branch newWindow is assigned inside the hide callback, so the value
			// returned there is null unless Hide ran that callback before returning.
			return newWindow;
		}

		/// <summary>
		/// These routed overloads pass shopLayout and onResult to the new shop screen's
		/// OnParametersPass through onParametersPassCall, with the same stay, hide and wait-hide
		/// choices.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult)
		{
			return this.INTERNAL_FlowFunctionShopFunction(false, false, onFunctionEnds, w => w.OnParametersPass(shopLayout, onResult));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowHideFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, false, onFunctionEnds, w => w.OnParametersPass(shopLayout, onResult));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowWaitHideFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, true, onFunctionEnds, w => w.OnParametersPass(shopLayout, onResult));
		}

		/// <summary>
		/// Same parameter forwarding, without registering a function-end callback.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowFunctionShopFunction(MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult)
		{
			return this.INTERNAL_FlowFunctionShopFunction(false, false, null, w => w.OnParametersPass(shopLayout, onResult));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowHideFunctionShopFunction(MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, false, null, w => w.OnParametersPass(shopLayout, onResult));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowWaitHideFunctionShopFunction(MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, true, null, w => w.OnParametersPass(shopLayout, onResult));
		}

		/// <summary>
		/// These overloads also pass onClose, using the three-argument OnParametersPass of the shop
		/// screen.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult, System.Action onClose)
		{
			return this.INTERNAL_FlowFunctionShopFunction(false, false, onFunctionEnds, w => w.OnParametersPass(shopLayout, onResult, onClose));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowHideFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult, System.Action onClose)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, false, onFunctionEnds, w => w.OnParametersPass(shopLayout, onResult, onClose));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowWaitHideFunctionShopFunction(System.Action<FlowFunctionShopFunctionRoutes> onFunctionEnds, MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult, System.Action onClose)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, true, onFunctionEnds, w => w.OnParametersPass(shopLayout, onResult, onClose));
		}

		/// <summary>
		/// Unrouted forms that forward shopLayout, onResult and onClose.
		/// </summary>
		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowFunctionShopFunction(MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult, System.Action onClose)
		{
			return this.INTERNAL_FlowFunctionShopFunction(false, false, null, w => w.OnParametersPass(shopLayout, onResult, onClose));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowHideFunctionShopFunction(MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult, System.Action onClose)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, false, null, w => w.OnParametersPass(shopLayout, onResult, onClose));
		}

		public virtual MW2.UI.Functions.ShopFunction.Shop.ShopScreen FlowWaitHideFunctionShopFunction(MW2.UI.Functions.ShopFunction.Shop.ShopLayout shopLayout, System.Action<Boolean> onResult, System.Action onClose)
		{
			return this.INTERNAL_FlowFunctionShopFunction(true, true, null, w => w.OnParametersPass(shopLayout, onResult, onClose));
		}
	}
}
