namespace MW2.ServerApi
{
	/// <summary>
	/// Marker of every API message: the requests and responses that Connector sends and parses.
	/// </summary>
	public interface IModelTO
	{
	}
}
