using System;

namespace MW2.Managers.Tournaments {
	/// <summary>
	/// One rule of a tournament: game and break times in seconds, a break after every
	/// breakEvery games, the wins needed, and the game mode.
	/// </summary>
	[Serializable]
	public class Condition {

		public int gameTime;
		public int breakTime;
		public int breakEvery;
		public int wins;
		public MW2.Gameplay.Modules.Mods.ModType mods;

	}
}
