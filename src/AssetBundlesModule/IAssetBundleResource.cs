namespace AssetBundlesModule
{
	/// <summary>
	/// A loaded bundle; LoadAsset gives the named asset, or null when the bundle has none of
	/// type T under that name.
	/// </summary>
	public interface IAssetBundleResource
	{
		T LoadAsset<T>(string assetName) where T : UnityEngine.Object;
	}
}
