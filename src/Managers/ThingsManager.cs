using System.Collections;
using System.Collections.Generic;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Managers
{
	/// <summary>
	/// The kinds of things (trophies) by server type, read from the database, and their icons. An
	/// icon's path is the profile's image path with the icon number put in ({0}): a web address is
	/// downloaded, anything else is a resource path. Loaded icons are kept for reuse.
	/// </summary>
	public class ThingsManager : BaseManager<ThingsManager>
	{
		private readonly Dictionary<string, ThingInfo> infos = new Dictionary<string, ThingInfo>();
		private readonly Dictionary<string, Sprite> icons = new Dictionary<string, Sprite>();

		public ThingsManager() : base()
		{
		}

		/// <summary>
		/// Reads the thing kinds from the database again (they depend on the profile's test
		/// variant).
		/// </summary>
		public static void Refresh()
		{
			instance.infos.Clear();
			var all = DatabaseManager.GetFiltered<ThingInfo>();
			if (all == null) return;
			foreach (var info in all)
			{
				instance.infos[info.type] = info;
			}
		}

		/// <summary>
		/// Null for a type the database does not know.
		/// </summary>
		public static ThingInfo GetInfoByType(string type)
		{
			ThingInfo info;
			return type != null && instance.infos.TryGetValue(type, out info) == true ? info : null;
		}

		public static void SetImage(IImageComponent target, string imagePath, ProfileThings.ProfileThing thing)
		{
			SetImage(target, imagePath, thing.icon);
		}

		/// <summary>
		/// Sets the icon when it is loaded (at once when it is known); nothing without an image
		/// path or when the icon cannot be loaded.
		/// </summary>
		public static void SetImage(IImageComponent target, string imagePath, int icon)
		{
			if (string.IsNullOrEmpty(imagePath) == true) return;
			var path = string.Format(imagePath, icon);

			Sprite sprite;
			if (instance.icons.TryGetValue(path, out sprite) == true)
			{
				target.SetImage(sprite);
				return;
			}

			if (path.Contains("://") == true)
			{
				instance.StartCoroutine(instance.Download(path, target));
				return;
			}

			var texture = WindowSystemResources.Load<Texture2D>(path);
			if (texture != null)
			{
				target.SetImage(instance.AddIcon(path, texture));
			}
		}

		private IEnumerator Download(string url, IImageComponent target)
		{
			var www = new WWW(url);
			while (www.isDone == false)
			{
				yield return 0;
			}
			if (string.IsNullOrEmpty(www.error) == true && www.texture != null)
			{
				target.SetImage(this.AddIcon(url, www.texture));
			}
			www.Dispose();
		}

		private Sprite AddIcon(string path, Texture2D texture)
		{
			var sprite = Sprite.Create(texture, new UnityEngine.Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
			this.icons[path] = sprite;
			return sprite;
		}
	}
}
