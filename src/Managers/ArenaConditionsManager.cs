/*
 * Declares single-bit arena condition ids and a hook interface for matchmaking and each stage of a
 * battle.
 */
using MW2.Gameplay;
using MW2.Managers.Multiplayer;

namespace MW2.Managers
{
	/// <summary>
	/// Not marked [Flags], yet each member is one distinct bit, so all seven conditions together
	/// make 127.
	/// </summary>
	public enum ArenaConditions
	{
		None        = 0,
		Condition1  = 1 << 0,
		Condition2  = 1 << 1,
		Condition3  = 1 << 2,
		Condition4  = 1 << 3,
		Condition5  = 1 << 4,
		Condition6  = 1 << 5,
		Condition7  = 1 << 6,
	}

	public interface IArenaCondition
	{
		void OnMatching(MultiplayerManager.Matching.Parameters parameters);
		void OnBattleCreate(Battle battle);
		void OnBattleBegin(Battle battle);
		void OnBattleUpdate(Battle battle);
		void OnBattleEnd(Battle battle);
	}
}
