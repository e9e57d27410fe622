/*
 * Provides the game's global control points: setup of every manager, server-error handling, battle
 * and window teardown, and returns to the login or loader screen. Setup registers the managers in
 * a fixed sequence and stores the error handler that RaiseError later calls. CloseBattle, CloseAll
 * and FullRestart chain through callbacks, and each step starts only when the previous
 * asynchronous step reports completion. The static methods reach the registered instance to run
 * coroutines or read the loaded flag, so they need Register to have run.
 */
using System;
using System.Collections;
using Assets.MW2Data.Main.Managers.AssetsPreloader;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.Console;
using MW2.Managers.Replays;
using MW2.Managers.Multiplayer;
using MW2.Managers.SaveLoad;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.EditorTools.Console;
using MW2.UI.Functions.InfoFunction.Info;
using MW2.UI.Other.MainLoader;
using MW2.UI.Social.Login;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
namespace MW2.Managers
{
	public class GameManager : BaseManager<GameManager>
	{
		private bool loaded = false;
		
		/// <summary>
		/// Set once in Setup. It stays null if Setup is called without a handler, and RaiseError
		/// then only logs.
		/// </summary>
		private static Action<IResponse, bool> onError = null;

		/// <summary>
		/// Counts consecutive timeouts across all callers of ResolveTimeout.
		/// </summary>
		private static int timeoutCount = 0;
		public const int TIMEOUT_COUNT_MAX = 5;

		public static void SetMemoryWarningCallback(Action callback)
		{
		}
		
		/// <summary>
		/// Runs onTimeout for up to five timeouts in a row. The sixth raises the count to 6, which
		/// is more than 5, so the counter resets and onOther runs. Any other error code also resets
		/// the counter and runs onOther.
		/// </summary>
		public static void ResolveTimeout(IResponse response, Action onTimeout, Action onOther)
		{
			if (response.error.code == ErrorCode.TIMEOUT)
			{
				GameManager.timeoutCount++;
				if (GameManager.timeoutCount > TIMEOUT_COUNT_MAX)
				{
					GameManager.timeoutCount = 0;
					onOther();
				}
				else
				{
					onTimeout();
				}
			}
			else
			{
				GameManager.timeoutCount = 0;
				onOther();
			}
		}
		
		public static void RaiseError(IResponse response)
		{
			RaiseError(response, false);
		}
		
		public static void RaiseError(IResponse response, bool quit)
		{
			if (response.WithError())
			{
				Assets.Scripts.ProfilerTools.GameLog.LogError(string.Format("RaiseError: {0}", response.error.text));
				
				// A NOT_AUTHORIZED error restarts to the login screen after 2 seconds. It returns
				// early, so the stored onError handler is not called for this case.
				if (response.error.code == ErrorCode.NOT_AUTHORIZED)
				{
					GameManager.Restart(2f);
					
					return;
				}
			}
			
			if (onError != null)
			{
				onError(response, quit);
			}
		}
		
		public static void OnGameLoaded()
		{
			instance.loaded = true;
		}

		public static bool IsGameLoaded()
		{
			return instance.loaded;
		}

		public static void CleanUp(Action callback)
		{
			// StartCoroutine runs the coroutine to its first yield at once, so callback is called
			// before CleanUp returns.
			instance.StartCoroutine(instance.CleanUp_INTERNAL(callback));
		}

		private IEnumerator CleanUp_INTERNAL(Action callback)
		{
			Debug.LogWarning("GameManager CleanUp_INTERNAL");
			WindowSystemResources.Cleanup();
			callback();
			yield break;
		}

		public static void FullRestart()
		{
			// Unlike Restart, this also clears manager state, coroutines and tweens before going
			// back to MainLoaderScreen instead of LoginScreen.
			CloseAll(() =>
				{
					Debug.LogWarning("Full: Restarting...");

					MultiplayerManager.CleanUp();
					Managers.CleanUp();
					ME.Coroutines.StopAll();

					TweenerGlobal.instance.ClearAll();
					TweenerGlobal.gameTimeInstance.ClearAll();

					WindowSystem.HideAsyncLoader();

					ConsoleScreen consoleScreen = WindowSystem.FindOpened<ConsoleScreen>();
					WindowSystem.DestroyWindow(consoleScreen);

					WindowSystem.HideAllAndClean(null, () =>
						{
							WindowSystem.Show<MainLoaderScreen>();

							Debug.LogWarning("Full: Restarted");
						}, true);
				});
		}

		public static void Restart()
		{
			WindowSystem.HideAsyncLoader();

			WindowSystem.HideAllAndClean(null, () =>
				{
					WindowSystem.Show<LoginScreen>();
				}, true);
		}

		public static void Restart(float timeout)
		{
			instance.Restart_INTERNAL(timeout);
		}
		
		private void Restart_INTERNAL(float timeout)
		{
			// The info window is shown before HideAllAndClean is called and is passed to it. The
			// coroutine that hides the window starts only in the completion callback.
			InfoScreen infoWindow = WindowSystem.Show<InfoScreen>((w) => {
				w.OnParametersPass(MessageType.Attention, new LocalizationKey("Common|ReloginMessage"));
			});
			WindowSystem.HideAllAndClean(infoWindow, () => {
				StartCoroutine(Restart_INTERNAL_YIELD(infoWindow, timeout));
			}, true);
		}

		private System.Collections.Generic.IEnumerator<byte> Restart_INTERNAL_YIELD(WindowBase infoWindow, float timeout)
		{
			float timer = 0;
			while (timer < timeout)
			{
				// Unscaled time keeps the wait at real seconds even if Time.timeScale is changed
				// or zero.
				timer += Time.unscaledDeltaTime;
				yield return 0;
			}
			
			infoWindow.Hide();
			WindowSystem.Show<LoginScreen>();
		}

		public static void Logout(Action callback)
		{
			// Removes the stored access id, so the login screen that follows cannot reuse it.
			PlayerPrefs.DeleteKey(LoginScreen.LocalKey("MW2.Auth.AccessId"));
			WindowSystem.HideAllAndClean(null, () => {
				WindowSystem.Show<LoginScreen>();
				if (callback != null)
				{
					callback();
				}
			}, true);
		}

		private static void OnReceiveMemoryWarning()
		{
			WindowSystemResources.CleanupUnityMemory();
		}

		public static void Setup(MW2.Gameplay.Battle.Mode mode, Action<IResponse, bool> onError = null)
		{
			SetMemoryWarningCallback(OnReceiveMemoryWarning);

			// Invariant culture makes number and date formatting and parsing independent of the
			// device locale.
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

			if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer ||
				WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android)
			{
				// Sleep timeout is in seconds, so mobile screens may dim after two minutes without
				// input.
				Screen.sleepTimeout = 120;
			}
			
			// Local properties are loaded before any registration because localProperties.noSteam
			// is read at the end of Setup.
			UsersManager.LoadLocalProperties();

			Register();

			GameManager.onError = onError;

			DatabaseManager.Register();

			AssetsPreloaderManager.Register();

			LocalizationManager.Register();

			UnityAPIManager.Register();

			TimeManager.Register();

			BugReportManager.Register();

			GameDataManager.Register();
			AnalyticsManager.Register();
			ABTestingManager.Register();
			FirstStartManager.Register();

			NetworkManager.Register();

			OfflineManager.Register();

			ConsoleManager.Register();

			NotificationsManager.Register();
			NewsManager.Register();

			RateUsManager.Register();

			AudioManager.Register();
			
			CraftManager.Register();
			ChestsManager.Register();

			HeroesManager.Register();

			UsersManager.Register();
			RacesManager.Register();
			MapsManager.Register();
			
			Manager.Register();

			MultiplayerManager.Register();

			ChatManager.Register();
			FriendsManager.Register();

			OffersManager.Register();

			AIManager.Register();

			CampaignManager.Register();
			CustomGameManager.Register();
			LeaguesManager.Register();
			AwardsManager.Register();
			TasksManager.Register();

			global::MW2.Managers.Input.Manager.Register();
			CursorsManager.Register();

			ReplaysManager.Register();
			ArenaManager.Register();

			SkinsManager.Register();

			ThingsManager.Register();

			AdsManager.Register();
			AvatarsManager.Register();
			SocialsManager.Register();

			AchievementManager.Register();
			LocalSocialManager.Register();

			// In Editor mode SteamManager is never registered, and the offline-mode check is
			// turned off instead.
			if (mode != global::MW2.Gameplay.Battle.Mode.Editor)
			{
				if (UsersManager.localProperties.noSteam)
				{
				}
				else
				{
					SteamManager.Register();
				}
			}
			else
			{
				OfflineManager.TurnOffOfflineModeCheck();
			}

			PurchasesManager.Register();
		}

		public void LateUpdate()
		{
			// Until OnGameLoaded runs, holding the primary mouse button or a touch turns on
			// WindowSystemLogger logging.
			if (!this.loaded && UnityEngine.Input.GetMouseButton(0))
			{
				WindowSystemLogger.SetState(true, LogType.Log);
			}
		}

		public static void CloseBattle(Action callback = null)
		{
			// The teardown runs in order: campaign deactivation, battle destruction, clearing
			// Battle.current, resource cleanup, and then the caller's callback. It runs whether or
			// not a battle exists.
			Action callback0 = delegate {
				CampaignManager.SetInactive(delegate {
					MW2.Gameplay.Battle.Destroy(() => {
						MW2.Gameplay.Battle.current = null;

						WindowSystemResources.Cleanup();

						if (callback != null)
						{
							callback();
						}
					});
				}, true);
			};

			try
			{
				if (MW2.Gameplay.Battle.current != null)
				{
					TweenerGlobal.instance.removeGroup(MW2.Gameplay.Battle.current);

					MW2.Gameplay.Battle.current.GetRoot().OnUnload();

					MW2.Gameplay.Battle.current.Stop();
				}
			}
			catch (Exception)
			{
			}
			
			callback0();
		}

		public static void CloseAll(Action callback = null, bool immediately = false)
		{
			CloseBattle(delegate {
				// The caller's callback runs before WindowSystemResources.Cleanup, and both run
				// only after all windows are hidden.
				WindowSystem.HideAllAndClean(() => {
					MW2.Gameplay.Battle.current = null;
					
					if (callback != null)
					{
						callback();
					}
					
					WindowSystemResources.Cleanup();
				}, immediately);
			});
		}
		
		/// <summary>
		/// This must be iterated as a coroutine, because the nested manager initialization runs
		/// only while it is being iterated.
		/// </summary>
		public static IEnumerator WaitForStart(Action<IManager, float> onManager)
		{
			yield return instance.WaitForStart_INTERNAL(onManager);
		}
		
		private IEnumerator WaitForStart_INTERNAL(Action<IManager, float> onManager)
		{
			yield return Managers.Init(onManager);
		}
		
		public static IEnumerator WaitForStartLate(Action<IManager, float> onManager)
		{
			yield return instance.WaitForStartLate_INTERNAL(onManager);
		}
		
		private IEnumerator WaitForStartLate_INTERNAL(Action<IManager, float> onManager)
		{
			yield return Managers.InitLate(onManager);
		}

		public static IEnumerator WaitForStartAfterAuth()
		{
			yield return instance.WaitForStartAfterAuth_INTERNAL();
		}
		
		private IEnumerator WaitForStartAfterAuth_INTERNAL()
		{
			long id = Assets.Scripts.ProfilerTools.GameProfiler.BeginWatch("WaitForStartAfterAuth");
			yield return Managers.InitAfterAuth();
		}
	}
}
