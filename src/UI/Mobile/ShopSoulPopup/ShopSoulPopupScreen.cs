/*
 * Popup that sells souls for one hero in exchange for gold. OnParametersPass must supply the
 * profile and the shop item before the popup is shown. Each show redraws the content and
 * subscribes to resource and shop changes, and those subscriptions are removed when hiding begins.
 * Each buy action either spends gold through the local profile or, when gold is short, opens the
 * gold shop with a retry. Once the hero reaches its soul cap, the profile is reloaded from the
 * server and the popup closes.
 */
using System;

using MW2.UI.Mobile.ShopSoulPopup.Components;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.ShopSoulPopup
{
	public class ShopSoulPopupScreen : ShopSoulPopupScreenBase
	{
		/// <summary>
		/// Upper bound on how many souls DoBuyXSouls buys in one purchase.
		/// </summary>
		public const Int32 SOULS_COUNT = 10;

		ButtonComponent backButton;
		SoulContentComponent content;

		Managers.SocialPlatforms.ILocalProfile profile;
		Managers.SocialPlatforms.ProfileShop.SoulItem data;

		public void OnParametersPass(Managers.SocialPlatforms.ILocalProfile profile, Managers.SocialPlatforms.ProfileShop.SoulItem data)
		{
			this.profile = profile;
			this.data = data;
		}

		public override void OnInit()
		{
			base.OnInit();

			GetLayoutComponent(out this.backButton, LayoutTag.INTERTIAL);
			this.backButton.SetCallback(events.backButtonBehaviour.Call);

			GetLayoutComponent(out this.content);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			UpdateAll();
			RegisterEvents();
		}

		public override void OnHideBegin()
		{
			base.OnHideBegin();

			UnregisterEvents();
		}

		public void RegisterEvents()
		{
			var localProfile = Managers.SocialUtils.GetActive().GetLocalProfile();

			localProfile.AddCallback(Managers.SocialPlatforms.CallbackEventType.ResourcesChanged, SetInfo);
			localProfile.AddCallback(Managers.SocialPlatforms.CallbackEventType.ShopChanged, SetInfo);

			content.SetCallbacks(DoBuyXSouls, DoBuySoul);
		}

		public void UnregisterEvents()
		{
			var localProfile = Managers.SocialUtils.GetActive().GetLocalProfile();

			localProfile.RemoveCallback(Managers.SocialPlatforms.CallbackEventType.ResourcesChanged, SetInfo);
			localProfile.RemoveCallback(Managers.SocialPlatforms.CallbackEventType.ShopChanged, SetInfo);
		}

		public void UpdateAll()
		{
			SetInfo(this.profile, true);
		}

		public void SetInfo(Managers.SocialPlatforms.IProfile profile)
		{
			SetInfo(profile, false);
		}

		public void SetInfo(Managers.SocialPlatforms.IProfile profile, Boolean immediately)
		{
			// Content is re-enabled first, so a disable left by an earlier state is cleared before
			// the soul-cap check decides again.
			content.SetEnabled();

			var hero = this.profile.GetHeroItem(data.heroId);
			if (hero.IsSoulsMax())
			{
				content.SetDisabled(false);
			}

			content.SetInfo(this.profile, data, immediately);
		}

		public void DoBuyXSouls()
		{
			var hero = this.profile.GetHeroItem(data.heroId);
			// Buys up to the remaining room, capped at SOULS_COUNT. With soulsMax 50, souls 45
			// gives 5, souls 30 gives 10, and a full hero gives 0.
			var amountToBuySouls = UnityEngine.Mathf.Max(0, hero.soulsMax - hero.souls);
			var amountTryToBuyXSouls = UnityEngine.Mathf.Min(amountToBuySouls, ShopSoulPopupScreen.SOULS_COUNT);

			var cost = data.GetPrice(amountTryToBuyXSouls);

			if (this.profile.resources.gold >= cost)
			{
				// Content stays disabled while the purchase is pending and is re-enabled in the
				// result callback.
				content.SetDisabled(true);

				var localProfile = this.profile as Managers.SocialPlatforms.LocalProfile;
				localProfile.BuySoul(data, amountTryToBuyXSouls, result =>
				{
					content.SetEnabled();

					UpdateProfileIfNeeded(hero);
				});
			}
			else
			{
				WindowSystem.Show<UI.Mobile.ShopBuyGold.ShopBuyGoldScreen>(x =>
				{
					// Passes the shortfall, so cost 120 with 80 gold gives 40. The retry
					// recomputes the amount and cost from the current profile.
					x.OnParametersPass(cost - this.profile.resources.gold, true, () =>
					{
						DoBuyXSouls();
					});
				});
			}
		}

		public void DoBuySoul()
		{
			var hero = this.profile.GetHeroItem(data.heroId);

			var cost = data.GetPrice();

			if (this.profile.resources.gold >= cost)
			{
				content.SetDisabled(true);

				var localProfile = this.profile as Managers.SocialPlatforms.LocalProfile;
				localProfile.BuySoul(data, 1, result =>
				{
					content.SetEnabled();

					UpdateProfileIfNeeded(hero);
				});
			}
			else
			{
				WindowSystem.Show<UI.Mobile.ShopBuyGold.ShopBuyGoldScreen>(x =>
				{
					x.OnParametersPass(cost - this.profile.resources.gold, true, () =>
					{
						DoBuySoul();
					});
				});
			}
		}

		void UpdateProfileIfNeeded(Managers.SocialPlatforms.ProfileHero profileHero)
		{
			// On reaching the cap, the full profile is fetched. Only a response without an error
			// replaces the local profile, refreshes purchase data and closes the popup; otherwise
			// the popup stays open.
			if (profileHero.IsSoulsMax())
			{
				content.SetDisabled(true);

				Managers.NetworkManager.GetProfile(resp =>
				{
					content.SetEnabled();

					if(!resp.WithError())
					{
						Managers.SocialUtils.GetActive().SetLocalProfile(resp.data);
						Managers.PurchasesManager.UpdateFairData();
						Hide();
					}
				});
			}
		}
	}
}
