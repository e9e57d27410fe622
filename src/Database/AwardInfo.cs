namespace MW2.Database
{
	using System;
	using UnityEngine.UI.Windows.Plugins.GameData;
	using MW2.Gameplay.Modules.Mods;

	/// <summary>
	/// An award of the experience track: what it unlocks (player counts, a game mode, maps) and
	/// the gems it gives.
	/// </summary>
	public class AwardInfo : DatabaseServerItemInfo<AwardInfo>
	{
		public enum PlayersCount : byte
		{
			Two   = 2,
			Three = 3,
			Four  = 4,
		}

		[Serializable]
		public class PlayersUnlock
		{
			public bool enabled;
			public PlayersCount players;
		}

		[Serializable]
		public class ModsUnlock
		{
			public bool enabled;
			public ModType mods;
		}

		[Serializable]
		public class MapsUnlock
		{
			public bool enabled;
			public MapBaseInfo[] list;
		}

		[Serializable]
		public class Reward
		{
			public GDInt gems;
		}

		public PlayersUnlock players;
		public ModsUnlock mods;
		public MapsUnlock maps;
		public Reward resources;
	}
}
