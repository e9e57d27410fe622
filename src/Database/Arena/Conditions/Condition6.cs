/*
 * Arena condition for ArenaConditions.Condition6 that changes the building production limit when a
 * battle is created; the other hooks are empty.
 */
namespace MW2.Database.Arena.Conditions
{
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;
    using MW2.Gameplay.Modules.Gameplay;
    using UnityEngine;

    [ArenaCondition(ArenaConditions.Condition6)]
    public class Condition6 : MW2.Managers.IArenaCondition
    {
        public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            
        }

        public void OnBattleCreate(Battle battle)
        {
            // Derived from the default multiplier rather than the current one, so repeated calls
            // do not compound, e.g. a default of 1 gives 2.
            battle.parameters.buildings.productionLimitMultiplier = battle.parameters.buildings.defaultProductionLimitMultiplier * 2f;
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
