namespace MW2.Database.Things
{
	/// <summary>
	/// Base of a thing's game data; each subclass is built from its server data object.
	/// </summary>
	public abstract class ThingDataBase
	{
	}
}
