/*
 * Gives the rest of the game one static entry point for every server request: each helper packs
 * its arguments into a transfer object, sends it through the primary player's Connector, and hands
 * the response to an optional callback. A singleton instance owns up to four Connector components,
 * one per local player slot; slot 0 is created during Initialize and further slots are created on
 * demand when a login runs for that player index. Login builds a full device and client
 * description, stores the session token and hosts on success, and keeps or clears a persisted
 * secure link depending on the outcome. Entry-point and server-check calls can also run as
 * coroutines that wait, frame by frame, for the response.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.Replays;
using MW2.Managers.SocialPlatforms;
using static MW2.Managers.SocialPlatforms.BinData.Campaign;
using MW2.ServerApi;
using MW2.UI.Social.Login;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.GameData;
using Steamworks;

namespace MW2.Managers
{
	/// <summary>
	/// Singleton built on BaseManager; the instance holds the connector slots and the time-sync
	/// client, and the static methods below reach them through NetworkManager.instance.
	/// </summary>
	public class NetworkManager : BaseManager<NetworkManager>
	{
		/// <summary>
		/// Indexed by local player slot and allocated with length 4 in Initialize, so valid indices
		/// are 0 to 3. Slots other than 0 stay null until a login for that index creates them, and
		/// Logout sets them back to null.
		/// </summary>
		public Connector[] connectors;
		/// <summary>
		/// Always slot 0, the primary player. Every static request wrapper uses this property, so
		/// Initialize must have run first or the array access fails.
		/// </summary>
		public Connector connector
		{
			get
			{
				return this.connectors[0];
			}
		}
		/// <summary>
		/// Created in Initialize and advanced once per frame from Update.
		/// </summary>
		public MW2.Managers.Network.TimeSyncClient timeSyncClient;
		/// <summary>
		/// First SettingsBoard record from the database, looked up with no filter.
		/// </summary>
		public SettingsBoard board;

		/// <summary>
		/// Order matters: the connector array and slot 0 must exist before the user context is
		/// loaded and before the base initialization runs the callback, since later systems may
		/// start issuing requests right after.
		/// </summary>
		public override IEnumerator Initialize(Action callback)
		{
			this.board = DatabaseManager.GetFilteredFirst<SettingsBoard>(null);
			this.timeSyncClient = new MW2.Managers.Network.TimeSyncClient();

			this.connectors = new Connector[4];
			// Only the primary slot is created up front; slots 1 to 3 are created lazily by
			// Auth_INTERNAL.
			this.InitConnector(0);

			UsersManager.LoadContext();
			// Returns the base class enumerator, so the caller drives the rest of the
			// initialization as a coroutine.
			return base.Initialize(callback);
		}

		/// <summary>
		/// Idempotent: returns early when the slot already holds a connector, so repeated logins
		/// for the same player reuse it. The index must be within 0 to 3 or the array access
		/// throws.
		/// </summary>
		private void InitConnector(int index = 0)
		{
			if (this.connectors[index] != null)
			{
				return;
			}

			// The Connector is added as a component on this manager's GameObject, so its lifetime
			// follows that object unless Logout destroys it.
			this.connectors[index] = gameObject.AddComponent<Connector>();
			// The logout lambda reads connectors[index] when it runs, not when it is created, so
			// it reports whatever connector occupies the slot at that time. Errors are routed to
			// GameManager.RaiseError.
			this.connectors[index].Init(() => OnLogout(this.connectors[index]), GameManager.RaiseError);
		}

		/// <summary>
		/// Tears down a secondary player's session: notifies OnLogout, destroys the Connector
		/// component, clears the slot, then tells the active social platform to log out that index.
		/// </summary>
		public void Logout(int index)
		{
			// Slot 0 is never removed here, which keeps the connector property valid for all
			// static wrappers.
			if (index == 0)
			{
				return;
			}

			// An empty slot is a no-op, so calling Logout twice for the same index is harmless.
			if (this.connectors[index] == null)
			{
				return;
			}
			OnLogout(this.connectors[index]);
			Destroy(this.connectors[index]);
			this.connectors[index] = null;
			SocialUtils.GetActive().LogoutByIndex(index);
		}

		/// <summary>
		/// Unity calls this every frame; the null check covers frames before Initialize has created
		/// the client.
		/// </summary>
		public void Update()
		{
			if (this.timeSyncClient != null)
			{
				this.timeSyncClient.Update();
			}
		}

		/// <summary>
		/// Has no body, so both the callback registered in InitConnector and the call from Logout
		/// have no further effect.
		/// </summary>
		public void OnLogout(Connector conector)
		{
		}
		
		/// <summary>
		/// Joins five SystemInfo values with semicolons in a fixed order: model, device type,
		/// system memory, graphics memory, operating system. A handheld with 4096 system and 1024
		/// graphics memory gives model;Handheld;4096;1024;&lt;os text&gt;.
		/// </summary>
		public static string GetDeviceInfo()
		{
			return string.Format("{0};{1};{2};{3};{4}", SystemInfo.deviceModel, SystemInfo.deviceType, SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize, SystemInfo.operatingSystem);
		}

		/// <summary>
		/// Leading marker of every client password hash built by ConvertToClientPassHash.
		/// </summary>
		private static string M1_SALT_PREFIX = "$m1$";

		/// <summary>
		/// Maps the runtime platform to a store name sent with entry-point, login and purchase
		/// requests. Desktop builds report SteamMarket only when the active social platform is the
		/// Steam one, otherwise unknown; iPhone and tvOS share AppleStore.
		/// </summary>
		public static string GetCurrentMarket()
		{
			RuntimePlatform platform = Application.platform;
			string result = string.Empty;
			switch (platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.tvOS:
					result = "AppleStore";
					break;
				case RuntimePlatform.Android:
					result = "GooglePlay";
					break;
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.LinuxPlayer:
					result = "unknown";
					if (SocialUtils.GetActive() is SteamSocialPlatform)
					{
						result = "SteamMarket";
					}
					break;
				case RuntimePlatform.Switch:
					result = "SwitchMarket";
					break;

				default:
					result = "unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Same platform mapping as GetCurrentMarket but yields the platform tag; unlike the
		/// market, tvOS is kept separate from iPhone. Desktop builds report steam under the Steam
		/// social platform and standalone otherwise.
		/// </summary>
		public static string GetCurrentPlatform()
		{
			RuntimePlatform platform = Application.platform;
			string result = string.Empty;
			switch (platform)
			{
				case RuntimePlatform.IPhonePlayer:
					result = "ios";
					break;
				case RuntimePlatform.Android:
					result = "android";
					break;
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.LinuxPlayer:
					result = "standalone";
					if (SocialUtils.GetActive() is SteamSocialPlatform)
					{
						result = "steam";
					}
					break;
				case RuntimePlatform.tvOS:
					result = "tvos";
					break;
				case RuntimePlatform.Switch:
					result = "nswitch";
					break;

				default:
					result = "unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Requires both the primary connector and the chat connection; either being down reports
		/// false.
		/// </summary>
		public static bool IsConnected()
		{
			return NetworkManager.instance.connector.IsConnected() && ChatManager.instance.IsConnected();
		}

		/// <summary>
		/// Like most wrappers below, wraps the callback in a lambda that checks for null, so
		/// callers may pass null while the Connector always receives a non-null delegate.
		/// </summary>
		public static void DeleteAccount(Action<IResponse> callback)
		{
			NetworkManager.instance.connector.DeleteAccount(r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		public static void CraftCharge(Action<ResponseData<ChargeResponseTO>> callback)
		{
			NetworkManager.instance.connector.CraftCharge(r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		public static void RouletteInit(Action<ResponseData<RouletteResponseTO>> callback)
		{
			NetworkManager.instance.connector.RouletteInit(r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		public static void RouletteSpin(Action<ResponseData<RouletteSpinResponseTO>> callback)
		{
			NetworkManager.instance.connector.RouletteSpin(r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		public static void RouletteClose(Action<ResponseData<RouletteCloseResponseTO>> callback)
		{
			NetworkManager.instance.connector.RouletteClose(r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		/// <summary>
		/// The cargo index is passed straight to the connector; the response is typed as a
		/// roulette-close result.
		/// </summary>
		public static void OpenCargo(int index, Action<ResponseData<RouletteCloseResponseTO>> callback)
		{
			NetworkManager.instance.connector.OpenCargo(index, r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		public static void RateUsShown(Action<IResponse> callback = null)
		{
			NetworkManager.instance.connector.RateUsShown(r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		/// <summary>
		/// Packs the client and hero ids into one transfer object; the callback is optional.
		/// </summary>
		public static void OfferActivate(int clientId, int heroId, Action<IResponse> callback = null)
		{
			var to = new OfferActivateTO();
			to.clientId = clientId;
			to.heroId = heroId;

			NetworkManager.instance.connector.OfferActivate(to, r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		/// <summary>
		/// The slot id is wrapped in an IdTO, the shared single-id payload also used by Craft and
		/// the video-ad calls.
		/// </summary>
		public static void StartChest(int slotId, Action<IResponse> callback)
		{
			IdTO to = new IdTO(slotId);
			NetworkManager.instance.connector.StartChest(to, r =>
			{
				if (callback != null)
				{
					callback(r);
				}
			});
		}

		/// <summary>
		/// Passes the callback straight through without the null-checking lambda, so a null
		/// callback reaches the Connector unchanged; OpenCampaignChest, Craft, CheckServer and the
		/// profile, search and Craft V2 helpers do the same.
		/// </summary>
		public static void OpenChest(int slotId, bool byGems, Action<ResponseData<ChestDropResponseTO>> callback)
		{
			var to = new OpenChestTO { id = slotId, byGems = byGems };
			NetworkManager.instance.connector.OpenChest(to, callback);
		}

		public static void OpenCampaignChest(int seasonId, int id, Action<ResponseData<ChestDropResponseTO>> callback)
		{
			var to = new CampaignChestTO { seasonId = seasonId, id = id };
			NetworkManager.instance.connector.OpenCampaignChest(to, callback);
		}

		public static void Craft(int heroId, Action<ResponseData<ModelTO>> callback)
		{
			var to = new IdTO(heroId);
			NetworkManager.instance.connector.Craft(to, callback);
		}

		/// <summary>
		/// Sends the client build version and the current game data version id so the server can
		/// compare them with what it expects.
		/// </summary>
		public static void CheckServer(Action<ResponseData<CheckServerResponseTO>> callback)
		{
			var checkServerTO = new CheckServerTO();
			checkServerTO.client = ProductInfo.VERSION.ToString();
			checkServerTO.versionId = GameDataSystem.GetCurrentVersionId();
			NetworkManager.instance.connector.CheckServer(checkServerTO, callback);
		}

		/// <summary>
		/// Coroutine form of CheckServer: yields until the response arrives, then calls the
		/// callback.
		/// </summary>
		public static IEnumerator CheckServerAsync(Action<ResponseData<CheckServerResponseTO>> callback)
		{
			yield return NetworkManager.MakeNetworkRoutine<ResponseData<CheckServerResponseTO>>((cb) => NetworkManager.CheckServer(cb), callback);
			yield break;
		}

		/// <summary>
		/// Turns a callback-based request into a coroutine. The request's own callback only records
		/// the response and raises a flag; the loop yields one frame at a time until the flag is
		/// set, then the caller's callback runs on a later coroutine step.
		/// </summary>
		private static IEnumerator MakeNetworkRoutine<TResult>(Action<Action<TResult>> method, Action<TResult> callback) where TResult : class
		{
			bool complete = false;
			TResult result = default(TResult);

			// If the request completes synchronously, the flag is already true here and the loop
			// below yields no frames.
			method(response =>
			{
				complete = true;
				result = response;
			});
			// Keeps yielding every frame for as long as the response callback has not run.
			while (!complete)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback(result);
			}

			yield break;
		}

		/// <summary>
		/// networkId selects the social network; ProfileRemoveSocial needs only that id.
		/// </summary>
		public static void ProfileAddSocial(int networkId, string account, Action<ResponseData<ProfileSocialsResponseTO>> callback)
		{
			var to = new ProfileSocialsAddItemTO() { networkId = networkId, account = account };
			NetworkManager.instance.connector.ProfileAddSocial(to, callback);
		}

		public static void ProfileRemoveSocial(int networkId, Action<ResponseData<ProfileSocialsResponseTO>> callback)
		{
			var to = new ProfileSocialsRemoveItemTO { networkId = networkId };
			NetworkManager.instance.connector.ProfileRemoveSocial(to, callback);
		}

		/// <summary>
		/// Sends the raw search string; any trimming or length checks are left to the server.
		/// </summary>
		public static void SearchUsers(string search, Action<ResponseData<SearchUsersResponseTO>> callback)
		{
			var to = new SearchUsersTO() { search = search };
			NetworkManager.instance.connector.SearchUsers(to, callback);
		}

		/// <summary>
		/// Coroutine form of EntryPoint, used the same way as CheckServerAsync.
		/// </summary>
		public static IEnumerator EntryPointAsync(Action<ResponseData<EntryPointResponseTO>> callback)
		{
			yield return NetworkManager.MakeNetworkRoutine<ResponseData<EntryPointResponseTO>>((cb) => EntryPoint(cb), callback);
			yield break;
		}
		/// <summary>
		/// First request of a session: describes the client, device, language, market and platform.
		/// </summary>
		public static void EntryPoint(Action<ResponseData<EntryPointResponseTO>> callback)
		{
			var to = new EntryPointTO();
			to.client = ProductInfo.VERSION.ToString();
			to.devKey = UsersManager.localProperties.devKey;
			to.deviceInfo = NetworkManager.GetDeviceInfo();
			to.sysLang = (int)Application.systemLanguage;
			to.market = NetworkManager.GetCurrentMarket();
			to.platform = NetworkManager.GetCurrentPlatform();
			// The context's current auth HTTP host is passed as the last argument of the call.
			NetworkManager.instance.connector.EntryPoint(to, (ResponseData<EntryPointResponseTO> resp) =>
			{
				// On success the stat and auth hosts from the response are stored and applied
				// before the caller's callback runs, so the callback already sees the new hosts;
				// on error the previous hosts are kept.
				if (!resp.WithError())
				{
					UsersManager.context.SetStatHost(resp.data.statHost);
					UsersManager.context.SetAuthHost(resp.data.authHost);
					UsersManager.context.ApplyHosts();
				}
				if (callback != null)
				{
					callback(resp);
				}

			}, UsersManager.context.GetHostAuthHttp());
		}

		public static void GetNews(Action<ResponseData<NewsResponseTO>> callback)
		{
			NetworkManager.instance.connector.GetNews(callback);
		}

		public static void GetGamePreview(long matchId, Action<Texture2D> callback)
		{
			NetworkManager.instance.connector.GetGamePreview(matchId, callback);
		}

		/// <summary>
		/// Does nothing for a non-positive match id or null image bytes; there is no callback, so
		/// the caller gets no result either way.
		/// </summary>
		public static void SetGamePreview(long matchId, byte[] bytes)
		{
			if (matchId <= 0L || bytes == null)
			{
				return;
			}
			NetworkManager.instance.connector.SetGamePreview(matchId, bytes);
		}

		#region Craft V2

		/// <summary>
		/// Craft V2 helpers forward slot, thing and hero ids and return the updated model.
		/// </summary>
		public static void PutThingIntoSlot(int slotId, long thingId, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.PutThingIntoSlot(slotId, thingId, callback);
		}

		public static void OnVideoChargesAdFinished(int heroClientId, Action<ResponseData<ModelTO>> callback)
		{
			var to = new IdTO(heroClientId);
			NetworkManager.instance.connector.OnVideoChargesAdFinished(to, callback);
		}

		/// <summary>
		/// The overload without a slot id calls the connector's parameterless form; the other wraps
		/// the slot id in an IdTO.
		/// </summary>
		public static void OnVideoAdFinished(Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.OnVideoAdFinished(callback);
		}

		public static void OnVideoAdFinished(int slotId, Action<ResponseData<ModelTO>> callback)
		{
			var to = new IdTO(slotId);
			NetworkManager.instance.connector.OnVideoAdFinished(to, callback);
		}
		#endregion

		#region Match

		/// <summary>
		/// Asks the server to pick a game server for the given matching parameters.
		/// </summary>
		public static void ChooseGameServer(MultiplayerManager.Matching.Parameters parameters, Action<ResponseData<ChooseGameServerResponseTO>> callback)
		{

			// Emulator mode skips the network: a response with isLike set to true is built locally
			// and delivered at once.
			if (parameters.emulator)
			{
				var res = new ChooseGameServerResponseTO();
				res.isLike = true;
				if (callback != null)
				{
					callback(new ResponseData<ChooseGameServerResponseTO>(res));
				}
				return;
			}

			var to = new ChooseGameServerTO();
			to.matcher = parameters.matcher;
			to.mapId = parameters.mapId;
			to.mode = parameters.mode;
			to.winMode = parameters.winMode;
			to.conditions = parameters.conditions;
			to.group = parameters.group;
			to.playersCount = parameters.playersCount;
			// Only the first hero entry is sent, so heroInfos must hold at least one element or
			// this line throws.
			to.heroClientId = parameters.heroInfos[0].heroClientId;
			
			NetworkManager.instance.connector.ChooseGameServer(to, (ResponseData<ChooseGameServerResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Both spectate and custom-join checks send a CustomGameCheckTO; joining also sends the
		/// invited user id.
		/// </summary>
		public static void CanSpectateMatch(long roomId, Action<ResponseData<GameCheckResponseTO>> callback)
		{
			var to = new CustomGameCheckTO();
			to.roomId = roomId;
			NetworkManager.instance.connector.CanSpectateMatch(to, (ResponseData<GameCheckResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void CanJoinCustom(long roomId, string customInvitedUserId, Action<ResponseData<GameCheckResponseTO>> callback)
        {
			var to = new CustomGameCheckTO();
			to.roomId = roomId;
			to.customInvitedUserId = customInvitedUserId;
			NetworkManager.instance.connector.CanJoinCustom(to, (ResponseData<GameCheckResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});

		}
		#endregion Match

		#region Shop
		/// <summary>
		/// Forwards a Unity IAP product's receipt, ids and transaction id for server validation.
		/// The method field carries the platform tag, for example android.
		/// </summary>
		public static void Purchase(Product unityPurchaseProduct, Action<ResponseData<PurchaseResultTO>> callback)
		{
			var purchaseDataTO = new ReceiptTO()
			{
				method = NetworkManager.GetCurrentPlatform(),
				receiptData = unityPurchaseProduct.receipt,

				unityId = unityPurchaseProduct.definition.id,
				storeId = unityPurchaseProduct.definition.storeSpecificId,
				transactionId = unityPurchaseProduct.transactionID
			};

			NetworkManager.instance.connector.Purchase(purchaseDataTO, (ResponseData<PurchaseResultTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetMyPurchases(Action<ResponseData<UserShopTO>> callback)
		{
			NetworkManager.instance.connector.GetMyPurchases((ResponseData<UserShopTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetProductList(Action<ResponseData<ShopTO>> callback)
		{
			NetworkManager.instance.connector.GetShopView((ResponseData<ShopTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetShopFair(Action<ResponseData<FairDataTO>> callback)
		{
			NetworkManager.instance.connector.GetShopFair((ResponseData<FairDataTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Gold purchases reuse the fair request with id -1 and the gold amount as count.
		/// </summary>
		public static void BuyShopGold(int gold, Action<ResponseData<ModelTO>> callback)
		{
			var to = new BuyFairTO()
			{
				id = -1L,
				count = gold
			};
			NetworkManager.instance.connector.BuyShopGold(to, callback);
		}

		/// <summary>
		/// Convenience overload that sends a count of 0.
		/// </summary>
		public static void BuyShopFair(long fairId, Action<ResponseData<FairBuyResponseTO>> callback)
		{
			BuyShopFair(fairId, 0, callback);
		}

		public static void BuyShopFair(long fairId, int count, Action<ResponseData<FairBuyResponseTO>> callback)
		{
			var to = new BuyFairTO()
			{
				id = fairId,
				count = count
			};
			NetworkManager.instance.connector.BuyShopFair(to, (ResponseData<FairBuyResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		#endregion

		#region Gameplay
		/// <summary>
		/// Converts each campaign item into a map id and star count pair; an empty list sends an
		/// empty batch, and a null list throws at items.Count.
		/// </summary>
		public static void SetCampaignProgress(List<Item> items, Action<ResponseData<CampaignResponseTO>> callback)
		{
			List<CampaignGameTO> param = new List<CampaignGameTO>();
			for (int i = 0; i < items.Count; i++)
			{
				param.Add(new CampaignGameTO() { game = items[i].mapId, stars = items[i].stars });
			}

			var to = new CampaignGamesTO() { items = param };
			NetworkManager.instance.connector.SetCampaignProgress(to, (ResponseData<CampaignResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Sends a server value named after this method, OpenShop, with a null value.
		/// </summary>
		public static void OpenShop(Action<ResponseData<ModelTO>> callback = null)
		{
			NetworkManager.instance.connector.SetServerValue(nameof(OpenShop), null, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Single-mission form: sends one map id and star count instead of a batch.
		/// </summary>
		public static void SetCampaignProgress(int mission, int stars, Action<ResponseData<CampaignResponseTO>> callback)
		{
			var to = new CampaignGameTO() { game = mission, stars = stars };
			NetworkManager.instance.connector.SetCampaignProgress(to, (ResponseData<CampaignResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void SaveAvatar(int avatarIndex, Action<ResponseData<SaveAvatarResponseTO>> callback)
		{
			var to = new SaveAvatarTO();
			to.avatarIndex = avatarIndex;
			NetworkManager.instance.connector.SaveAvatar(to, (ResponseData<SaveAvatarResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void SaveAvatarBorder(int avatarBorderIndex, Action<ResponseData<SaveAvatarBorderResponseTO>> callback)
		{
			var to = new SaveAvatarBorderTO();
			to.avatarBorderIndex = avatarBorderIndex;
			NetworkManager.instance.connector.SaveAvatarBorder(to, (ResponseData<SaveAvatarBorderResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Reports progress on a task: the weight is sent as given alongside the task id.
		/// </summary>
		public static void SendTaskEvent(int taskId, int weight, Action<ResponseData<TaskEventResponseTO>> callback)
		{
			var to = new TaskEventTO() { id = taskId, weight = weight };
			NetworkManager.instance.connector.SendTaskEvent(to, (ResponseData<TaskEventResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		
		public static void TryToCompleteAward(int awardId, Action<ResponseData<AwardResponseTO>> callback)
		{
			var to = new AwardTO() { awardId = awardId };
			NetworkManager.instance.connector.TryToCompleteAward(to, (ResponseData<AwardResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Buying a hero and saving its skin choice share the BuyHeroResponseTO result type.
		/// </summary>
		public static void BuyHero(int heroId, Action<ResponseData<BuyHeroResponseTO>> callback)
		{
			var to = new BuyHeroTO();
			to.heroId = heroId;
			NetworkManager.instance.connector.BuyHero(to, (ResponseData<BuyHeroResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		#endregion

		#region Profile
		public static void LoadUserInfo(long userId, Action<ResponseData<UserProfileResponseTO>> callback)
		{
			NetworkManager.instance.connector.GetProfileById(userId, (ResponseData<UserProfileResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetProfile(Action<ResponseData<ProfileResponseTO>> callback)
		{
			NetworkManager.instance.connector.GetMyProfile((ResponseData<ProfileResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Two save paths for client data: the legacy format and the current ClientDataTO; both
		/// return the updated model.
		/// </summary>
		public static void SaveBinDataLegacy(LegacyBinDataTO binData, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.BinDataUpdateLegacy(binData, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void SaveBinData(ClientDataTO binData, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.BinDataUpdate(binData, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void SaveHero(int heroId, int heroSkinIndex, int heroSkinBuildingIndex, Action<ResponseData<BuyHeroResponseTO>> callback)
		{
			var to = new SetSkinTO { heroId = heroId, skinIndex = heroSkinIndex, skinBuildingIndex = heroSkinBuildingIndex };
			NetworkManager.instance.connector.SaveHero(to, (ResponseData<BuyHeroResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// silent is sent as given alongside the new name.
		/// </summary>
		public static void SaveName(string name, bool silent, Action<ResponseData<ProfileNameResponseTO>> callback)
		{
			var to = new ProfileNameTO();
			to.name = name;
			to.silent = silent;
			NetworkManager.instance.connector.SaveName(to, (ResponseData<ProfileNameResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		#endregion

		#region DataInfo
		/// <summary>
		/// The DataInfo helpers fetch reference data with no arguments apart from the ids some of
		/// them take.
		/// </summary>
		public static void GetCraftInfo(Action<ResponseData<CraftDataTO>> callback)
		{
			NetworkManager.instance.connector.GetCraftInfo((ResponseData<CraftDataTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetChestData(Action<ResponseData<ChestDataTO>> callback)
		{
			NetworkManager.instance.connector.GetChestData((ResponseData<ChestDataTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetCampaignSeasonData(Action<ResponseData<CampaignSeasonDataTO>> callback)
		{
			NetworkManager.instance.connector.GetSeasonData((ResponseData<CampaignSeasonDataTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
        }

		public static void GetHeroesList(Action<ResponseData<HeroResponseTO>> callback)
		{
			NetworkManager.instance.connector.GetHeroes((ResponseData<HeroResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetLeaderBoard(long userId, int leagueIndex, Action<ResponseData<BoardTO>> callback)
		{
			NetworkManager.instance.connector.GetLeaderBoard(userId, leagueIndex, (ResponseData<BoardTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetArenaInfo(Action<ResponseData<ArenaTO>> callback)
		{
			NetworkManager.instance.connector.GetArenaInfo((ResponseData<ArenaTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetBattlesHistoryBest(Action<ResponseData<HistoryListTO>> callback)
		{
			NetworkManager.instance.connector.GetBattlesHistoryBest((ResponseData<HistoryListTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void GetBattlesHistory(long userId, Action<ResponseData<HistoryListTO>> callback)
		{
			NetworkManager.instance.connector.GetBattlesHistory(userId, (ResponseData<HistoryListTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Successful results are tagged as server-stored replays before the callback sees them;
		/// failed responses are passed on unchanged.
		/// </summary>
		public static void GetBattleHistory(long matchId, Action<ResponseData<HistoryListTO.HistoryItem>> callback)
		{
			NetworkManager.instance.connector.GetBattleHistory(matchId, (ResponseData<HistoryListTO.HistoryItem> response) => 
			{
				if (!response.WithError())
				{
					response.data.storageType = ReplayStorageBase.StorageType.Server;
				}

				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Fetches the recorded RPC data of a match for replay.
		/// </summary>
		public static void GetReplayRPCs(long matchId, Action<ResponseData<GameHistoryTO>> callback)
		{
			NetworkManager.instance.connector.GetReplayRPCs(matchId, (ResponseData<GameHistoryTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		#endregion

		#region Account
		/// <summary>
		/// Account-linking calls pass the Game Center id and device uid; AcceptProfileMerge also
		/// names the target user id.
		/// </summary>
		public static void LinkGameCenter(string gameCenterId, string duid, Action<ResponseData<ProfileLinkResponseTO>> callback = null)
		{
			NetworkManager.instance.connector.LinkGameCenter(gameCenterId, duid, (ResponseData<ProfileLinkResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void AcceptProfileMerge(string gameCenterId, string duid, long userId, Action<ResponseData<ProfileMergeResponseTO>> callback = null)
		{
			NetworkManager.instance.connector.AcceptProfileMerge(gameCenterId, duid, userId, (ResponseData<ProfileMergeResponseTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Each Auth helper maps its platform credentials onto Auth_INTERNAL's named parameters and
		/// forwards localPlayerIndex.
		/// </summary>
		public static void AuthApple(string guid, string adId, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.APPLE, callback, guid, adId: adId, localPlayerIndex: localPlayerIndex);
		}

		/// <summary>
		/// Sends the GUEST auth type, same as AuthGuest, but also includes the advertising id.
		/// </summary>
		public static void AuthAndroid(string guid, string adId, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.GUEST, callback, guid, adId: adId, localPlayerIndex: localPlayerIndex);
		}

		public static void AuthGuest(string guid, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.GUEST, callback, guid, localPlayerIndex: localPlayerIndex);
		}

		/// <summary>
		/// The secure link travels in the accessToken field, as do the VK and Facebook tokens.
		/// </summary>
		public static void AuthSecureLink(string secureLink, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.SECURE_LINK, callback, accessToken: secureLink, localPlayerIndex: localPlayerIndex);
		}

		public static void AuthVK(string vkToken, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.VK, callback, accessToken: vkToken, localPlayerIndex: localPlayerIndex);
		}

		public static void AuthFB(string userId, string fbToken, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.FB, callback, userId, fbToken, localPlayerIndex: localPlayerIndex);
		}

		/// <summary>
		/// The numeric user id is sent as decimal text and the ticket bytes as Base64 in
		/// accessToken; AuthPSN uses the same layout.
		/// </summary>
		public static void AuthSteam(ulong userId, byte[] ticketEncrypted, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.STEAM, callback, userId.ToString(), Convert.ToBase64String(ticketEncrypted), localPlayerIndex: localPlayerIndex);
		}

		public static void AuthPSN(ulong userId, byte[] ticketEncrypted, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.PSN, callback, userId.ToString(), Convert.ToBase64String(ticketEncrypted), localPlayerIndex: localPlayerIndex);
		}

		public static void AuthSwitch(string networkServiceAccountIdAsString, string networkServiceAccountIdToken, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.SWITCH, callback, networkServiceAccountIdAsString, networkServiceAccountIdToken, localPlayerIndex: localPlayerIndex);
		}

		/// <summary>
		/// The email is trimmed before hashing, so the salt and the sent address ignore surrounding
		/// whitespace; the plain password itself is never placed in the request.
		/// </summary>
		public static void Auth(string email, string password, Action<ResponseData<AuthResponseTO>> callback = null, int localPlayerIndex = 0)
		{
			email = email.Trim();
			NetworkManager.Auth_INTERNAL(AuthTO.AuthType.EMAIL, callback, email: email, password: NetworkManager.ConvertToClientPassHash(password, email), localPlayerIndex: localPlayerIndex);
		}

		public static string ConvertToClientPassHash(string password, string email)
		{
			int argMaxLenght = 16;
			string text = email.ToLower();
			if (text.Length > argMaxLenght)
			{
				text = text.Substring(0, argMaxLenght);
			}
			return M1_SALT_PREFIX + text + "$" + NetworkManager.Crypt(password, text);
		}

		/// <summary>
		/// Hashes UTF-8 of text followed by salt with SHA-512; the 64-byte digest always encodes to
		/// 88 Base64 characters, ending in one = pad.
		/// </summary>
		public static string Crypt(string text, string salt)
		{
			string result;
			using (System.Security.Cryptography.SHA512 sha = new System.Security.Cryptography.SHA512Managed())
			{
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text + salt);
				byte[] array = sha.ComputeHash(bytes);
				sha.Clear();
				result = System.Convert.ToBase64String(array);
			}
			return result;
		}

		/// <summary>
		/// Shared login path for every auth type: fills one AuthTO with version, device, language,
		/// platform, market and per-player device uid, makes sure the player's connector exists,
		/// then sends the request through that player's connector rather than slot 0.
		/// </summary>
		static void Auth_INTERNAL(AuthTO.AuthType authType, Action<ResponseData<AuthResponseTO>> callback = null, string guid = null, string accessToken = null, string email = null, string password = null, string accessId = null, string adId = null, int localPlayerIndex = 0)
		{
			var to = new AuthTO();
			to.client = ProductInfo.VERSION.ToString();
			to.versionId = GameDataSystem.GetCurrentVersionId();

			to.authType = (byte)authType;
			// Only the primary player sends the stored secure link; other slots send an empty
			// string.
			to.secureLink = (localPlayerIndex == 0) ? NetworkManager.GetSecureLink() : string.Empty;
			to.email = email;
			to.password = password;
			to.devKey = UsersManager.localProperties.devKey;
			to.guid = guid;
			to.sysLang = (int)Application.systemLanguage;
			to.platform = NetworkManager.GetCurrentPlatform();
			to.market = NetworkManager.GetCurrentMarket();
			to.deviceInfo = NetworkManager.GetDeviceInfo();
			to.duid = NetworkManager.GetDuid(localPlayerIndex);
			to.accessId = accessId;
			to.accessToken = accessToken;
			to.adId = adId;

			// Creates the connector for this slot on first login; the index must be 0 to 3.
			NetworkManager.instance.InitConnector(localPlayerIndex);
			NetworkManager.instance.connectors[localPlayerIndex].Auth(to, (ResponseData<AuthResponseTO> response) =>
			{
				// On success the player's local profile receives the server user id, new-account
				// flag and token, and the context hosts are updated from the response.
				if (!response.WithError())
				{
					var accountTO = SocialUtils.GetActive().GetLocalProfileForEdit(localPlayerIndex);
					accountTO.SetServerUserId(response.data.userId);
					accountTO.SetIsNew(response.data.isNew);
					accountTO.SetAuthToken(response.data.token);

					UsersManager.context.UpdateHosts(response.data);
					if (response.data.isNew)
					{
						UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Auth", "New User", null, null, 1);
					}
				}
				else
				{
					// Among error codes only NOT_AVAILABLE is raised globally here; other errors
					// are left for the callback.
					if (response.error.code == ErrorCode.NOT_AVAILABLE)
					{
						GameManager.RaiseError(response);
					}
				}

				// A new secure link from a successful response is persisted for the primary player
				// only.
				if (!response.WithError())
				{
					if (response.data.secureLink != null && localPlayerIndex == 0)
					{
						SetSecureLink(response.data.secureLink);
					}
				}
				else if (localPlayerIndex == 0 && response.error.code != ErrorCode.TRANSPORT_ERROR && response.error.code != ErrorCode.NEED_CLIENT_UPGRADE)
				{
					// Runs for primary-player errors other than transport failure and required
					// client upgrade, so those two keep the stored link for the next attempt.
					RemoveSecureLink();
				}

				// The callback runs last, after profile, hosts and secure link are updated.
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Device uid per local player slot, as supplied by UsersManager.
		/// </summary>
		private static string GetDuid(int localPlayerIndex = 0)
		{
			string result;
			result = UsersManager.GetUID(localPlayerIndex);
			return result;
		}

		/// <summary>
		/// The link is kept in PlayerPrefs under a key built by LoginScreen.LocalKey; a missing key
		/// yields null.
		/// </summary>
		private static string GetSecureLink()
		{
			return PlayerPrefs.GetString(LoginScreen.LocalKey("MW2.Auth.SecureLink"), null);
		}

		public static void SetSecureLink(string secureLink)
		{
			PlayerPrefs.SetString(LoginScreen.LocalKey("MW2.Auth.SecureLink"), secureLink);
		}

		private static void RemoveSecureLink()
		{
			PlayerPrefs.DeleteKey(LoginScreen.LocalKey("MW2.Auth.SecureLink"));
		}
		#endregion

		#region Tournament
		/// <summary>
		/// Reads the current tournament through the connector's dedicated method.
		/// </summary>
		public static void TournamentGetCurrent(Action<ResponseData<TournamentTO>> callback)
		{
			NetworkManager.instance.connector.TournamentGetCurrent((ResponseData<TournamentTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// Registration and unregistration use the generic Call with a fixed path and no payload.
		/// </summary>
		public static void TournamentRegister(Action<ResponseData<StateTO>> callback)
		{
			NetworkManager.instance.connector.Call<StateTO>("v/tournament/reg", null, delegate (ResponseData<StateTO> response)
			{
				if (callback != null)
				{
					callback(response);
				}
			}, null);
		}

		public static void TournamentUnregister(Action<ResponseData<StateTO>> callback)
		{
			NetworkManager.instance.connector.Call<StateTO>("v/tournament/unreg", null, delegate (ResponseData<StateTO> response)
			{
				if (callback != null)
				{
					callback(response);
				}
			}, null);
		}
		#endregion

		#region Friends
		/// <summary>
		/// Friend helpers forward user ids; FriendPush sends social platform uids for the given
		/// list type.
		/// </summary>
		public static void FriendGetAll(Action<ResponseData<FriendListTO>> callback)
		{
			NetworkManager.instance.connector.FriendGetAll((ResponseData<FriendListTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void FriendAdd(long userId, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.FriendAdd(userId, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void FriendRemove(long userId, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.FriendRemove(userId, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		public static void FriendPush(string[] socialUserUids, FriendsListType listType, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.FriendPush(socialUserUids, listType, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		#endregion

		#region Matchmaking
		/// <summary>
		/// Declines a room request by room id and returns the updated model.
		/// </summary>
		public static void DeclineRoomRequest(long roomId, Action<ResponseData<ModelTO>> callback)
		{
			NetworkManager.instance.connector.DeclineRoomRequest(roomId, (ResponseData<ModelTO> response) =>
			{
				if (callback != null)
				{
					callback(response);
				}
			});
		}
		#endregion
	}
}
