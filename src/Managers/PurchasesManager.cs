using Assets.Scripts.ProfilerTools;
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using MW2.UI.Mobile.ShopBuyGems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI.Windows;

namespace MW2.Managers
{
	/// <summary>
	/// Static facade over one instance: every static member reads instance fields, so none may run
	/// before the manager exists, and store calls need Initialize to have set storeService.
	/// </summary>
	public class PurchasesManager : BaseManager<PurchasesManager>, IResourceReference
	{
		public enum ViewLayout : byte
		{
			Vertical,
			Horizontal
		}
		private UserShopTO userShop;
		private ShopTO shop;
		private StoreService storeService;

		private ShopInfo[] items;

		private Action secondsForCardsChangeEvent;
		private Action secondsForCardsChangedEvent;
		private float secondsForCardsChange;

		private Action secondsForSaleEvent;
		private Action starterPackCompletedEvent;

		private float secondsForSale;
		private float starterPackSecondsForSale;

		public PurchasesManager()
		{
		}

		/// <summary>
		/// Запрашивает дополнительную информацию.
		/// </summary>
		public static void LoadFairData(Action callback, Action<IResponse> onFailed)
		{
			// The callback always runs, after success or failure; on failure onFailed runs first
			// and the profile's shop is cleared.
			NetworkManager.GetShopFair(result =>
			{
				if (result.WithError())
				{
					SocialUtils.GetActive().GetLocalProfileForEdit().SetShop(null);
					onFailed(result);
				}
				else
				{
					// The card countdown is reset from the server's validSec before the profile is
					// updated, so listeners fired from callback see the new value.
					SetSecondsForCardsChange(result.data.validSec);
					SocialUtils.GetActive().GetLocalProfileForEdit().SetShop(result.data);
				}
				callback();
			});
		}
		public static void OnOfflineModeChanged(bool offlineMode)
		{
			if (instance.storeService != null)
			{
				instance.storeService.OnOfflineModeChanged(offlineMode);
			}
		}

		/// <summary>
		/// Получает информацию о магазине по Id в дб.
		/// </summary>
		/// <param name="clientId">Id в дб.</param>
		public static ShopInfo GetInfo(int clientId)
		{
			return instance.items.FirstOrDefault(x => x.clientId == clientId);
		}

		/// <summary>
		/// Возвращает готов ли Store к работе.
		/// </summary>
		/// <returns>Если истина - готов.</returns>
		public static bool IsReady()
		{
			return instance.storeService.IsReady();
		}

		/// <summary>
		/// Инициализация магазина.
		/// </summary>
		/// <param name="data">Данные о продуктах.</param>
		/// <param name="onComplete">Событие о завершении.</param>
		public static void InitStore(ShopTO data, Action<bool> onComplete)
		{
			// Only avatarBorders and offers are null-guarded; the other arrays must be non-null or
			// AddRange throws.
			if (data.avatarBorders == null)
				data.avatarBorders = new ProductAvatarBorderTO[] { };

			var products = new List<ProductTO>();
			products.AddRange(data.avatarBorders);
			products.AddRange(data.campaignItems);
			products.AddRange(data.gemsItems);
			products.AddRange(data.starterPacks);
			if(data.offers != null)
			{
				products.AddRange(data.offers);
			}

			// Every product kind goes to the store in one call, so a product left out of this list
			// cannot be priced or bought through storeService.
			instance.storeService.Init(products.ToArray(), onComplete);
		}

		/// <summary>
		/// Получает информацию о предложениях.
		/// </summary>
		public static ProductOfferTO[] GetOffers()
		{
			return instance.shop.offers;
		}

		/// <summary>
		/// Получает информацию о предложении по clientId.
		/// </summary>
		public static ProductOfferTO GetOffer(int clientId)
		{
			// Offers match on offerId, not on a product id; null when none matches.
			return instance.shop.offers.FirstOrDefault(x => x.offerId == clientId);
		}

		/// <summary>
		/// A failed purchase completes at once. A successful one first reloads the profile, then
		/// the shop, and reports true even when either reload fails.
		/// </summary>
		private void RefreshAfterPurchase(bool result, Action<bool> onComplete, int dropChestId = 0)
		{
			if (result)
			{
				NetworkManager.GetProfile(profileResponse =>
				{
					if (profileResponse.WithError())
					{
						GameLog.LogError("GetProfile error");
						if (onComplete != null)
						{
							onComplete(result);
						}
					}
					else
					{
						SocialUtils.GetActive().SetLocalProfile(profileResponse.data);

						CraftManager.ShowCargoes();

						// Drops are opened once and then cleared from the local profile so a later
						// refresh does not open them again.
						if (profileResponse.data != null && profileResponse.data.chests != null && profileResponse.data.chests.drops != null)
						{
							ChestsManager.OpenChestCustom(dropChestId, profileResponse.data.chests.drops);
							SocialUtils.GetActive().GetLocalProfileForEdit().chests.ClearDrops();
						}

						RequestShop(shop =>
						{
							if (shop.WithError())
							{
								GameLog.LogError("RequestShop error");
								if (onComplete != null)
								{
									onComplete(result);
								}
							}
							else
							{
								if (onComplete != null)
								{
									onComplete(result);
								}
							}
						});
					}
				});
			}
			else
			{
				if(onComplete != null)
				{
					onComplete(result);
				}
			}
		}

		/// <summary>
		/// Получает секунды для смены карточек в бисмарке.
		/// </summary>
		public static int GetSecondsForCardsChange()
		{
			// The float countdown is floored, e.g. 12.7 remaining seconds reads as 12.
			return Mathf.FloorToInt(instance.secondsForCardsChange);
		}

		/// <summary>
		/// Устанавливает секунды до обновления карточек в бисмарке.
		/// </summary>
		/// <param name="seconds">Количество секунд.</param>
		public static void SetSecondsForCardsChange(int seconds)
		{
			instance.secondsForCardsChange = seconds;
		}

		/// <summary>
		/// Получает секунды до окончания акции.
		/// </summary>
		public static int GetSecondsForSale()
		{
			return Mathf.FloorToInt(instance.secondsForSale);
		}

		/// <summary>
		/// Получает секунды до окончания акции.
		/// </summary>
		public static int GetStarterPackSecondsForSale()
		{
			return Mathf.FloorToInt(instance.starterPackSecondsForSale);
		}

		/// <summary>
		/// Устанавливает секунды до обновления цены.
		/// </summary>
		/// <param name="seconds">Количество секунд.</param>
		public static void SetSecondsForSale(int seconds)
		{
			instance.secondsForSale = seconds;
		}

		/// <summary>
		/// Регистрирует слушателя обновления скидки.
		/// </summary>
		/// <param name="callback">Обратный вызов.</param>
		public static void RegisterSecondsForSale(Action callback)
		{
			instance.secondsForSaleEvent += callback;
		}

		/// <summary>
		/// Отменяет регистрацию слушателя обновления скидки.
		/// </summary>
		/// <param name="callback">Обратный вызов.</param>
		public static void UnregisterSecondsForSale(Action callback)
		{
			instance.secondsForSaleEvent -= callback;
		}

		/// <summary>
		/// Регистрирует слушателя обновления карточек.
		/// </summary>
		/// <param name="secondsForCardsChangeEvent">Обратный вызов до.</param>
		/// <param name="secondsForCardsChangedEvent">Обратный вызов после.</param>
		public static void RegisterSecondsForCardsChange(Action secondsForCardsChangeEvent, Action secondsForCardsChangedEvent)
		{
			instance.secondsForCardsChangeEvent += secondsForCardsChangeEvent;
			instance.secondsForCardsChangedEvent += secondsForCardsChangedEvent;
		}

		/// <summary>
		/// Отменяет регистрацию слушателя обновления карточек.
		/// </summary>
		/// <param name="secondsForCardsChangeEvent">Обратный вызов до.</param>
		/// <param name="secondsForCardsChangedEvent">Обратный вызов после.</param>
		public static void UnregisterSecondsCardsChange(Action secondsForCardsChangeEvent, Action secondsForCardsChangedEvent)
		{
			instance.secondsForCardsChangeEvent -= secondsForCardsChangeEvent;
			instance.secondsForCardsChangedEvent -= secondsForCardsChangedEvent;
		}


		/// <summary>
		/// Регистрирует слушателя завершения скидки на стартовый пак.
		/// </summary>
		/// <param name="starterPackCompletedEvent">Обратный вызов.</param>
		public static void RegisterStarterPackCompleted(Action starterPackCompletedEvent)
		{
			instance.starterPackCompletedEvent += starterPackCompletedEvent;
		}

		/// <summary>
		/// Отменяет регистрацию слушателя завершения скидки на стартовый пак.
		/// </summary>
		/// <param name="starterPackCompletedEvent">Обратный вызов.</param>
		public static void UnregisterStarterPackCompleted(Action starterPackCompletedEvent)
		{
			instance.starterPackCompletedEvent -= starterPackCompletedEvent;
		}

		/// <summary>
		/// Есть ли доступ к стартовому паку.
		/// </summary>
		public static bool IsStarterPackAvailable()
		{
			// Starter pack counts as available only while at least one whole second remains; 0.9 s
			// reads as 0 and is unavailable.
			return GetStarterPackSecondsForSale() > 0;
		}


		/// <summary>
		/// Метод обновляет значения скидки и обновления карточек в бисмарке.
		/// </summary>
		public static void UpdateFairData()
		{
			// Failure is ignored here, and the "changed" listeners fire even if the fair data did
			// not load.
			LoadFairData(() =>
			{
				if (instance.secondsForCardsChangedEvent != null)
				{
					instance.secondsForCardsChangedEvent();
				}
			}, resp => { });
		}


		/// <summary>
		/// Обновляет значения до конца скидки и до обновления карточек в бисмарке.
		/// </summary>
		/// <param name="deltaTime">Время.</param>
		public void UpdateTime(float deltaTime)
		{
			if (starterPackSecondsForSale > 0)
			{
				starterPackSecondsForSale -= deltaTime;
				if (starterPackSecondsForSale <= 0)
				{
					starterPackSecondsForSale = 0.0f;
					// The starter pack event fires once, on the tick that crosses zero; later
					// ticks skip this block.
					if (starterPackCompletedEvent != null)
					{
						starterPackCompletedEvent();
					}
				}
			}

			if (secondsForSale > 0)
			{
				secondsForSale -= deltaTime;
				if (secondsForSale <= 0)
				{
					secondsForSale = 0.0f;
				}
				// The sale event fires on every tick while counting, including the tick that
				// reaches zero.
				if (secondsForSaleEvent != null)
				{
					secondsForSaleEvent();
				}
			}

			if (secondsForCardsChange > 0)
			{
				secondsForCardsChange -= deltaTime;
				if (secondsForCardsChange <= 0)
				{
					secondsForCardsChange = 0.0f;
					// When the card timer hits zero fair data is reloaded; on failure the timer is
					// set to 10 s so the reload is retried after 10 seconds instead of stopping.
					LoadFairData(() =>
					{
						if (secondsForCardsChangedEvent != null)
						{
							secondsForCardsChangedEvent();
						}
					}, resp => { secondsForCardsChange = 10.0f; });
				}

				if (secondsForCardsChangeEvent != null)
				{
					secondsForCardsChangeEvent();
				}
			}
		}
		/// <summary>
		/// Восстановить покупки.
		/// </summary>
		public static void Restore(Action<bool> onComplete)
		{
			instance.storeService.Restore(result => instance.RefreshAfterPurchase(result, onComplete));
		}

		/// <summary>
		/// Покупка продукта.
		/// </summary>
		/// <param name="product">Продукт.</param>
		public static void Purchase(ProductTO product, Action<bool> onComplete, int dropChestId = 0)
		{
			// The sale id is bought only while a sale is running and the product has an idSale;
			// otherwise the regular id, e.g. with 0 s left it always uses product.id.
			instance.storeService.Purchase(GetSecondsForSale() <= 0 || string.IsNullOrEmpty(product.idSale) ? product.id : product.idSale, result => instance.RefreshAfterPurchase(result, onComplete, dropChestId));
		}

		/// <summary>
		/// Получает все продукты гемов.
		/// </summary>
		/// <returns>Продукты.</returns>
		public static ProductGemsTO[] GetProductsGems()
		{
			// Reads the store's product list, not the filtered shop, so it reflects the last
			// InitStore call.
			return instance.storeService.GetProducts().OfType<ProductGemsTO>().ToArray();
		}

		/// <summary>
		/// Получает продукт стартового пака.
		/// </summary>
		/// <returns>Продукт.</returns>
		public static ProductStarterPackTO GetProductStarterPack()
		{
			return instance.storeService.GetProducts().OfType<ProductStarterPackTO>().FirstOrDefault();
		}

		/// <summary>
		/// Получает все продукты кампании.
		/// </summary>
		/// <returns>Продукты.</returns>
		public static ProductCampaignTO[] GetProductsCampaign()
		{
			return instance.shop.campaignItems;
		}

		/// <summary>
		/// Получает продукт по идентификатору группы кампании.
		/// </summary>
		/// <param name="groupId">Идентификатор группы.</param>
		/// <returns>Продукт.</returns>
		public static ProductCampaignTO GetProductByCampaignGroupId(int groupId)
		{
			return instance.shop.campaignItems.FirstOrDefault(x => x.groupId == groupId);
		}


		/// <summary>
		/// Получает все продукты аватарок.
		/// </summary>
		/// <param name="onComplete">Событие результата запроса.</param>
		public static void GetProductAvatarBorders(Action<ProductAvatarBorderTO[]> onComplete)
		{
			// A cached shop is returned as is; otherwise the shop is requested once and this
			// method reruns, or null is passed on error.
			if (instance.shop != null)
			{
				onComplete(instance.shop.avatarBorders);
			}
			else
			{
				RequestShop(result =>
				{
					if (!result.WithError())
					{
						GetProductAvatarBorders(onComplete);
					}
					else
					{
						onComplete(null);
					}
				});
			}
		}

		/// <summary>
		/// Получает продукт по идентификатору группы кампании с предварительным запросом.
		/// </summary>
		/// <param name="groupId">Идентификатор группы.</param>
		/// <param name="onComplete">Событие результата запроса.</param>
		public static void GetProductByCampaignGroupId(int groupId, Action<ProductCampaignTO> onComplete)
		{
			instance.RequestProductWithShop_INTERNAL(p => p.groupId == groupId, onComplete);
		}

		/// <summary>
		/// Получает продукт по идентификатору с предварительным запросом.
		/// </summary>
		/// <param name="productId">Идентификатор продукта.</param>
		/// <param name="onComplete">Событие результата запроса.</param>
		public static void GetProduct(string productId, Action<ProductTO> onComplete)
		{
			instance.RequestProductWithShop_INTERNAL(p => p.id == productId, onComplete);
		}

		/// <summary>
		/// First match of type T wins. If the store has no product list yet, the shop is requested
		/// and the search reruns; null is passed when nothing matches or the request fails.
		/// </summary>
		private void RequestProductWithShop_INTERNAL<T>(Func<T, bool> filter, Action<T> onComplete)
			where T : ProductTO
		{
			var products = storeService.GetProducts();
			if (products != null)
			{
				foreach (var product in products)
				{
					if (product is T)
					{
						var p = product as T;
						if (filter(p))
						{
							onComplete(p);
							return;
						}
					}
				}
				onComplete(null);
			}
			else
			{
				RequestShop(result =>
				{
					if (!result.WithError())
					{
						RequestProductWithShop_INTERNAL(filter, onComplete);
					}
					else
					{
						onComplete(null);
					}
				});
			}
		}

		/// <summary>
		/// Получает цену продукта.
		/// </summary>
		/// <param name="product">Продукт.</param>
		/// <returns>Цена.</returns>
		public static string GetCost(ProductTO product)
		{
			return instance.storeService.GetCost(product.id);
		}

		/// <summary>
		/// Получает значение цены продукта.
		/// </summary>
		/// <param name="product">Продукт.</param>
		/// <returns>Цена.</returns>
		public static decimal GetCostDecimal(ProductTO product)
		{
			return instance.storeService.GetCostDecimal(product.id);
		}

		/// <summary>
		/// Получает цену продукта.
		/// </summary>
		/// <param name="product">Продукт.</param>
		/// <returns>Цена.</returns>
		public static string GetCostSale(ProductTO product)
		{
			// Passes idSale unchanged, which may be null or empty for products without a sale.
			return instance.storeService.GetCost(product.idSale);
		}

		/// <summary>
		/// Был ли произведен платеж по продукту.
		/// </summary>
		/// <param name="product">Продукт.</param>
		/// <returns>Если истина - платеж произведен.</returns>
		public static bool IsPurchased(ProductTO product)
		{
			return instance.IsPurchased_INTERNAL(product);
		}

		/// <summary>
		/// Был ли произведен платеж.
		/// </summary>
		/// <returns>Если истина - платеж произведен.</returns>
		public static bool IsAnyPurchase()
		{
			if (instance.userShop != null && instance.userShop.purchases != null)
			{
				for (var i = 0; i < instance.userShop.purchases.Length; ++i)
				{
					var purchase = instance.userShop.purchases[i];
					if (purchase.purchased)
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool IsPurchased_INTERNAL(ProductTO product)
		{
			if (userShop != null && userShop.purchases != null)
			{
				for (var i = 0; i < userShop.purchases.Length; ++i)
				{
					var purchase = userShop.purchases[i];
					if (purchase.id == product.id)
					{
						// Products of type 0 never count as purchased, whatever the server says.
						// Only the first entry with a matching id is checked.
						return purchase.purchased && product.type != 0;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Shallow copy: the array is new but its elements are shared with the source.
		/// </summary>
		private static T[] CopyArray_INTERNAL<T>(T[] arr)
		{
			if (arr == null)
			{
				return null;
			}

			var result = new T[arr.Length];
			Array.Copy(arr, result, arr.Length);
			return result;
		}

		/// <summary>
		/// Запрашивает информацию о магазине продуктов.
		/// </summary>
		/// <param name="callback">Обратный вызов.</param>
		public static void RequestShop(Action<ResponseData<ShopTO>> callback)
		{
			NetworkManager.GetProductList(products =>
			{
				if (!products.WithError())
				{
					var shop = new ShopTO();
					shop.avatarBorders = CopyArray_INTERNAL(products.data.avatarBorders);
					shop.campaignItems = CopyArray_INTERNAL(products.data.campaignItems);
					shop.gemsItems = CopyArray_INTERNAL(products.data.gemsItems);
					shop.offers = CopyArray_INTERNAL(products.data.offers);
					shop.starterPacks = CopyArray_INTERNAL(products.data.starterPacks);
					shop.version = products.data.version;
					// The shop is stored before purchases load, so it holds the unfiltered
					// catalogue until filtering finishes and remains so if the purchases request
					// fails.
					instance.shop = shop;

					NetworkManager.GetMyPurchases(purchases =>
					{
						if (!purchases.WithError())
						{
							var userShop = purchases.data;
							instance.userShop = userShop;
							// The sale countdown is taken from the purchases response on every
							// shop request, overwriting any running value.
							instance.secondsForSale = userShop.saleSecs;

							// Only campaign items the player's purchases mark visibleInShop are
							// kept; items missing from purchases are dropped.
							var campaignItems = new List<ProductCampaignTO>();
							for (int i = 0; i < products.data.campaignItems.Length; ++i)
							{
								var campaignItem = products.data.campaignItems[i];
								for (int j = 0; j < userShop.purchases.Length; ++j)
								{
									var userPurchase = userShop.purchases[j];
									if (userPurchase.visibleInShop && campaignItem.id == userPurchase.id)
									{
										campaignItems.Add(campaignItem);
										break;
									}
								}
							}

							products.data.campaignItems = campaignItems.ToArray();
							shop.campaignItems = CopyArray_INTERNAL(products.data.campaignItems);

							var starterPacks = new List<ProductStarterPackTO>();
							for (int i = 0; i < products.data.starterPacks.Length; ++i)
							{
								var starterPack = products.data.starterPacks[i];
								for (int j = 0; j < userShop.purchases.Length; ++j)
								{
									var userPurchase = userShop.purchases[j];

									if (userPurchase.visibleInShop && starterPack.id == userPurchase.id)
									{
										// The starter pack timer comes from the matching purchase;
										// with several visible packs the last one wins.
										instance.starterPackSecondsForSale = userPurchase.saleSecs;
										starterPacks.Add(starterPack);
										break;
									}
								}
							}

							products.data.starterPacks = starterPacks.ToArray();
							shop.starterPacks = CopyArray_INTERNAL(products.data.starterPacks);

							// The callback waits for store init but ignores its result, so callers
							// get success even if the store failed to start.
							InitStore(products.data, initResult =>
							{
								callback(products);
							});
						}
						else
						{
							// Products loaded but purchases failed, so the error is put on the
							// products response to make the caller see a failure.
							products.error = new Error() { code = ErrorCode.INTERNAL_ERROR };
							callback(products);
						}
					});
				}
				else
				{
					callback(products);
				}
			});
		}

		/// <summary>
		/// Получает версию информации магазина.
		/// </summary>
		public static int GetVersion()
		{
			// 0 means no shop has loaded yet.
			if (instance.shop == null) return 0;
			return instance.shop.version;
		}
		/// <summary>
		/// Запрос на открытие попапа покупки гемов.
		/// </summary>
		/// <param name="callback">Обратный вызов.</param>
		public static  void ShowGemsPopup(Action<bool> callback)
		{
			WindowSystem.Show<ShopBuyGemsScreen>(window => window.OnParametersPass(callback));
		}

		/// <summary>
		/// Вызов после авторизации.
		/// </summary>
		public override IEnumerator InitializeAfterAuth(Action callback)
		{
			// Shop and fair data finish loading before the base initialization runs.
			yield return OnAuthComplete();
			yield return base.InitializeAfterAuth(callback);
		}

		private IEnumerator OnAuthComplete()
		{
			var loaded1 = false;
			RequestShop((ResponseData<ShopTO> result) =>
			{
				// Items are read from the database whether or not the shop request succeeded.
				items = DatabaseManager.GetFiltered<ShopInfo>();
				loaded1 = true;
			});

			while (!loaded1) yield return (object)(null);

			var loaded2 = false;
			LoadFairData(() =>
			{
				loaded2 = true;
			}, result =>
			{
				// Fair data failure is only logged; startup continues.
				GameLog.LogError(result.error.text);
				loaded2 = true;
			});

			while (!loaded2) yield return (object)(null);
		}

		public override IEnumerator Initialize(Action callback)
		{
			OfflineManager.onModeChanged += OnOfflineModeChanged;
			// Until a real service replaces it, store calls go to this placeholder.
			storeService = new NullStoreService();
			return base.Initialize(callback);
		}
	}
}
