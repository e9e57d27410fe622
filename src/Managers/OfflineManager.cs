/*
 * Routes server requests either to the network or to local answers, and watches connectivity to
 * switch the game between online and offline mode. Call looks up the first matching Rule: in
 * offline mode a non-ignored rule builds a JSON reply, otherwise a zip-compressed PlayerPrefs
 * cache entry is used, otherwise the request falls through to the online callback. LateUpdate
 * reads device reachability every frame once InitializeLate has run. While internet is present but
 * the server is not, it polls the server every ten seconds and passes results to
 * OnConnectionChanged. That method toggles the platform's offline mode and the NoInternet windows,
 * and coming back online unauthenticated triggers a silent relogin that needs InitializeAfterAuth
 * to have run.
 */
using UnityEngine;
using System.Collections;
using System;
using MW2.Managers.SocialPlatforms;
using System.Collections.Generic;
using MW2.ServerApi;
using System.Linq;
using MW2.UI.Mobile.NoInternet;
using MW2.Database;
using MW2.Database.Managers;
using UnityEngine.UI.Windows;
using MW2.UI;
using MW2.UI.TvOS;
using MW2.Managers;
using Assets.Scripts.ProfilerTools;

namespace MW2.Managers
{
	/// <summary>
	/// The static members reach state through the inherited instance, so they depend on the manager
	/// having been created first.
	/// </summary>
	public class OfflineManager : BaseManager<OfflineManager>
	{
		/// <summary>
		/// Raised with true when entering offline mode and with false when going back online,
		/// either with an authenticated user or after a successful silent relogin.
		/// </summary>
		public static System.Action<bool> onModeChanged;

		/// <summary>
		/// When false, LateUpdate does no monitoring at all, and Call hands offline requests a null
		/// result instead of letting them fall through to the online callback.
		/// </summary>
		private bool offlineModeCheckEnabled = true;

		/// <summary>
		/// Describes how one server path is treated in offline mode: either ignored, or answered by
		/// onRequest, which gets the raw request and returns a JSON string.
		/// </summary>
		public class Rule
		{
			public string path;
			public bool customRequest;
			public string request;
			public bool ignore;
			public Func<string, string> onRequest;

			public bool IsValid(string path, string request)
			{
				// The path must match exactly, and the request body is compared only when
				// customRequest is set, so a plain rule matches any request on its path.
				return this.path == path && (!this.customRequest || this.request == request);
			}
		}

		/// <summary>
		/// Call uses the first rule whose IsValid matches, so the order in which Initialize adds
		/// rules decides which one wins on a repeated path.
		/// </summary>
		public List<Rule> rules = new List<Rule>();

		private NetworkReachability lastNetworkReachability;
		private bool internetConnection;
		private bool serverConnection;
		/// <summary>
		/// Seconds gathered toward the next server check, compared with SERVER_CHECK_INTERVAL in
		/// LateUpdate.
		/// </summary>
		private float lastServerCheckTime = -1f;
		
		public override IEnumerator Initialize(Action callback)
		{
			//---------------------
			//--- start State --
			//---------------------
			this.serverConnection = false;
			this.internetConnection = false;
			// Starting at the interval makes the first LateUpdate that finds internet but no
			// server check the server right away instead of after ten seconds.
			this.lastServerCheckTime = SERVER_CHECK_INTERVAL;
			// Together with connectionChecked being false, this forces the first LateUpdate to
			// call OnConnectionChanged whatever the real reachability is.
			this.lastNetworkReachability = NetworkReachability.NotReachable;

			//-------------------
			//--- Load rules ---
			//-------------------

			//---- CheckServer --
			this.rules.Add(new Rule { path = "v/checkServer", ignore = true });

			//---- Arena ------
			this.rules.Add(new Rule { path = "v/arena/get", ignore = true });

			//---- ArenaMap ---
			this.rules.Add(new Rule { path = "v/board/get", ignore = true });

			//---- Auth -------
			this.rules.Add(new Rule
			{
				path = "v/profile/auth",
				ignore = false,
				onRequest = (request) =>
				{
					// Offline authentication answers with a default-constructed auth model in a
					// success envelope.
					AuthResponseTO model = new AuthResponseTO();

					ResponseData<AuthResponseTO> resp = new ResponseData<AuthResponseTO>(model);
					return JSON.Serialize(resp);
				}
			});

			//---- Profile ----
			this.rules.Add(new Rule
			{
				path = "v/profile/get",
				onRequest = (request) =>
				{
					// A cached profile is reused, but its inner data field is cleared before it is
					// serialized again.
					if (OfflineManager.HasCache("v/profile/get", request) == true)
					{
						var json = OfflineManager.GetCache("v/profile/get", request);
						//--------------------
						//--- deserialize ----
						var cache = JSON.Deserialize<RequestData<ProfileResponseTO>>(json);
						//----- edit data ----
						cache.data.data = null;
						//--------------------
						//--- serialize ----
						return JSON.Serialize(cache);
					}
						

					// Without a cache, a default profile is built with one hero entry for each
					// item that HeroesManager returns, each with zero souls and empty charges and
					// stats.
					ProfileResponseTO model = new ProfileResponseTO();

					//----- default data  -----
					model.heroClientId = 1;
					model.name = SocialUtils.GetActive().localUser.userName;
					model.nameIsDefault = false;
					model.heroes = new List<ProfileResponseTO.HeroClientTO>();
					var items = HeroesManager.GetAllItems();
					for (int i = 0; i < items.Length; ++i)
					{
						model.heroes.Add(new ProfileResponseTO.HeroClientTO() {
							clientId = items[i].info.clientId,                                                  
							souls = 0,
							charges = new ProfileResponseTO.ChargesTO(),
							stat = new ProfileResponseTO.StatisticTO()
						});
					}
					model.data = null;
					model.testVariant = 4;
					RequestData<ProfileResponseTO> resp = new RequestData<ProfileResponseTO>(model);
					return JSON.Serialize(resp);
				}
			});

			//----- Seasons ----
			this.rules.Add(new Rule
			{
				path = "v/db/seasons",
				onRequest = (request) =>
				{
					const string path = "v/db/seasons";
					// Returns the cached seasons reply for this exact request, or the built-in
					// JSON document when the cache gives back null or empty text.
					var text = OfflineManager.GetCache(path, request);
					if (string.IsNullOrEmpty(text))
					{
						text = "{\"i\":-1,\"data\":{\"seasons\":[{\"id\":-1,\"stars\":0,\"chests\":[],\"mapIds\":[[17001,17007]]},{\"id\":1,\"stars\":189,\"chests\":[{\"id\":11,\"idx\":0,\"stars\":18},{\"id\":12,\"idx\":0,\"stars\":33},{\"id\":11,\"idx\":0,\"stars\":65},{\"id\":13,\"idx\":0,\"stars\":101},{\"id\":12,\"idx\":0,\"stars\":129},{\"id\":13,\"idx\":0,\"stars\":153},{\"id\":12,\"idx\":0,\"stars\":177},{\"id\":14,\"idx\":0,\"stars\":189}],\"mapIds\":[[66661,66667],[10001,10050],[11001,11001],[11019,11019]]},{\"id\":2,\"stars\":200,\"chests\":[{\"id\":11,\"idx\":0,\"stars\":12},{\"id\":12,\"idx\":0,\"stars\":32},{\"id\":11,\"idx\":0,\"stars\":56},{\"id\":13,\"idx\":0,\"stars\":88},{\"id\":13,\"idx\":0,\"stars\":116},{\"id\":12,\"idx\":0,\"stars\":144},{\"id\":13,\"idx\":0,\"stars\":154},{\"id\":12,\"idx\":0,\"stars\":184},{\"id\":14,\"idx\":0,\"stars\":200}],\"mapIds\":[[20001,20050]]}]},\"error\":null}";
					}
					return text;
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/db/heroes",
				onRequest = (request) =>
				{
					HeroResponseTO resp = new HeroResponseTO();
					var heroes = DatabaseManager.GetFiltered<HeroInfo>();
					// Every hero that DatabaseManager.GetFiltered returns is reported as unlocked.
					resp.heroes = heroes.Select(x => new HeroResponseTO.Hero() {clientId = x.clientId, unlocked = true}).ToList();
					return JSON.Serialize(new RequestData<HeroResponseTO>(resp));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/db/craft",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<CraftDataTO>>(
						new RequestData<CraftDataTO>(new CraftDataTO()
						{
							heroes = new CraftDataTO.ItemTO[0]
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/db/chests",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<ChestDataTO>>(
						new RequestData<ChestDataTO>(new ChestDataTO()
						{
							gemSeconds = 1000,
							videoSeconds = 1000,
							videoCharges = 1,
							chargeGems = 1000f,
							capacity = new ChestDataTO.Capacity()
							{
								free = 0,
								wins = 0,
								slots = 0
							},
							chests = new ChestDataTO.Chest[0]
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/db/seasons",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<CampaignSeasonDataTO>>(
						new RequestData<CampaignSeasonDataTO>(new CampaignSeasonDataTO()
						{
							seasons = new CampaignSeasonDataTO.SeasonTO[0]
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/history/get",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<HistoryListTO>>(
						new RequestData<HistoryListTO>(new HistoryListTO()
						{
							list = new List<HistoryListTO.HistoryItem>()
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/tournament/get",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<TournamentTO>>(
						new RequestData<TournamentTO>(new TournamentTO()
						{
							
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/profile/binDataUpdate",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<ClientDataTO>>(
						new RequestData<ClientDataTO>(new ClientDataTO()
						{
							
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/market/shop",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<ShopTO>>(
						new RequestData<ShopTO>(new ShopTO()
						{
							version = 0,
							avatarBorders = new ProductAvatarBorderTO[0],
							gemsItems = new ProductGemsTO[0],
							offers = new ProductOfferTO[0],
							starterPacks = new ProductStarterPackTO[0],
							campaignItems = new ProductCampaignTO[]
							{
								new ProductCampaignTO()
								{
									enabled = true,
									groupId = 1,
									partiallyFree = true,
									missionIds = new [] { 10005, 10006, 10007, 11001, 10008, 10009, 10010, 10011, 10012, 10013, 10014, 10015, 10016, 10017, 10018, 10019, 10020, 10021, 10022, 10023, 10024, 10025, 10026, 10027, 10028, 10029, 10030, 10031, 10032, 10033, 10034, 10035, 10036, 10037, 10038, 10039, 10040, 10041, 10042, 10043, 10044, 10045, 10046, 10047, 10048, 10049, 10050}
								},
								new ProductCampaignTO()
								{
									enabled = true,
									groupId = 2
								},
								new ProductCampaignTO()
								{
									enabled = true,
									groupId = 3
								},
								new ProductCampaignTO()
								{
									enabled = true,
									groupId = 4
								}
							}
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/market/get",
				onRequest = (request) =>
				{
					return JSON.Serialize<RequestData<UserShopTO>>(
						new RequestData<UserShopTO>(new UserShopTO()
						{
							purchases = new PurchaseTO[0],
							saleSecs = 0
						}));
				}
			});
			this.rules.Add(new Rule
			{
				path = "v/campaign/seasons",
				ignore = true
			});
			this.rules.Add(new Rule
			{
				path = "v/news/get",
				ignore = true
			});
			this.rules.Add(new Rule
			{
				path = "v/market/fair",
				ignore = true
			});

			// The rules are filled before the base initialization runs, so Call can use them as
			// soon as initialization starts.
			return base.Initialize(callback);
		}
		
		bool afterInitialize;
		public override IEnumerator InitializeLate(Action callback)
		{
			// Until this flag is set, LateUpdate returns at once and no connectivity monitoring
			// happens.
			this.afterInitialize = true;
			return base.InitializeLate(callback);
		}

		bool afterAuth;
		public override IEnumerator InitializeAfterAuth(Action callback)
		{
			// The flag lets TryToRelogin run, and hooking window validation here means windows
			// shown before authentication are never checked for offline use.
			this.afterAuth = true;

			WindowSystem.onShowValidation += OnShowValidation;

			return base.InitializeAfterAuth(callback);
		}

		public static NetworkReachability GetNetworkReachability()
		{
			return Application.internetReachability;
		}

		/// <summary>
		/// Approves a window that may open: any tvOS container, any window while online, tip
		/// windows, containers marked supportOfflineModeToEnter, and the waiting screen during a
		/// campaign. Any other window gets a short NoInternet screen and false.
		/// </summary>
		public bool OnShowValidation(WindowBase windowSource)
		{
			if (windowSource is TvOSContainer)
				return true;

			var container = windowSource as Container;
			if (!SocialUtils.IsOfflineMode() ||
			    windowSource is UnityEngine.UI.Windows.Types.TipWindowType ||
			    container != null && container.supportOfflineModeToEnter)
				return true;

			if (windowSource is UI.BattlePreparing.Waiting.WaitingScreen)
			{
				if (CampaignManager.IsActive() == true)
					return true;
			}

			ShowNoInternet();

			return false;
		}

		public static bool IsOfflineMode()
		{
			return SocialUtils.IsOfflineMode();
		}
		
		public static string GetKey(string path, string request)
		{
			// The path and the raw request are joined and hashed with MD5, so each distinct
			// request body on a path gets its own PlayerPrefs key.
			return MathEncrypt.Md5(string.Format("OfflineManager.Data.{0}_{1}", path, request));
		}

		public static bool HasCache(string path, string request)
		{
			return PlayerPrefs.HasKey(GetKey(path, request));
		}

		public static string GetCache(string path, string request)
		{
			// Values are stored zipped, so reading one unzips the string kept under the hashed
			// key.
			return ME.UAB.Zipper.UnzipToString(PlayerPrefs.GetString(GetKey(path, request)));
		}

		public static void UpdateCache(string path, string request, string data)
		{
			// Overwrites any earlier entry for the same path and request with the zipped data.
			PlayerPrefs.SetString(GetKey(path, request), ME.UAB.Zipper.ZipToString(data));
		}

		/// <summary>
		/// Call the right callback: offline / online
		/// </summary>
		/// <param name="path">path</param>
		/// <param name="request">raw request data</param>
		/// <param name="online">callback if server mode</param>
		/// <param name="offline">callback if offline mode</param>
		/// <param name="forceOffline">If enabled then always call <see cref="offline"/> regardless of current online state</param>
		/// <returns>Is request ignored?</returns>
		public static bool Call(string path, string request, System.Action<bool> online, System.Action<string> offline, bool forceOffline = false)
		{
			var platform = SocialUtils.GetActive();
			if (platform == null)
			{
				GameLog.LogError("SocialUtils.GetActive NULL");
			}

			bool ignoreResult = false;

			if (instance == null)
			{
				Debug.LogError("Offline Manager is NULL on CALL");
			}

			//-----------------------------
			//--- try to process request ---
			var rule = instance.rules.FirstOrDefault(x => x.IsValid(path, request));
			if (rule != null)
			{
				// The rule's ignore flag is the return value on every path out of Call, and it
				// stays false when no rule matches.
				ignoreResult = rule.ignore;
			}

			// The offline order is rule handler first, then cache, then a null answer. Example:
			// "v/arena/get" while offline is ignored, skips all three steps when checking is
			// enabled, and reaches online(true).
			if (SocialUtils.GetActive().offlineMode == true || forceOffline == true)
			{
				if (rule != null && rule.ignore == false)
				{
					var str = rule.onRequest(request);
					offline(str);
					return ignoreResult;
				}

				// Only reached when there is no usable rule; ignored paths never read the cache.
				if (ignoreResult == false && HasCache(path, request) == true)
				{
					var str = GetCache(path, request);
					offline(str);
					return ignoreResult;
				}

				// With checking turned off, no online attempt is made and the caller gets null.
				if (GetOfflineModeCheckState() == false)
				{
					//------------------------
					//--- we can't return anything -----
					offline(null);
					return ignoreResult;
				}
			}
			
			// Reached when online, or when offline but nothing local answered and checking is
			// enabled.
			online(ignoreResult);

			return ignoreResult;
		}

		/// <summary>
		/// Seconds between server checks while the internet is reachable but the server is not.
		/// </summary>
		const float SERVER_CHECK_INTERVAL = 10f;

		/// <summary>
		/// Clearing connectionChecked makes the next LateUpdate evaluate reachability again even if
		/// it has not changed, after offline mode has been forced on here.
		/// </summary>
		public static void Reset()
		{
			instance.connectionChecked = false;
			instance.internetConnection = false;
			instance.serverConnection = false;
			SetOfflineMode(true);
		}

		WindowBase lockWindow;
		WindowBase noConnectionWindow;

		/// <summary>
		/// Set by the first OnConnectionChanged and cleared by Reset; while false, every LateUpdate
		/// treats reachability as changed.
		/// </summary>
		private bool connectionChecked;

		protected virtual void LateUpdate()
		{
			if (this.offlineModeCheckEnabled == false)
				return;

			if (this.afterInitialize == false)
				return;

			var reachability = GetNetworkReachability();
			if (reachability == NetworkReachability.NotReachable)
			{
				if (reachability != lastNetworkReachability || !connectionChecked)
				{
					// Workaround for case if screen without NoInternet Lock will became lock because we lost connection
					if (connectionChecked && !GameManager.IsGameLoaded())
					{
						GameManager.FullRestart();
						return;
					}

					OnConnectionChanged(false, false);
				}
			}
			else
			{
				// Internet has come back, but the known server state is kept until a check
				// confirms it.
				if (reachability != lastNetworkReachability || !connectionChecked)
					OnConnectionChanged(true, serverConnection);

				// Setting the timer to the interval makes the next block check the server right
				// away after reachability changes.
				if (reachability != lastNetworkReachability || !connectionChecked)
					lastServerCheckTime = SERVER_CHECK_INTERVAL;
			}

			lastNetworkReachability = reachability;

			// The server is polled only while the internet is up and the server is not yet
			// confirmed. Once a check succeeds, polling stops until the server state is reset.
			if (internetConnection && !serverConnection)
			{
				if (lastServerCheckTime >= SERVER_CHECK_INTERVAL)
				{
					NetworkManager.CheckServer(resp =>
					{
						// Only unavailable, transport and timeout errors count as the server being
						// down; any other reply, including other errors, counts as reachable.
						if (resp.WithError() &&
							(resp.error.code == ErrorCode.NOT_AVAILABLE ||
							resp.error.code == ErrorCode.TRANSPORT_ERROR ||
							resp.error.code == ErrorCode.TIMEOUT))
						{
							OnConnectionChanged(internetConnection, false, resp);
						}
						else
						{
							OnConnectionChanged(internetConnection, true, null);
						}
					});

					// Subtracting keeps any time beyond the interval. Example: 10.02 becomes 0.02,
					// and about ten more seconds of frames reach 10 again.
					lastServerCheckTime -= SERVER_CHECK_INTERVAL;
				}
				else
				{
					// Unscaled time keeps the polling rate the same when the game's time scale is
					// changed or paused.
					lastServerCheckTime += Time.unscaledDeltaTime;
				}
			}
		}

		private void OnConnectionChanged(bool internetConnection, bool serverConnection, IResponse response = null)
		{
			// Windows and offline mode change only when the server state flips, while the stored
			// flags and connectionChecked are updated on every call.
			if (this.serverConnection != serverConnection)
			{
				ShowHideNoConnection(serverConnection);
				ShowHideLockWindow(serverConnection);
				SetOfflineMode(!serverConnection, response);
			}

			this.internetConnection = internetConnection;
			this.serverConnection = serverConnection;
			this.connectionChecked = true;
		}
		
		/// <summary>
		/// Shows a NoInternet screen and hides it through a tween that lasts duration seconds.
		/// Existing tweens on that screen are removed first, so the new call's timing applies.
		/// </summary>
		public void ShowNoInternet(float duration = 1f)
		{
			var noConnectionScreen = WindowSystem.Show<NoInternetScreen>(x => x.OnParametersPass(true));

			TweenerGlobal.instance.removeTweens(noConnectionScreen);
			TweenerGlobal.instance.addTween(noConnectionScreen, duration).tag(noConnectionScreen).onComplete(() =>
			{
				if (noConnectionScreen != null)
				{
					noConnectionScreen.Hide();
				}
			});
		}

		private void ShowHideNoConnection(bool hasConnection)
		{
			if (!hasConnection)
			{
				// The shown window is kept so a later reconnect can hide it.
				this.noConnectionWindow = WindowSystem.Show<NoInternetScreen>(x => x.OnParametersPass(false));
			}
			else if (this.noConnectionWindow != null)
			{
				this.noConnectionWindow.Hide();
			}
		}

		private void ShowHideLockWindow(bool hasConnection)
		{
			if (!hasConnection)
			{
				// The lock screen appears only outside a battle and only when the current window
				// is a container that does not allow leaving into offline mode.
				if (Gameplay.Battle.current == null)
				{
					var currentWindow = WindowSystem.GetCurrentWindow() as Container;
					if (currentWindow != null && !currentWindow.supportOfflineModeToExit)
						this.lockWindow = WindowSystem.Show<NoInternetScreen>(x => x.OnParametersPass(true));
				}
			}
			else if (this.lockWindow != null)
			{
				this.lockWindow.Hide();
			}
		}

		/// <summary>
		/// These read and set the flag on the shared instance that both LateUpdate and Call check.
		/// </summary>
		public static bool GetOfflineModeCheckState()
		{
			return instance.offlineModeCheckEnabled;
		}

		public static void TurnOnOfflineModeCheck()
		{
			instance.offlineModeCheckEnabled = true;
		}

		public static void TurnOffOfflineModeCheck()
		{
			instance.offlineModeCheckEnabled = false;
		}

		public static void SetOfflineMode(bool state, IResponse response = null)
		{
			var platform = SocialUtils.GetActive();
			platform.SetOfflineMode(state);

			// Going offline with an error reply also passes that error to GameManager.RaiseError.
			if (state == true && response != null && response.WithError() == true)
			{
				GameManager.RaiseError(response, true);
			}

			// Events fire at once when going offline or when an authenticated user goes back
			// online; an unauthenticated return online sends them only after a silent relogin
			// succeeds.
			if (state == true || platform.localUser.authenticated)
			{
				if (onModeChanged != null)
					onModeChanged(state);

				WindowSystem.SendManualEvent(new OfflineModeChanged(state));
			}
			else if (state == false && !platform.localUser.authenticated)
			{
				TryToRelogin();
			}
		}
		
		/// <summary>
		/// Static guard that stops relogin attempts from overlapping; both the success and the
		/// failure callbacks clear it.
		/// </summary>
		static bool reloginInProgress = false;

		public static void TryToRelogin()
		{
			if (reloginInProgress)
			{
				Debug.LogWarning("OM: Failed to Relogin because we are already in relogin state");
				return;
			}

			// Relogin is refused until InitializeAfterAuth has run.
			if (instance.afterAuth == false)
			{
				Debug.LogWarning("OM: Failed to Relogin because of afterAuth = false");
				return;
			}

			var platform = SocialUtils.GetActive();
			if (platform.localUser.authenticated == false)
			{
				var state = false;
				reloginInProgress = true;
				// The success callback announces the online state (false) through the same event
				// and window message that SetOfflineMode uses.
				instance.SilentRelogin_INTERNAL(() =>
				{
					reloginInProgress = false;

					if (onModeChanged != null)
						onModeChanged(state);

					WindowSystem.SendManualEvent(new OfflineModeChanged(state));
				}, () =>
				{
					reloginInProgress = false;
				});
			}
		}

		/// <summary>
		/// Turns checking back on, then authenticates the platform user, fetches the profile and
		/// stores it. Success is reported only after GameManager's after-auth startup finishes; a
		/// failed authentication or profile request calls onFailure.
		/// </summary>
		void SilentRelogin_INTERNAL(System.Action onSuccess, System.Action onFailure)
		{
			TurnOnOfflineModeCheck();
			SocialUtils.GetActive().Authenticate(SocialUtils.GetActive().localUser, authResult =>
			{
				if (authResult && SocialUtils.GetActive().GetLocalProfile().authenticated)
				{
					NetworkManager.GetProfile(profileResponse =>
					{
						if (profileResponse.WithError() == false)
						{
							SocialUtils.GetActive().SetLocalProfile(profileResponse.data);
							StartCoroutine(WaitForAfterAuth(() =>
							{
								if (onSuccess != null)
									onSuccess();
							}));
						}
						else if (onFailure != null)
						{
							onFailure();
						}
					});
				}
				else if (onFailure != null)
				{
					onFailure();
				}
			});
		}

		/// <summary>
		/// Waits for the nested startup coroutine to finish before running the callback.
		/// </summary>
		IEnumerator WaitForAfterAuth(Action callback)
		{
			yield return StartCoroutine(GameManager.WaitForStartAfterAuth());
			callback();
		}
	}
}
