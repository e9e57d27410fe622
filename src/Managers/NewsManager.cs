using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers
{
	/// <summary>
	/// The news from the server (v/news/get) for the current language, newest first. A news item
	/// is new until SetRead marks the newest one read; the read mark is kept in PlayerPrefs.
	/// Listeners registered with RegisterForNew learn whether there is something new whenever
	/// that may have changed.
	/// </summary>
	public class NewsManager : BaseManager<NewsManager>
	{
		private const string LAST_READ_KEY = "News.LastReadIndex";
		private const string ANY_LANGUAGE = "Any";

		private NewsResponseItemTO[] items = new NewsResponseItemTO[0];
		private Action<bool> onNew;

		public NewsManager() : base()
		{
		}

		/// <summary>
		/// The news is requested after login without holding the start up.
		/// </summary>
		public override IEnumerator InitializeAfterAuth(Action callback)
		{
			UpdateInfo();
			return base.InitializeAfterAuth(callback);
		}

		/// <summary>
		/// Requests the news again (the language may have changed); a failed request keeps the
		/// news already known.
		/// </summary>
		public static void UpdateInfo()
		{
			NetworkManager.GetNews(response =>
			{
				if (IsRegistered() == false || response.WithError() == true || response.data == null) return;
				instance.SetItems(response.data.items);
			});
		}

		/// <summary>
		/// The newest item; with no news an empty item with seenIndex -1, which is never new.
		/// </summary>
		public static NewsResponseItemTO GetFirst()
		{
			return instance.items.Length > 0 ? instance.items[0] : new NewsResponseItemTO() { seenIndex = -1 };
		}

		public static bool HasNew()
		{
			return instance.items.Length > 0 && instance.items[0].seenIndex > PlayerPrefs.GetInt(LAST_READ_KEY, -1);
		}

		/// <summary>
		/// Marks everything up to the newest item read.
		/// </summary>
		public static void SetRead()
		{
			if (instance.items.Length == 0) return;
			PlayerPrefs.SetInt(LAST_READ_KEY, instance.items[0].seenIndex);
			PlayerPrefs.Save();
			instance.RaiseNew();
		}

		public static void RegisterForNew(Action<bool> callback)
		{
			instance.onNew += callback;
		}

		public static void UnregisterForNew(Action<bool> callback)
		{
			instance.onNew -= callback;
		}

		/// <summary>
		/// Keeps the items for the current language; a seenIndex of -1 becomes the item's place in
		/// the server's list.
		/// </summary>
		private void SetItems(NewsResponseItemTO[] received)
		{
			var language = LocalizationSystem.GetCurrentLanguage().ToString();
			var list = new List<NewsResponseItemTO>();
			for (int i = 0; received != null && i < received.Length; ++i)
			{
				var item = received[i];
				if (item == null) continue;
				if (item.seenIndex == -1) item.seenIndex = i;
				var included = item.includeLocalizations == null || item.includeLocalizations.Length == 0 || MatchesLanguage(item.includeLocalizations, language);
				var excluded = item.excludeLocalizations != null && MatchesLanguage(item.excludeLocalizations, language);
				if (included == true && excluded == false) list.Add(item);
			}
			this.items = list.OrderByDescending(x => x.seenIndex).ToArray();
			this.RaiseNew();
		}

		private static bool MatchesLanguage(string[] languages, string language)
		{
			return languages.Any(x => x == ANY_LANGUAGE || string.Equals(x, language, StringComparison.OrdinalIgnoreCase));
		}

		private void RaiseNew()
		{
			if (this.onNew != null) this.onNew(HasNew());
		}
	}
}
