/*
 * Holds the server-provided crafting tables and exposes them through static helpers: per-level
 * hero costs and experience, per-chest reward ranges, and the rates for recharging heroes with
 * gems or video. The tables load in a coroutine during late initialization and again after each
 * authentication, with two server requests running in parallel that fill the nested Service and a
 * few rate fields. The static methods read through the singleton instance, so they depend on that
 * load having completed. It also maps reward cargo to its gift payload, performs a paid hero
 * recharge and opens the gifts screen for pending cargo.
 */
using Assets.Scripts.ProfilerTools;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Other.Gifts;
using MW2.ServerApi.Gifts;
using UnityEngine.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Type = MW2.ServerApi.Gifts.Type;

namespace MW2.Managers {

	public class CraftManager : BaseManager<CraftManager> {

		[Serializable]
		public class Service {

			[Serializable]
			public class Item {
				public int heroLevel;
				public int cards;
				public int gold;
				public int exp;
			}

			[Serializable]
			public class Chest {

				[Serializable]
				public class Range {
					public int min;
					public int max;
					public Range(int min, int max) {
						this.min = min;
						this.max = max;
					}
				}

				public int clientId;
				public Range gold;
				public Range cards;
				public Range souls;
				public Range gems;
			}

			Item[] heroes;
			Chest[] chests;

			public void Init() {
				
			}

			public void SetInfo(CraftDataTO data) {
				heroes = new Item[data.heroes.Length];
				for (var i = 0; i < heroes.Length; i++) {
					var item = new Item();
					var serverItem = data.heroes[i];
					item.heroLevel = serverItem.level;
					item.cards = serverItem.cards;
					item.gold = serverItem.gold;
					item.exp = serverItem.exp;
					heroes[i] = item;
				}
			}

			public void SetInfo(ChestDataTO data) {
				chests = new Chest[data.chests.Length];
				for (var i = 0; i < chests.Length; i++) {
					var chest = new Chest();
					var serverChest = data.chests[i];
					chest.clientId = serverChest.id;
					chest.gold = new Chest.Range(serverChest.gold.min, serverChest.gold.max);
					chest.cards = new Chest.Range(serverChest.cards.min, serverChest.cards.max);
					chest.souls = new Chest.Range(serverChest.souls.min, serverChest.souls.max);
					chest.gems = new Chest.Range(serverChest.gems.min, serverChest.gems.max);
					chests[i] = chest;
				}
			}

			public Chest.Range GetChestSoulsRange(int clientId) {
				// Returns null when no chest has this id, so callers must check before reading min
				// or max.
				var chest = chests.FirstOrDefault(x => x.clientId == clientId);
				if (chest != null) {
					return chest.souls;
				}
				return null;
			}

			public Chest.Range GetChestGemsRange(int clientId) {
				var chest = chests.FirstOrDefault(x => x.clientId == clientId);
				if (chest != null) {
					return chest.gems;
				}
				return null;
			}

			public Chest.Range GetChestGoldRange(int clientId) {
				var chest = chests.FirstOrDefault(x => x.clientId == clientId);
				if (chest != null) {
					return chest.gold;
				}
				return null;
			}

			public Chest.Range GetChestCardsRange(int clientId) {
				var chest = chests.FirstOrDefault(x => x.clientId == clientId);
				if (chest != null) {
					return chest.cards;
				}
				return null;
			}

			public int GetCardsCost(int heroLevel) {
				// A hero level missing from the table yields 0 rather than an error, as do the
				// gold and experience lookups below.
				var item = heroes.FirstOrDefault(x => x.heroLevel == heroLevel);
				if (item != null) {
					return item.cards;
				}
				return 0;
			}

			public int GetGoldCost(int heroLevel) {
				var item = heroes.FirstOrDefault(x => x.heroLevel == heroLevel);
				if (item != null) {
					return item.gold;
				}
				return 0;
			}

			public int GetExp(int heroLevel) {
				var item = heroes.FirstOrDefault(x => x.heroLevel == heroLevel);
				if (item != null) {
					return item.exp;
				}
				return 0;
			}

		}

		public Service service;

		float convertSecondsToGemsRate;
		float videoSeconds;
		int videoCharges;
		float chargeInGems;
		public CraftManager() {
		}

		public override IEnumerator InitializeLate(Action callback) {
			// The service must exist before InitializeCraftData runs, because the response
			// callbacks write into it.
			service = new Service();
			service.Init();

			yield return InitializeCraftData();

			// The base call comes after the tables load, so initialization completes only with the
			// data in place.
			yield return base.InitializeLate(callback);
		}

		// Loaded again after each login, as HeroesManager does with the heroes: a game started offline holds the offline
		// tables until it logs in online.
		public override IEnumerator InitializeAfterAuth(Action callback) {
			yield return InitializeCraftData();
			yield return base.InitializeAfterAuth(callback);
		}

		IEnumerator InitializeCraftData() {

			// Both requests are sent at once; each callback sets its own flag only on success.
			var loaded1 = false;
			NetworkManager.GetCraftInfo(response => {
				if (!response.WithError()) {
					service.SetInfo(response.data);
					loaded1 = true;
				} else {
					GameLog.LogError(response.error.text);
					GameManager.RaiseError(response);
				}
			});

			var loaded2 = false;
			NetworkManager.GetChestData(response => {
				if (!response.WithError()) {
					service.SetInfo(response.data);
					videoSeconds = response.data.videoSeconds;
					videoCharges = response.data.videoCharges;
					// Besides the chest table, this response carries the video recharge settings
					// and the two gem rates read by the static getters.
					convertSecondsToGemsRate = response.data.gemSeconds;
					chargeInGems = response.data.chargeGems;
					loaded2 = true;
				} else {
					GameLog.LogError(response.error.text);
					GameManager.RaiseError(response);
				}
			});

			// Polls once per frame until both tables have arrived; a failed request logs and
			// raises its error and leaves its flag false, so the wait does not end on its own.
			while (!loaded1 || !loaded2) {
				yield return null;
			}
		}
		
		public static Service.Chest.Range GetChestGemsRange(int clientId) {
			return instance.service.GetChestGemsRange(clientId);
		}

		public static Service.Chest.Range GetChestSoulsRange(int clientId) {
			return instance.service.GetChestSoulsRange(clientId);
		}

		public static Service.Chest.Range GetChestGoldRange(int clientId) {
			return instance.service.GetChestGoldRange(clientId);
		}

		public static Service.Chest.Range GetChestCardsRange(int clientId) {
			return instance.service.GetChestCardsRange(clientId);
		}

		public static int GetCardsCost(int heroLevel) {
			return instance.service.GetCardsCost(heroLevel);
		}

		public static int GetGoldCost(int heroLevel) {
			return instance.service.GetGoldCost(heroLevel);
		}

		public static int GetExp(int heroLevel) {
			return instance.service.GetExp(heroLevel);
		}

		public static int GetGemsPerCharge(int charges) {
            // Rounds up so partial gems are charged in full: at 1.5 gems per charge, 3 charges
            // cost ceil(4.5) = 5.
            return Mathf.CeilToInt(instance.chargeInGems * charges);
		}

		public static int GetVideoCharges() {
			return instance.videoCharges;
		}

		public static float GetVideoSeconds() {
			return instance.videoSeconds;
		}

		public static float GetCovertSecondsToGemsRate() {
			return instance.convertSecondsToGemsRate;
		}

		public static GiftBase GetGift(CargoTO reward) {
			GiftBase gift = null;
			// Picks the payload field matching the numeric type; a type with no case here returns
			// null.
			switch ((Type)reward.type) {
				case Type.Gold:
					gift = reward.gold;
				break;
				case Type.Gems:
					gift = reward.gems;
				break;
				case Type.Soul:
					gift = reward.soul;
				break;
				case Type.Border:
					gift = reward.border;
				break;
				case Type.Avatar:
					gift = reward.avatar;
				break;
				case Type.Card:
					gift = reward.card;
				break;
				case Type.Chest:
					gift = reward.chest;
				break;
				case Type.Trophy:
					gift = reward.trophy;
				break;
				case Type.Rating:
					gift = reward.rating;
				break;
			}
			return gift;
		}

		public static void DoRecharge(LocalProfile profile, ProfileHero profileHero, Action onStartCharge = null, Action onEndChange = null) {
			
			// The gem cost scales with the count from GetRemaining and is computed fresh on each
			// call.
			var charges = profileHero.charges.GetRemaining();
			var rechargeCost = GetGemsPerCharge(charges);
			if (profile.resources.gems >= rechargeCost) {
				if (onStartCharge != null) {
					onStartCharge();
				}
				NetworkManager.CraftCharge(response => {
					if (!response.WithError()) {
						
						// Gems are subtracted and charges filled locally only after the server
						// accepts, so a failed request leaves the profile untouched.
						profile.SubtractResources(new CostResources { gems = rechargeCost });

						profile.SetHeroesChargeMax(profileHero.info.clientId);
					}

					// Runs on success and on error alike, so callers can end any waiting state
					// begun in onStartCharge.
					if (onEndChange != null) {
						onEndChange();
					}
				});
			} else {
				
				// With too few gems the purchase popup opens; a positive result retries the whole
				// recharge, recomputing the cost and checking gems again, while a negative one
				// ends without calling either callback.
				PurchasesManager.ShowGemsPopup((result) => {
					
					if (result) {
						DoRecharge(profile, profileHero, onStartCharge, onEndChange);
					}
				});
			}
		}

		public static void ShowCargoes() {
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var cargoes = profile.cargoes;
			
			// The gifts screen opens only when the active profile has at least one pending cargo,
			// and the list is handed to it as its parameters.
			if (cargoes != null && cargoes.Count > 0) {
				WindowSystem.Show<GiftsScreen>(x => {
					x.OnParametersPass(cargoes);
				});
			}
		}
	}
}
