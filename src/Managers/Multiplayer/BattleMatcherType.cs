using MW2.Gameplay;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// Matcher values of a played match (HistoryItem.matcher): the BattleType the match was
	/// found with. Multiplayer is the rating matching against other people.
	/// </summary>
	public static class BattleMatcherType
	{
		public const int Multiplayer = (int)BattleType.Rating;
		public const int Custom = (int)BattleType.Custom;
	}
}
