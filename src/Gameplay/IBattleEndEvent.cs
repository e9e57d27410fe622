namespace MW2.Gameplay
{
	/// <summary>
	/// Manual window event sent when a battle has been unloaded.
	/// </summary>
	public interface IBattleEndEvent
	{
	}
}
