using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ME.FS;
using ME.FS.Core;
using ME.FS.Core.Detail;
using ME.FS.Lib;

namespace AssetBundlesModule
{
	/// <summary>
	/// Reports on the loaded asset bundles for the console: the loaded list, snapshots saved under
	/// a tag (with or without sizes), their text, and a file with that text in the cache folder.
	/// </summary>
	public static class AssetBundleInfo
	{
		public class Item
		{
			public string name;
			/// <summary>
			/// Bytes; -1 when sizes were not collected.
			/// </summary>
			public long size;
		}

		public const string FILE_NAME = "AssetBundlesInfo.txt";

		private static readonly List<KeyValuePair<string, List<Item>>> savedStates = new List<KeyValuePair<string, List<Item>>>();

		public static string[] GetLoadedBundles()
		{
			return AssetBundleManager.Instance.GetLoadedBundleNames();
		}

		public static List<Item> GetActiveInfo(bool withSize)
		{
			return GetLoadedBundles().Select(x => new Item() {
				name = x,
				size = withSize == true ? AssetBundleManager.Instance.GetBundleSize(x) : -1L,
			}).ToList();
		}

		/// <summary>
		/// One bundle per line; fullInfo adds the size (when collected) and a total.
		/// </summary>
		public static string ToText(List<Item> items, bool fullInfo)
		{
			var text = new StringBuilder();
			foreach (var item in items)
			{
				text.Append(item.name);
				if (fullInfo == true && item.size >= 0L) text.AppendFormat(": {0} bytes", item.size);
				text.AppendLine();
			}
			if (fullInfo == true)
			{
				text.AppendFormat("Bundles: {0}, size: {1} bytes", items.Count, items.Where(x => x.size > 0L).Sum(x => x.size));
			}
			return text.ToString();
		}

		public static void SaveActiveState(string tag, bool withSize)
		{
			savedStates.Add(new KeyValuePair<string, List<Item>>(tag, GetActiveInfo(withSize)));
		}

		/// <summary>
		/// Every saved snapshot in saving order, each under its tag.
		/// </summary>
		public static string GetTextData(bool fullInfo)
		{
			var text = new StringBuilder();
			foreach (var state in savedStates)
			{
				text.AppendFormat("[{0}]", state.Key).AppendLine();
				text.AppendLine(ToText(state.Value, fullInfo));
			}
			return text.ToString();
		}

		/// <summary>
		/// Writes the full text of the snapshots to AssetBundlesInfo.txt in the cache folder.
		/// </summary>
		public static void SaveToFile()
		{
			var path = Path.Combine(Singleton<FileSystem, FileSystemCommon>.instance.GetCachePath(), FILE_NAME);
			File.WriteAllText(path, GetTextData(true));
		}

		/// <summary>
		/// Unloads every loaded bundle with its assets, then collects garbage.
		/// </summary>
		public static void UnloadAndClean()
		{
			foreach (var name in GetLoadedBundles())
			{
				AssetBundleManager.Instance.UnloadAssetBundle(name, true, true);
			}
			GC.Collect();
		}
	}
}
