/*
 * Loads chest definitions at late initialization and runs chest opening from profile slots, custom
 * drops and campaign rewards. Each open path resolves a ChestInfo and shows an OpenChestScreen. It
 * then asks the editable local profile to open the chest and either fills the modal with the
 * response or hides it on error. A slot chest that is not ready first goes through a
 * StartChestScreen that offers starting, paying gems or watching a video ad. The static helpers
 * read instance.service, so InitializeLate must have run first.
 */
using MW2.Database.Managers;

namespace MW2.Managers
{
	using Database;
	using UI.Mobile.Craft.OpenChest;
	using UI.Mobile.Craft.StartChest;
	using System;
	using System.Collections;
	using System.Linq;
	using UnityEngine.UI.Windows;
	using ServerApi;
	using SocialPlatforms;
	using UnityEngine;
	using UnityEngine.UI.Windows.Plugins.Ads;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using ModelTO = ServerApi.ModelTO;

	public class ChestsManager : BaseManager<ChestsManager>
	{
		public Service service;

		/// <summary>
		/// The service is created and filled before base initialization continues.
		/// </summary>
		public override IEnumerator InitializeLate(Action callback)
		{
			this.service = new Service();
			this.service.Init();

			return base.InitializeLate(callback);
		}

		public static ChestInfo[] GetItems()
		{
			return instance.service.GetItems();
		}


		public static ChestInfo GetItem(int id)
		{
			return instance.service.GetItem(id);
		}

		/// <summary>
		/// Slot ids of zero or below are used directly as chest client ids. Positive ids are
		/// resolved through the profile's slot chest.
		/// </summary>
		public static ChestInfo GetItemBySlotId(int slotId)
		{
			if (slotId <= 0) return GetItem(slotId);

			var profile = SocialUtils.GetActive().GetLocalProfile(0);
			var profileChest = profile.chests.GetSlotChest(slotId);
			
			return ChestsManager.GetItem(profileChest.clientId);
		}
		
		public static void OpenChest(int slotId, Action<bool> onResult)
		{
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
			// Negative slots, and slots whose chest is ready, skip the start screen and open at
			// once with byGems false.
			if (slotId >= 0)
			{
				var profileChest = ((IProfileChests)profile.chests).GetSlotChest(slotId);
				if (profileChest.ready == false)
				{
					// Both variables are declared before assignment so the lambdas can capture
					// them, and so onOpenByGems can invoke itself again after a gem purchase.
					StartChestScreen startScreen = null;
					Action onOpenByGems = null;
					onOpenByGems = () =>
					{
						// onOpenByGems
						startScreen.SetDisabled();

						var secondsLeft = profileChest.GetSeconds();
						
						// The cost comes from the seconds left at click time. Gems are subtracted
						// locally only after the open reports success.
						var cost = MW2.Math.SecondsToGems(secondsLeft);
						if (profile.resources.gems >= cost)
						{
							startScreen.Hide();
							
							instance.OpenChest_INTERNAL(slotId, true, (result) =>
							{
								if (result == true)
								{
									profile.SubtractResources(new CostResources(0, cost));
								}

								if (onResult != null) onResult(result);
							});

						}
						else
						{
							startScreen.Hide();

							// When gems are short, the screen hides. A successful purchase reruns
							// the whole gems path with a freshly computed cost. A declined
							// purchase never calls onResult.
							PurchasesManager.ShowGemsPopup(result =>
							{
								if (result)
								{
									onOpenByGems.Invoke();
								}
							});
						}
					};

					startScreen = WindowSystem.Show<StartChestScreen>(x =>
					{
						x.OnParametersPass(profileChest, () =>
						{
							//  onStart	
							startScreen.SetDisabled();

							if (profileChest.started == false)
							{
								profile.StartChest(slotId, (res) =>
								{
									if (res.WithError() == false)
									{
										if (onResult != null) onResult(true);
										
										startScreen.Hide();
										
									}
									else
									{
										startScreen.SetEnabled();
										if (onResult != null) onResult(false);
									}
								});
							}

						}, onOpenByGems
						, () =>
						{
							// onOpenByAd
							startScreen.SetDisabled();
							
							Ads.Show("video", null, () =>
							{
								// Success send request
								NetworkManager.OnVideoAdFinished(resp =>
								{
									// After the server call returns, the opening time shrinks by
									// CraftManager's video seconds. A deferred chest-time callback
									// then lets views refresh.
									profile.chests.SubtractOpeningChestTime(CraftManager.GetVideoSeconds());
									
									profile.RaiseCallback(CallbackEventType.ChestsTimeChanged, immediately: false);

									startScreen.SetEnabled();
								});
							}, () =>
							{
								// Fail 
								startScreen.SetEnabled();
							}, () =>
							{
								// Error
								startScreen.SetEnabled();
							});
						});
					});
					// Returning here stops the not-ready path from also reaching the direct open
					// below; onResult comes from the screen callbacks instead.
					return;

				}
				
			}

			instance.OpenChest_INTERNAL(slotId, false, onResult);
		}
		
		private void OpenChest_INTERNAL(int slotId, bool byGems, Action<bool> onResult)
		{
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
			
			var chestInfo = ChestsManager.GetItemBySlotId(slotId);
			
			// If the modal cannot be shown, no open request is sent and onResult is never called.
			var modal = WindowSystem.Show<OpenChestScreen>(x => x.OnParametersPass(chestInfo));
			if (modal != null)
			{
				profile.OpenChest(slotId, byGems, (res) =>
				{
					if (res.WithError() == false)
					{
						modal.SetData(res.data);
						
						if (onResult != null) onResult(true);
					}
					else
					{
						modal.Hide();
						if (onResult != null) onResult(false);
					}
				});
			}
		}

		/// <summary>
		/// Shows one modal per drop in array order, and each drop is applied to the profile.
		/// </summary>
		public static void OpenChestCustom(int chestClientId, ChestDropResponseTO[] chestData)
		{
			for (int i = 0; i < chestData.Length; ++i)
			{
				OpenChestCustom(chestClientId, chestData[i]);
			}
		}

		public static void OpenChestCustom(int chestClientId, ChestDropResponseTO chestData)
		{
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
			
			var chestInfo = ChestsManager.GetItem(chestClientId);
			
			var modal = WindowSystem.Show<OpenChestScreen>(x => x.OnParametersPass(chestInfo));
			// The data is set at once, with no response callback to wait for before the profile
			// applies the drop.
			modal.SetData(chestData);
			
			profile.OpenChestCustom(chestData);
		}

		public static void OpenChestCampaign(int seasonId, int chestId, ChestInfo chestInfo, Action<bool> callback)
		{
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
			
			// The modal appears before the request so it is visible while waiting. On error it
			// hides and callback receives false.
			var modal = WindowSystem.Show<OpenChestScreen>(x => x.OnParametersPass(chestInfo));
			profile.OpenCampaignChest(seasonId, chestId, (response) =>
			{
				if (response.WithError() == false)
				{
					modal.SetData(response.data);

					if (callback != null) callback(true);
				}
				else
				{
					modal.Hide();

					if (callback != null) callback(false);
				}
			});
		}

		/// <summary>
		/// Holds the filtered ChestInfo array. GetItem returns null for an unknown client id and
		/// throws if Init has not filled items.
		/// </summary>
		[System.Serializable]
		public class Service
		{
			private ChestInfo[] items;
			
			public void Init()
			{
				this.items = DatabaseManager.GetFiltered<ChestInfo>();
			}

			public ChestInfo[] GetItems()
			{
				return this.items;
			}

			public ChestInfo GetItem(int id)
			{
				return this.items.FirstOrDefault(x => x.clientId == id);
			}
		}
	}
}
