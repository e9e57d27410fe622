namespace AssetBundlesModule
{
	/// <summary>
	/// Where a bundle is read from: a local file, loaded at once or spread over the next frame.
	/// </summary>
	public enum AssetBundleSourceType : byte
	{
		LocalFile      = 0,
		AsyncLocalFile = 1,
	}
}
