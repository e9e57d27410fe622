/*
 * Arena condition matched to ArenaConditions.Condition1 through its attribute; only the
 * battle-creation hook acts, and the others are empty.
 */
namespace MW2.Database.Arena.Conditions
{
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;

    [ArenaCondition(ArenaConditions.Condition1)]
    public class Condition1 : MW2.Managers.IArenaCondition
    {
        public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            
        }

        public void OnBattleCreate(Battle battle)
        {
            // The flags are added at creation, so the battle starts with conversion to house,
            // smithy and tower and all upgrades switched off.
            battle.AddFlags(BattleFlags.NoConvertToHouse);
            battle.AddFlags(BattleFlags.NoConvertToSmithy);
            battle.AddFlags(BattleFlags.NoConvertToTower);
            battle.AddFlags(BattleFlags.NoUpgrade);
        }

        public void OnBattleBegin(Battle battle)
        {
            
        }

        public void OnBattleUpdate(Battle battle)
        {
            
        }

        public void OnBattleEnd(Battle battle)
        {
            
        }
    }
}
