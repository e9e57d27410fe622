/*
 * Arena condition for ArenaConditions.Condition2 that acts only when a battle is created.
 */
namespace MW2.Database.Arena.Conditions
{
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;

    [ArenaCondition(ArenaConditions.Condition2)]
    public class Condition2 : MW2.Managers.IArenaCondition
    {
        public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            
        }

        public void OnBattleCreate(Battle battle)
        {
            // Adds the NoSkills flag to the new battle; every other hook is empty.
            battle.AddFlags(BattleFlags.NoSkills);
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
