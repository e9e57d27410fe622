/*
 * Holds player-side connection and settings state. The static Context resolves the auth host from
 * the local override file, local mode, system language or a default. It then pushes the stat and
 * auth hosts into A/B testing, analytics, localization records and game data settings. An auth
 * response later supplies game, chat and HTTP hosts, which take precedence. LoadLocalProperties
 * must run before LoadContext, because UpdateHost reads localProperties. The instance loads user
 * settings from PlayerPrefs after auth, and static helpers build bot profiles, fetch other users
 * and list avatars.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace MW2.Managers {
	using MW2.ServerApi;
	using SocialPlatforms;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using UnityEngine.UI.Windows.Plugins.GameData;
	using Database;
	using UnityEngine.UI.Windows.Plugins.Analytics;
	using UnityEngine.UI.Windows.Plugins.ABTesting;
	using User;
	using Database.Managers;

	public class UsersManager : BaseManager<UsersManager> {

		public class Context {

			private int portAuth;
			private string host;
			private string statHost;
			/// <summary>
			/// Set by UpdateHosts from an auth response; while it is null, both ports report 0 and
			/// the hosts fall back to the auth host.
			/// </summary>
			private AuthResponseTO hostsTo;

			public string group { get; set; }

			public bool inEmulator {
				get {
					return BaseManager<NetworkManager>.instance.board.inEmulator;
				}
			}

			public bool inLocal {
				get {
					return BaseManager<NetworkManager>.instance.board.inLocal;
				}
			}

            public bool realMatch {
                get {
                    return BaseManager<NetworkManager>.instance.board.realMatch;
                }
            }

			private string hostAuthHttp {
				get {
					string result = null;
					if (portAuth <= 0) {
						result = string.Format("https://{0}", this.host);
					} else {
						result = string.Format("http://{0}:{1}", this.host, this.portAuth);
					}
					return result;
				}
			}

			public string GetHostAuthHttp() {
				return this.hostAuthHttp;
			}

			public int GetGamePort() {
				if (hostsTo == null) {
					return 0;
				}
				return hostsTo.gamePort;
			}

			public int GetLinkPort() {
				if (hostsTo == null) {
					return 0;
				}
				return hostsTo.chatPort;
			}

			public void SetStatHost(string host) {

				this.statHost = host;

			}

			public void SetAuthHost(string host) {

				this.host = host;

			}

			/// <summary>
			/// Falls back first to the chat host and then to the auth host.
			/// </summary>
			public string GetGameHost() {
				if (hostsTo != null && hostsTo.gameHost != null) {
					return this.hostsTo.gameHost;
				}
				return this.GetLinkHost();
			}
			public string GetLinkHost() {
				if (hostsTo != null && hostsTo.chatHost != null) {
					return this.hostsTo.chatHost;
				}
				return this.host;
			}
			public string GetLinkHostHttp() {
				if (hostsTo != null && hostsTo.httpHost != null) {
					return string.Format("https://{0}", this.hostsTo.httpHost);
				}
				// The fallback is the full auth base URL, which may be plain HTTP with a port
				// rather than HTTPS.
				return this.hostAuthHttp;
			}

			public void UpdateHosts(AuthResponseTO to) {

				this.hostsTo = to;

			}

			public void UpdateHost() {

				var localProps = UsersManager.localProperties;
				var settingsBoard = BaseManager<NetworkManager>.instance.board;

				int port = 0;
				// Precedence: a non-empty authHost from local.xml with its port, then local mode
				// on localhost:8888, then a host chosen by system language on the default HTTPS
				// port.
				if (string.IsNullOrEmpty(localProps.authHost) == false) {

					this.host = localProps.authHost;
					port = localProps.authPort;

				} else if (settingsBoard.inLocal == true) {

					this.host = "localhost";
					port = 8888;

				} else if (Application.systemLanguage == SystemLanguage.Chinese ||
						   Application.systemLanguage == SystemLanguage.ChineseSimplified ||
						   Application.systemLanguage == SystemLanguage.ChineseTraditional) {

					this.host = "auth-cn.game.example";

				} else {

					this.host = "auth.game.example";

				}
				this.portAuth = port;
				this.statHost = localProps.statHost;

				// A Chinese system language overrides the stat host even when local.xml sets one.
				if (Application.systemLanguage == SystemLanguage.Chinese ||
				    Application.systemLanguage == SystemLanguage.ChineseSimplified ||
				    Application.systemLanguage == SystemLanguage.ChineseTraditional) {

					this.statHost = "stat-cn.game.example";

				}

				// Runs last, because it copies the host and stat host just resolved into other
				// systems.
				this.ApplyHosts();

			}

			public void ApplyHosts() {

				// An empty stat host leaves the A/B testing and analytics services untouched.
				if (string.IsNullOrEmpty(this.statHost) == false) {

					ABTesting.ForEachService<UnityEngine.UI.Windows.Plugins.ABTesting.Services.UIWService>(service => {

						service.host = this.statHost;

					});

					Analytics.ForEachService<UnityEngine.UI.Windows.Plugins.Analytics.Services.UIWService>(service => {

						service.host = this.statHost;

					});

				}

				if (string.IsNullOrEmpty(this.hostAuthHttp) == false) {

					var infos = DatabaseManager.GetFiltered<LocalizationInfo>();
					foreach (var info in infos) {

						// Every localization record gets the auth base URL as its host, so its
						// GetUrl resolves against the auth server.
						info.host = this.hostAuthHttp;

					}

					var settings = GameDataSystem.GetSettings();
					// settings.url is used as a format template whose {0} is filled with the auth
					// base URL, and the result replaces the template in place.
					settings.url = string.Format(settings.url, this.hostAuthHttp);

				}

			}

		}

		/// <summary>
		/// XML overrides read from a properties root element; an element absent from the file
		/// leaves its field at the default of null, 0 or false.
		/// </summary>
		[System.Xml.Serialization.XmlRootAttribute("properties")]
		public class LocalProperties {
			public string duid;
			public string authHost;
			public int authPort;
			public string statHost;
			public int devKey;
			public bool noSteam;

			public void Save(string path) {
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LocalProperties));
				// FileMode.Create replaces any existing file at the path.
				using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
					serializer.Serialize(stream, this);
				}
			}

			public bool IsValidDUID() {
				return string.IsNullOrEmpty(this.duid) == false;
			}

			public static LocalProperties Load(string path) {
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LocalProperties));
				// FileMode.Open throws when the file is missing; LoadSilently checks for it first.
				using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open)) {
					return serializer.Deserialize(stream) as LocalProperties;
				}
			}

			public static LocalProperties LoadSilently() {
				// Reads local.xml from the current working directory; without that file, an empty
				// instance with no overrides is returned.
				var path = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "local.xml");
				if (System.IO.File.Exists(path) == true) {
					return LocalProperties.Load(path);
				}
				return new LocalProperties();
			}

			public static LocalProperties LoadFromText(string text) {
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LocalProperties));
				return serializer.Deserialize(new System.IO.StringReader(text)) as LocalProperties;
			}
		}

		public MW2.User.Settings settings;

		/// <summary>
		/// Shared statics: context must be set by LoadContext before any host getter runs, and
		/// localProperties by LoadLocalProperties before LoadContext or GetUID.
		/// </summary>
		public static Context context;
		public static LocalProperties localProperties;

		public UsersManager() { }

		public override LocalizationKey GetCaption() {
			return new LocalizationKey(string.Format("Managers|{0}", this.GetType().Name));
		}

		public static void LoadLocalProperties() {

			UsersManager.localProperties = LocalProperties.LoadSilently();

		}

		public static void LoadContext() {

			UsersManager.context = new Context();
			UsersManager.context.UpdateHost();

		}

		public void Save() {

			var str = JsonUtility.ToJson(this.settings);
			// Load reads the same key, so both methods must keep it in step.
			PlayerPrefs.SetString("Local.User.Settings.v3", str);
			PlayerPrefs.Save();

		}

		public void Load() {

			var str = PlayerPrefs.GetString("Local.User.Settings.v3", string.Empty).Trim();
			if (string.IsNullOrEmpty(str) == false) {

				// Unparsable JSON is swallowed and settings stays unchanged, which leads to
				// defaults when it is still null.
				try {

					this.settings = JsonUtility.FromJson<MW2.User.Settings>(str);

				} catch (Exception) { }

			}

			var loadDefaults = false;
			// Fresh settings get Initialize and then Default, while loaded settings get only
			// Initialize. Both are then applied, and defaults are saved at once so the next Load
			// finds them.
			if (this.settings == null) {

				this.settings = new MW2.User.Settings();
				this.settings.Initialize();
				this.settings.Default();

				loadDefaults = true;

			} else {

				this.settings.Initialize();

			}
			this.settings.Apply();

			
			if (loadDefaults == true) {

				this.Save();

			}

		}

		public string GetHostAuth() {

			return UsersManager.context.GetHostAuthHttp();

		}

		public string GetLinkHostHttp() {

			return UsersManager.context.GetLinkHostHttp();

		}

		public string GetGameHost() {

			return UsersManager.context.GetGameHost();

		}

		public int GetGamePort() {

			return UsersManager.context.GetGamePort();

		}

		public int GetLinkPort() {

			return UsersManager.context.GetLinkPort();

		}

		public string GetLinkHost() {

			return UsersManager.context.GetLinkHost();

		}

		public override System.Collections.IEnumerator InitializeAfterAuth(Action callback) {
			
			this.Load();
			
			return base.InitializeAfterAuth(callback);
		}

		public static string GetUID(int localPlayerIndex = 0) {

			var uid = SocialUtils.GetDeviceID(localPlayerIndex);
			// A non-empty duid from local.xml replaces the device ID for every player index; the
			// result is trimmed either way.
			if (UsersManager.localProperties.IsValidDUID() == true) {

				uid = UsersManager.localProperties.duid;

			}

			return uid.Trim();
			
		}

		public static IProfile GetGeneratedBotInfo(BotFriendInfo botFriendInfo, HeroInfo heroInfo = null, int heroLevel = 2) {
			BotProfile bot = new BotProfile();

			//fill authorized heroes
			var heroes = HeroesManager.GetItems();

			List<ProfileResponseTO.HeroClientTO> heroesList = new List<ProfileResponseTO.HeroClientTO>();
			for (int i = 0; i < heroes.Length; i++) {
				// Only heroes with a positive clientId are given to the bot, each at heroLevel
				// with empty statistics.
				if (heroes[i] == null || heroes[i].info.clientId <= 0) continue;
				heroesList.Add(new ProfileResponseTO.HeroClientTO() {
					clientId = heroes[i].info.clientId, stat = new ProfileResponseTO.StatisticTO(), level = heroLevel
				});
			}
			bot.SetHeroes(heroesList);

			var heroId = 0;
			if (heroInfo != null) {
				heroId = heroInfo.clientId;
			} else {
				// The int overload of Random.Range excludes its upper bound, so this picks a valid
				// index; an empty list still makes the lookup fail.
				heroId = heroesList[UnityEngine.Random.Range(0, heroesList.Count)].clientId;
			}

			// With friend data the bot copies that identity, league standing, experience and AI
			// complexity. Otherwise it gets server id -1 and a random name from WarlordBot11111 to
			// WarlordBot99998.
			if (botFriendInfo != null) {
				bot.SetServerUserId(botFriendInfo.data.userId);
				bot.SetUserName(botFriendInfo.data.name);
				bot.SetAvatarIndex(botFriendInfo.data.avatarIndex);
				bot.SetLeagueIndex(botFriendInfo.data.leagueIndex);
				bot.SetLeaguePlace(botFriendInfo.data.leaguePlace);
				bot.SetLeagueRating(botFriendInfo.data.leagueRating);
				bot.SetExperience(botFriendInfo.data.exp);
				bot.SetHeroClientId(heroId);
				bot.SetAIComplexity(botFriendInfo.aiComplexity);
			} else {
				bot.SetServerUserId(-1);
				bot.SetUserName(string.Format("WarlordBot{0}", UnityEngine.Random.Range(11111, 99999)));
				bot.SetHeroClientId(heroId);
			}

			return bot;
		}

		public static MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo GetGeneratedBotInfo(IBotProfile botInfo, int heroId, int heroLevel) {

			return new MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo(botInfo, heroId, heroLevel);

		}

		public static void LoadUserInfo(long userId, Action<IProfile> callback, Action<IResponse> onError = null) {

			// onError receives the failed response, and callback runs only after SetInfo signals
			// completion.
			NetworkManager.LoadUserInfo(userId, (ResponseData<UserProfileResponseTO> resp) => {
				if (resp.WithError()) {
					if (onError != null) onError(resp);
					return;
				}
				var userInfo = new UserProfile();
				userInfo.SetInfo(resp.data, () => {
					if (callback != null) {
						callback.Invoke(userInfo);
					}
				});
			});
		}

		//-------- AVATAR

		public static Dictionary<int, Texture2D> GetMyAvatars() {
			Dictionary<int, Texture2D> avatars = new Dictionary<int, Texture2D>();

			var avatarsFromDatabase = DatabaseManager.GetSource(db => db.avatars);
			for (int i = 0; i < avatarsFromDatabase.Length; i++) {
				var texture = avatarsFromDatabase[i];
				// Keys are 1-based: the first database avatar is stored under 1.
				avatars.Add(i + 1, texture);
			}
			return avatars;
		}

	}
}
