/*
 * Arena condition for ArenaConditions.Condition7 that changes morale gain and loss when a battle
 * is created; the other hooks are empty.
 */
namespace MW2.Database.Arena.Conditions
{
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;
    using MW2.Gameplay.Modules.Gameplay;
    using UnityEngine;

    [ArenaCondition(ArenaConditions.Condition7)]
    public class Condition7 : MW2.Managers.IArenaCondition
    {
        public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            
        }

        public void OnBattleCreate(Battle battle)
        {
            // Both multipliers are doubled from their defaults rather than their current values,
            // so repeated calls do not compound, e.g. defaults of 1 and 0.5 become 2 and 1.
            battle.parameters.morale.pointsIncreaseMultiplier = battle.parameters.morale.defaultPointsIncreaseMultiplier * 2f;
            battle.parameters.morale.pointsDecreaseMultiplier = battle.parameters.morale.defaultPointsDecreaseMultiplier * 2f;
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
