using System;
using MW2.Managers.SocialPlatforms;

namespace MW2.Managers.Tournaments {
	/// <summary>
	/// The knockout bracket: root is the final match; each match leads back to the two matches
	/// whose winners meet in it (prev1, prev2). maxSlots is the number of player slots.
	/// </summary>
	[Serializable]
	public class Grid {

		public enum Status : byte {
			None = 0,
			Started = 1,
			Player1Won = 2,
			Player2Won = 3,
			Failed = 4,
		}

		[Serializable]
		public class Item {

			public Item prev1;
			public Item prev2;
			public Profile playerInfo1;
			public Profile playerInfo2;
			public long matchId;
			public Status status;

		}

		public int maxSlots;
		public Item root;

	}
}
