namespace MW2.Managers
{
	/// <summary>
	/// Marks the object that holds the current arena and passes the battle hooks on to its
	/// conditions (ArenaManager.Arena).
	/// </summary>
	public interface IArenaConditionController
	{
	}
}
