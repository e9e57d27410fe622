/*
 * Arena condition for ArenaConditions.Condition3 that acts during matchmaking rather than in
 * battle; all battle hooks are empty.
 */
namespace MW2.Database.Arena.Conditions
{
    using MW2.Database.Map;
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;

    [ArenaCondition(ArenaConditions.Condition3)]
    public class Condition3 : MW2.Managers.IArenaCondition
    {
        public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            // Sets COOP mode on the matching parameters it receives.
            parameters.SetMode(Mode.COOP);
        }

        public void OnBattleCreate(Battle battle)
        {
            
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
