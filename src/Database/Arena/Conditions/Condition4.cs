/*
 * Arena condition for ArenaConditions.Condition4 that changes unit speed when a battle is created;
 * the other hooks are empty.
 */
namespace MW2.Database.Arena.Conditions
{
    using MW2.Gameplay;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;
    using MW2.Gameplay.Modules.Gameplay;

    [ArenaCondition(ArenaConditions.Condition4)]
    public class Condition4 : MW2.Managers.IArenaCondition
    {
        public void OnMatching(MultiplayerManager.Matching.Parameters parameters)
        {
            
        }

        public void OnBattleCreate(Battle battle)
        {
            // Derived from defaultSpeed rather than speed, so repeated calls still give exactly
            // double, e.g. a default of 3 gives 6.
            battle.parameters.units.speed = battle.parameters.units.defaultSpeed * 2f;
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
