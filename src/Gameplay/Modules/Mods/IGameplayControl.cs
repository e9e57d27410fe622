/*
 * Contract for ending a battle: Victory for one player, and Defeat for one player with a
 * DefeatStatus reason or for several players without one.
 */
using System.Collections.Generic;

namespace MW2.Gameplay.Modules.Mods {

    public interface IGameplayControl {

        Module.Values values {get;}

        void Victory(Player player, bool ignoreRealGame = false);
        void Defeat(Player player, Battle.Results.DefeatStatus reason);
        void Defeat(IEnumerable<Player> players);

    }

}
