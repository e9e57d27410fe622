// Stand-in for the game's servers: the game server's custom rooms (see Game.cs).
using System.Collections.Generic;

namespace Server {

    public sealed partial class Stand {

        private void ReceiveCustom(GameClient client, string func, int idx, string msg) {
        }

        private void LeaveCustom(Room room, GameClient client, List<Seat> seats) {
        }

    }

}
