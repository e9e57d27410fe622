/*
 * Fills the main-menu shop panel from the active local profile and the purchases manager, and
 * turns each item tap into a purchase flow. The panel holds soul and card offers, real-money gem
 * packs, chests and gold bought with gems, and a free chest. SetInfo is the shared refresh path:
 * it rebuilds every list and then the card countdown caption. While the panel is shown, profile
 * events and the card-rotation timer call back into SetInfo, UpdateFreeChests and DoChangeCards.
 * Those subscriptions are made at show begin and removed at hide begin.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.UI.Mobile.ShopCardPopup;
using MW2.UI.Mobile.ShopConfirmation;
using MW2.UI.Mobile.ShopSoulPopup;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.MainMenu.Components.Shop 
{
	public class ShopComponent : WindowComponent
	{
		public ScrollRect scrollRect;
		public TextComponent cardsCaption;
		public ListComponent cards;
		public ListComponent gemsReal;
		public ListComponent chestForGems;
		public ListComponent goldForGems;
		public FreeChestComponent freeChest;
		
		public ShopSoulItemComponent cardsSoulSource;
		public ShopCardItemComponent cardsCardSource;

		/// <summary>
		/// Item counts from the last UpdateCardsList call, compared on the next call to decide
		/// whether existing list items can be reused.
		/// </summary>
		private int prevSoulsCount;
		private int prevCardsCount;

		public override void OnInit() 
		{
			base.OnInit();
			UpdateAll();
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();
			// Subscriptions start only here and end in OnHideBegin, so callbacks fire only while
			// the panel is visible and are not added twice for one show.
			UpdateAll();
			RegisterEvents();
		}
		
		public override void OnShowEnd()
		{
			base.OnShowEnd();
			UpdateAll();
		}

		public override void OnHideBegin()
		{
			base.OnHideBegin();
			// RemoveCallback gets the same method groups that RegisterEvents added; C# treats such
			// delegates as equal when target and method match, so the pairs cancel out.
			UnregisterEvents();
		}

		public void MoveTo(WindowComponent comp)
		{
			// The target's anchored y is negated, so an item 300 units below the content top (y =
			// -300) gives a scroll position of (0, 300).
			scrollRect.MoveTo(new Vector2(0, -comp.GetRectTransform().anchoredPosition.y));
		}
		
		public void RegisterEvents()
		{
			ILocalProfile profile = SocialUtils.GetActive().GetLocalProfile();
			profile.AddCallback(CallbackEventType.ShopChanged, SetInfo);
			profile.AddCallback(CallbackEventType.HeroCardsChanged, SetInfo);
			profile.AddCallback(CallbackEventType.ChestsTimeChanged, UpdateFreeChests);
			PurchasesManager.RegisterSecondsForCardsChange(UpdateCardsCaption, DoChangeCards);
		}

		public void UnregisterEvents()
		{
			ILocalProfile profile = SocialUtils.GetActive().GetLocalProfile();
			profile.RemoveCallback(CallbackEventType.ShopChanged, SetInfo);
			profile.RemoveCallback(CallbackEventType.HeroCardsChanged, SetInfo);
			profile.RemoveCallback(CallbackEventType.ChestsTimeChanged, UpdateFreeChests);
			PurchasesManager.UnregisterSecondsCardsChange(UpdateCardsCaption, DoChangeCards);
		}
		
		public void UpdateAll()
		{
			SetInfo(SocialUtils.GetActive().GetLocalProfile());
		}
		
		public void SetInfo(IProfile profile)
		{
			// Refreshes every section from one profile, then the caption, so one profile event
			// redraws the whole panel.
			ILocalProfile localProfile = profile as ILocalProfile;
			
			UpdateCardsList(localProfile);
			UpdateGemsList(localProfile);
			UpdateChestsGemsList(localProfile);
			UpdateChestsGoldList(localProfile);
			UpdateFreeChests(localProfile);
			
			UpdateCardsCaption();
		}

		public void UpdateCardsCaption()
		{
			cardsCaption.SetValue(PurchasesManager.GetSecondsForCardsChange(), TextValueFormat.MINUTES_SECONDS);
		}
		
		public void UpdateCardsList(ILocalProfile profile)
		{
			ProfileShop.SoulItem[] souls = profile.shop.GetSouls();
			ProfileShop.CardItem[] hcards = profile.shop.GetCards();

			// When both arrays are null the list is hidden and the remembered counts stay
			// unchanged.
			if (hcards == null && souls == null)
			{
				cards.Hide();
				return;
			}
			
			var needUpdate = false;
			// Items are reused in place only when both arrays exist and their lengths match the
			// previous call. Otherwise the list is cleared and rebuilt, including when exactly one
			// array is null.
			if (souls != null && hcards != null && souls.Length == prevSoulsCount && hcards.Length == prevCardsCount)
			{
				needUpdate = true;
			}
			// A null array is remembered as 0, so a later non-empty array of the same kind never
			// counts as unchanged.
			prevSoulsCount = souls != null ? souls.Length : 0;
			prevCardsCount = hcards != null ? hcards.Length : 0;
			
			// One index runs across both loops. With 2 souls and 3 cards, souls reuse items 0 and
			// 1 and cards reuse items 2 to 4, matching the order in which they were first added.
			var index = 0;
			if (needUpdate == false)
			{
				cards.Clear();
			}
			
			if (souls != null)
			{
				// The template is switched before each kind's loop, so soul entries are added from
				// the soul template and card entries from the card template.
				cards.source = cardsSoulSource;
				for (var i = 0; i < souls.Length; i++)
				{
					// Copied into a loop-local variable so each tap callback captures its own
					// product.
					var product = souls[i];
					var item = needUpdate == false ? cards.AddItem<ShopSoulItemComponent>(isReusable: true) : cards.GetItem<ShopSoulItemComponent>(index++);
					item.SetInfo(profile, product, immediately: false);
					item.SetCallback(() => { this.DoSoulBuy(product); });
				}
			}

			if (hcards != null)
			{
				cards.source = cardsCardSource;
				for (var i = 0; i < hcards.Length; i++)
				{
					var product = hcards[i];
					var item = needUpdate == false ? cards.AddItem<ShopCardItemComponent>(isReusable: true) : cards.GetItem<ShopCardItemComponent>(index++);
					item.SetInfo(profile, product, immediately: false);
					item.SetCallback(() => { this.DoCardBuy(product); });
				}
			}
			
			cards.Show();
		}

		public void UpdateGemsList(ILocalProfile profile)
		{
			var products = PurchasesManager.GetProductsGems();
			// SetItems is given the count and fills each item by its index into the products
			// array.
			gemsReal.SetItems<ShopGemsItemComponent>(products.Length, (item, index) =>
			{
				var product = products[index];
				item.SetInfo(product);
				item.SetCallback(() => { this.DoGemsBuy(product); });
			});
		}
		
		public void UpdateFreeChests(IProfile profile)
		{
			var localProfile = profile as ILocalProfile;
			var chests = localProfile.chests;
			// Reads the free chest and rebinds the tap handler on each profile refresh.
			freeChest.SetInfo(chests, chests.GetFreeChest());
			freeChest.SetCallback(DoFreeChestOpen);
		}

		public void UpdateChestsGemsList(ILocalProfile profile)
		{
			var items = profile.shop.GetChestItems();

			if (items == null)
			{
				chestForGems.Hide();
				return;
			}
			
			chestForGems.SetItems<ShopChestGemsItemComponent>(items.Length, (item, index) =>
			{
				var product = items[index];
				item.SetInfo(product);
				item.SetCallback(() => { this.DoChestGemsBuy(product); });
			});
			chestForGems.Show();
		}

		public void UpdateChestsGoldList(ILocalProfile profile)
		{
			var items = profile.shop.GetGoldItems();

			if (items == null)
			{
				goldForGems.Hide();
				return;
			}
			
			goldForGems.SetItems<ShopGoldItemComponent>(items.Length, (item, index) =>
			{
				var product = items[index];
				item.SetInfo(product);
				item.SetCallback(() => { this.DoGoldBuy(product); });
			});
			goldForGems.Show();
		}

		public void DoFreeChestOpen()
		{
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var chests = profile.chests;
			var chest = chests.GetFreeChest();
			
			// A chest that isn't ready only shows the remaining-time hint. A ready one is opened,
			// and the panel is refreshed only when the open succeeds.
			if (chest.ready == true)
			{
				ChestsManager.OpenChest(chest.id, result =>
				{
					if (result == false)
					{

					}
					else
					{
						SetInfo(profile);
					}
				});
			}
			else
			{
				freeChest.ShowTimeHint();
			}
		}
		
		public void DoChangeCards()
		{
			// Called by the card-rotation timer; it rebuilds only the card list, not the other
			// sections.
			UpdateCardsList(SocialUtils.GetActive().GetLocalProfile());
		}

		public void DoGemsBuy(ProductGemsTO product)
		{
			if (SocialUtils.IsOfflineMode() == true)
			{
				// No purchase is attempted in offline mode; the no-internet message is shown
				// instead.
				BaseManager<OfflineManager>.instance.ShowNoInternet();
				return;
			}

			WindowSystem.ShowAsyncLoader(() =>
			{
				PurchasesManager.Purchase(product, (result) =>
				{
					// The loader is hidden whatever the purchase result is.
					WindowSystem.HideAsyncLoader();
				});
			});
		}
		
		public void DoSoulBuy(ProfileShop.SoulItem product)
		{
			WindowSystem.Show<ShopSoulPopupScreen>((x) =>
			{
				x.OnParametersPass(SocialUtils.GetActive().GetLocalProfile(), product);
			});
		}
		
		public void DoCardBuy(ProfileShop.CardItem product)
		{
			WindowSystem.Show<ShopCardPopupScreen>((x) =>
			{
				x.OnParametersPass(SocialUtils.GetActive().GetLocalProfile(), product);
			});
		}

		public void DoChestGemsBuy(ProfileShop.ChestItem product)
		{
			// The editable profile is taken up front so the closure can deduct gems after the
			// server confirms the buy.
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit();
			WindowSystem.Show<ShopConfirmationScreen>((x) =>
			{
				// The confirmation screen is told whether the current gem balance covers the
				// price, e.g. 50 gems against a price of 60 gives false.
				x.OnParametersPass(profile.resources.gems >= product.price, (result) =>
				{
					if (result == true)
					{
						WindowSystem.ShowAsyncLoader(() =>
						{
							NetworkManager.BuyShopFair(product.id, (response) =>
							{
								WindowSystem.HideAsyncLoader();

								// Analytics, the gem deduction and the chest opening run only when
								// the server response has no error. The chest opens with the chest
								// data the server returned.
								if (response.WithError() == false)
								{
									Analytics.SendEvent("Shop", "ChestBuy", product.chestId.ToString(), null, 1);
									profile.SubtractResources(new CostResources()
									{
										gems = product.price
									});
									ChestsManager.OpenChestCustom(product.chestId, response.data.chests);
								}
							});
						});
					}
				});
			});
		}
		
		public void DoGoldBuy(ProfileShop.GoldItem product)
		{
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit();
			WindowSystem.Show<ShopConfirmationScreen>((x) =>
			{
				x.OnParametersPass(profile.resources.gems >= product.price, (result) =>
				{
					if (result == true)
					{
						WindowSystem.ShowAsyncLoader(() =>
						{
							NetworkManager.BuyShopFair(product.id, (response) =>
							{
								WindowSystem.HideAsyncLoader();

								// On success the price is taken from gems and the item's gold
								// amount is added to the local profile; on error the local
								// balances stay as they are.
								if (response.WithError() == false)
								{
									Analytics.SendEvent("Shop", "GoldBuy", product.gold.ToString(), null, 1);
									profile.SubtractResources(new CostResources()
									{
										gems = product.price
									});
									profile.AddResources(new CostResources()
									{
										gold = product.gold
									});
								}
							});
						});
					}
				});
			});
		}
	}
}
