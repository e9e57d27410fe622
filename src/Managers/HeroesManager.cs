/*
 * Builds the client's hero list by merging database HeroInfo records with the server's hero list
 * into HeroItem entries. InitializeLate loads the database records and a first server list.
 * InitializeAfterAuth reloads it, sorts it by orderIndex, appends heroes with negative client ids
 * as always playable, and subscribes to soul changes. A soul change or an UpgradeHero call levels
 * a hero up in the local profile, shows the upgraded screen and refetches the profile. The static
 * lookups read the instance's items array and are valid only after initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.Craft.HeroUpgraded;
using MW2.UI.Mobile.Craft.OpenChest;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Managers
{
	public class HeroesManager : BaseManager<HeroesManager>
	{
		/// <summary>
		/// Database hero records, including those with negative client ids, which never receive
		/// server data.
		/// </summary>
		public HeroInfo[] heroes = null;

		[Serializable]
		public class HeroItem
		{
			[Serialization.SerializationLink]
			public HeroInfo info;
			public bool canPlayForFree;
			public int[] souls;

			public HeroItem()
			{
			}

			public HeroItem(HeroInfo info, bool canPlayForFree, int[] souls = null)
			{
				this.info = info;
				this.canPlayForFree = canPlayForFree;
				this.souls = souls;
			}

			/// <summary>
			/// The level is used directly as the index, not level minus one. With souls {10, 20,
			/// 30}, level 0 gives 10, level 2 gives 30, and level 3 gives -1, as does any level
			/// when souls is null.
			/// </summary>
			public int GetSoulsByLevel(int level)
			{
				int num = level;
				if (this.souls != null && num >= 0 && num < this.souls.Length)
				{
					return this.souls[num];
				}
				return -1;
			}
		}

		public HeroesManager.HeroItem[] items = null;

		private IEnumerator LoadHeroes()
		{
			ResponseData<HeroResponseTO> response = null;
			bool complete = false;

			NetworkManager.GetHeroesList(delegate(ResponseData<HeroResponseTO> x) {
				response = x;
				complete = true;
			});

			// Polls once per frame until the network callback sets complete.
			while (!complete)
			{
				yield return null;
			}

			// On error, items is left as it was before the load.
			if (response != null && !response.WithError())
			{
				InitializeHeroes(response.data.heroes);
			}
			else
			{
				if (response != null)
				{
					Assets.Scripts.ProfilerTools.GameLog.LogError(response.error.text);
				}
				
				GameManager.RaiseError(response);
			}
		}

		private void InitializeHeroes(List<HeroResponseTO.Hero> heroes)
		{
			// Existing items are refreshed in place so that references held elsewhere stay valid.
			// The array is rebuilt on each load and existing items are matched by client id.
			HeroItem[] previousItems = this.items ?? new HeroItem[0];
			this.items = new HeroItem[this.heroes.Length];
			
			int itemCount = 0;
			// Example: database ids {-1, 3, 5} with only id 3 returned by the server. Id -1 is
			// skipped, id 3 fills slot 0, and id 5 gets an empty HeroItem in slot 1. The final
			// filter keeps only the item for id 3.
			for (int i = 0; i < this.heroes.Length; ++i)
			{
				HeroInfo heroDbInfo = this.heroes[i];

				if (heroDbInfo.clientId < 0 || itemCount >= this.items.Length)
				{
					continue;
				}
				
				HeroResponseTO.Hero hero = heroes.FirstOrDefault(item => item.clientId == heroDbInfo.clientId);

				if (hero != null)
				{
					this.items[itemCount] = previousItems.FirstOrDefault(item => item != null && item.info != null && item.info.clientId == heroDbInfo.clientId);
					if (this.items[itemCount] != null)
					{
						this.items[itemCount].canPlayForFree = hero.unlocked;
						this.items[itemCount].info = heroDbInfo;
						this.items[itemCount].souls = hero.souls;
					}
					else
					{
						this.items[itemCount] = new HeroItem(heroDbInfo, hero.unlocked, hero.souls);
					}
				}
				else
				{
					// A database hero the server does not list gets an item with null info, which
					// the filter at the end removes.
					if (this.items[itemCount] == null)
					{
						this.items[itemCount] = new HeroItem();
					}
				}

				itemCount++;
			}

			this.items = this.items.Where(item => item != null && item.info != null).ToArray();
		}
		
		public override IEnumerator InitializeLate(Action callback)
		{
			this.heroes = DatabaseManager.GetFiltered<HeroInfo>();
			// Clearing items first means the load finds no previous items and creates every item
			// anew.
			this.items = null;
			
			yield return LoadHeroes();
			
			yield return base.InitializeLate(callback);
		}

		public override IEnumerator InitializeAfterAuth(Action callback)
		{
			SocialUtils.GetActive().GetLocalProfile().AddCallback(CallbackEventType.HeroSoulsChanged, OnSoulsChanged);
			yield return LoadHeroes();

			// Every item has non-null info here because InitializeHeroes filters out null info.
			List<HeroItem> result = this.items.OrderBy(x => { return x.info.orderIndex; }).ToList();

			IEnumerable<HeroInfo> neutralHeroes = this.heroes.Where(x => { return x.clientId < 0; });

			foreach (HeroInfo heroInfo in neutralHeroes)
			{
				// These items have no souls, so GetSoulsByLevel returns -1 for them.
				result.Add(new HeroItem(heroInfo, true, null));
			}

			this.items = result.ToArray();
			
			yield return base.InitializeAfterAuth(callback);
		}
		
		private void OnSoulsChanged(IProfile profile)
		{
			List<ProfileHero> profileHeroes = profile.heroes;
			
			for (int i = 0; i < profileHeroes.Count; i++)
			{
				int ind = i;
				
				// A hero that is not bought but has maximum souls is leveled up automatically,
				// without a result callback.
				if (profileHeroes[ind].IsBought() == false && profileHeroes[ind].IsSoulsMax())
				{
					UpgradeHero_INTERNAL(profile as LocalProfile, profileHeroes[ind]);
				}
			}
		}
		
		public static void UpgradeHero(ProfileHero profileHero, Action<bool> callback)
		{
			// Returns at once for negative client ids, and callback is not invoked.
			if (profileHero.info.clientId < 0)
			{
				return;
			}
			
			LocalProfile myProfile = SocialUtils.GetActive().GetLocalProfileForEdit();
			
			NetworkManager.Craft(profileHero.info.clientId, (ResponseData<global::MW2.ServerApi.ModelTO> res) => {
				if (!res.WithError())
				{
					if (!UpgradeHero_INTERNAL(myProfile, profileHero, callback))
					{
						callback(false);
					}
				}
				else
				{
					callback(false);
				}
			});
		}

		private static bool UpgradeHero_INTERNAL(LocalProfile profile, ProfileHero profileHero, Action<bool> callback = null)
		{
			// Returns true as soon as the local level-up succeeds. callback receives its result
			// later, after the profile is refetched.
			if (profile.HeroLevelUp(profileHero.info))
			{
				OpenChestScreen openChestScreen = WindowSystem.FindOpened<OpenChestScreen>();
				
				// If a chest screen is open, the upgraded screen waits until that screen starts
				// hiding, so the two are not shown together.
				if (openChestScreen != null)
				{
					openChestScreen.events.RegisterOnce(WindowEventType.OnHideBegin, delegate {
						WindowSystem.Show<HeroUpgradedScreen>(x => {
							x.OnParametersPass(profileHero);
						});
					});
				}
				else
				{
					WindowSystem.Show<HeroUpgradedScreen>(x => {
						x.OnParametersPass(profileHero);
					});
				}
				
				NetworkManager.GetProfile(profileResponse => {
					if (!profileResponse.WithError())
					{
						SocialUtils.GetActive().SetLocalProfile(profileResponse.data);
						if (callback != null)
						{
							callback(true);
						}
					}
					else
					{
						if (callback != null)
						{
							callback(false);
						}
					}
				});
				
				return true;
			}
			return false;
		}

		public static HeroItem GetRandomItem()
		{
			var items = GetItems(x =>
			                     {
				bool should = true;
				ProfileHero profileHero = SocialUtils.GetActive().GetLocalProfile().GetHeroItem(x.info);
				bool test1 = profileHero != null && profileHero.CanPlay();

				// Keeps items with info and at least one skill whose profile hero exists and
				// CanPlay returns true. Random.Range with int arguments excludes its upper bound,
				// so the index stays within the filtered array.
				return x.info != null && x.info.skills.Length > 0 && test1 == should;
			});

			return items[UnityEngine.Random.Range(0, items.Length)];
		}

		public static HeroInfo GetInfo(int clientId, int level = 1)
		{
			var item = GetItem(clientId);
			if (item == null)
			{
				return null;
			}
			
			// Follows the nextLevel chain level minus one times. Level 3 takes two steps, and
			// level 1 or lower returns the base info. A chain that is too short yields its last
			// level.
			int levelIndex = (level-1);
			var src = item.info;
			int n = 0;
			
			while (n < levelIndex && src.nextLevel != null)
			{
				src = src.nextLevel;
				n++;
			}
			
			if (n == levelIndex)
			{
				return src;
			}
			
			return src;
		}

		public static HeroItem GetItem(int clientId)
		{
			return GetAllItems().FirstOrDefault(item => item.info.clientId == clientId);
		}
		
		public static HeroItem[] GetLockedItems()
		{
			return GetAllItems().Where(x => !x.canPlayForFree).ToArray();
		}
		
		public static HeroItem[] GetItems()
		{
			return GetItems(null);
		}
		
		public static HeroItem[] GetAllItems()
		{
			// Returns the manager's own array, not a copy.
			return instance.items;
		}

		public static HeroItem[] GetItems(Func<HeroItem, bool> predicate)
		{
			return instance.items.Where((info) =>
			{
				// The item with client id 90 is hidden when the profile has hero90, the hero is
				// not bought and GetSecondsHero90 is zero or less. With a null predicate, every
				// other item is kept.
				if (info.info.clientId == 90)
				{
					LocalProfile profile0 = SocialUtils.GetActive().GetLocalProfileForEdit();
					
					if (profile0.hero90 != null)
					{
						long secondsHero90 = profile0.GetSecondsHero90();
						ProfileHero hero = profile0.GetHeroItem(info.info.clientId);

						if (hero != null && hero.bought == false && secondsHero90 <= 0)
						{
							return false;
						}
					}
				}

				return predicate == null ? true : predicate(info);
			}).ToArray();
		}
	}
}
