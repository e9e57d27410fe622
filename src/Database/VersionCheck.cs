namespace MW2.Database
{
	/// <summary>
	/// A version bound of a database item; only an enabled bound is checked.
	/// </summary>
	[System.Serializable]
	public struct VersionCheck
	{
		public bool enabled;
		public UnityEngine.UI.Windows.Version version;
	}
}
