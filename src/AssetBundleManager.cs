using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using AssetBundlesModule;
using Object = UnityEngine.Object;

/// <summary>
/// Loads asset bundles from the AssetBundles folder of the streaming assets, by bundle name,
/// and keeps each loaded bundle until it is unloaded. A missing bundle file gives null
/// results. Bundles are not reference-counted.
/// </summary>
public class AssetBundleManager
{
	private class Resource : IAssetBundleResource
	{
		public readonly AssetBundle bundle;
		public readonly string path;

		public Resource(AssetBundle bundle, string path)
		{
			this.bundle = bundle;
			this.path = path;
		}

		public T LoadAsset<T>(string assetName) where T : Object
		{
			return this.bundle.LoadAsset<T>(assetName);
		}
	}

	public static readonly AssetBundleManager Instance = new AssetBundleManager();

	private readonly Dictionary<string, Resource> bundles = new Dictionary<string, Resource>();

	public static string GetBundlePath(string bundleName)
	{
		return Path.Combine(Application.streamingAssetsPath, "AssetBundles", bundleName);
	}

	/// <summary>
	/// The loaded bundle, or null when it is not loaded.
	/// </summary>
	public IAssetBundleResource GetAssetBundleResource(string bundleName)
	{
		Resource resource;
		return this.bundles.TryGetValue(bundleName, out resource) == true ? resource : null;
	}

	/// <summary>
	/// Loads the bundle unless it is loaded; the async source loads it a frame later.
	/// </summary>
	public IEnumerator GetAssetBundleResourceAsync(string bundleName, AssetBundleSourceType sourceType)
	{
		if (this.bundles.ContainsKey(bundleName) == true) yield break;
		if (sourceType == AssetBundleSourceType.AsyncLocalFile) yield return null;
		if (this.bundles.ContainsKey(bundleName) == true) yield break;

		var path = GetBundlePath(bundleName);
		var bundle = File.Exists(path) == true ? AssetBundle.LoadFromFile(path) : null;
		if (bundle != null)
		{
			this.bundles.Add(bundleName, new Resource(bundle, path));
		}
	}

	/// <summary>
	/// Loads the bundle, then hands over all its assets of the given type (null when the
	/// bundle cannot be loaded).
	/// </summary>
	public IEnumerator LoadAssetsAsync(Type type, string bundleName, AssetBundleSourceType sourceType, Action<Object[]> callback)
	{
		yield return this.GetAssetBundleResourceAsync(bundleName, sourceType);

		Resource resource;
		var assets = this.bundles.TryGetValue(bundleName, out resource) == true ? resource.bundle.LoadAllAssets(type) : null;
		if (callback != null) callback(assets);
	}

	/// <summary>
	/// Loads the bundle, then hands over its first asset of type T (null when there is none).
	/// </summary>
	public IEnumerator LoadAssetAsync<T>(string bundleName, AssetBundleSourceType sourceType, Action<T> callback) where T : Object
	{
		Object[] assets = null;
		yield return this.LoadAssetsAsync(typeof(T), bundleName, sourceType, x => assets = x);
		if (callback != null) callback(assets != null ? assets.OfType<T>().FirstOrDefault() : null);
	}

	/// <summary>
	/// unloadAllLoadedObjects also destroys the assets taken from the bundle. force is
	/// accepted for callers that unload a bundle still in use; without reference counts every
	/// unload is immediate.
	/// </summary>
	public void UnloadAssetBundle(string bundleName, bool unloadAllLoadedObjects, bool force)
	{
		Resource resource;
		if (this.bundles.TryGetValue(bundleName, out resource) == false) return;
		resource.bundle.Unload(unloadAllLoadedObjects);
		this.bundles.Remove(bundleName);
	}

	public string[] GetLoadedBundleNames()
	{
		return this.bundles.Keys.ToArray();
	}

	/// <summary>
	/// File size in bytes of a loaded bundle; -1 when it is not loaded.
	/// </summary>
	public long GetBundleSize(string bundleName)
	{
		Resource resource;
		if (this.bundles.TryGetValue(bundleName, out resource) == false) return -1L;
		return new FileInfo(resource.path).Length;
	}
}
