namespace MW2.Database
{
	/// <summary>
	/// Shape of a grass patch of the legacy map data (MapInfo.GrassPointInfo).
	/// </summary>
	public enum FormType
	{
	}
}
