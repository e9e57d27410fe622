/*
 * Tournament data. The bracket is a tree of Item nodes, each holding two players, a match id and a
 * status. StateTO gives a brief summary of members and participation.
 */
namespace MW2.ServerApi
{
    public class StateTO : ModelTO
    {
        public int members;
        public bool takePart;
    }

    public class TournamentTO : ModelTO
    {
        public string conditions;
        public long startTs;
        public int members;
        public int currentMembers;
        public bool takePart;
        public Item root;

        /// <summary>
        /// l and r link child items, while pl and pr are the two players in this node's match.
        /// </summary>
        public class Item
        {
            public Item l;
            public Item r;
            public PlayerInfo pl;
            public PlayerInfo pr;
            public long matchId;
            public Status status;
        }

        public class PlayerInfo
        {
            public long id;
            public string name;
        }

        /// <summary>
        /// Stored as a byte. None is 0, which is also the value an unset field holds.
        /// </summary>
        public enum Status : byte
        {
            None = 0,
            Started = 1,
            Player1Won = 2,
            Player2Won = 3,
            Failed = 4,
        }
    }
}
