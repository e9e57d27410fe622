/// <summary>
/// One bundle to preload, by name.
/// </summary>
[System.Serializable]
public class BundleConfiguration
{
	public string BundleName;
}
