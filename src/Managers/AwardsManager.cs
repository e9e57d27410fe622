using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Mods;

namespace MW2.Managers
{
	/// <summary>
	/// The experience track of awards (AwardsInfo in the database): the player has every award
	/// whose experience the profile has reached. Awards not had yet keep what they unlock (game
	/// modes, maps) locked.
	/// </summary>
	public class AwardsManager : BaseManager<AwardsManager>
	{
		public AwardsManager() : base()
		{
		}

		/// <summary>
		/// Every item of the track, lowest experience first; empty when the database has none.
		/// </summary>
		public static List<AwardsInfo.Item> GetAllAwardItems()
		{
			var info = DatabaseManager.GetFilteredFirst<AwardsInfo>();
			if (info == null || info.items == null) return new List<AwardsInfo.Item>();
			return info.items.Where(x => x != null && x.award != null).OrderBy(x => x.experience.Get()).ToList();
		}

		/// <summary>
		/// The awards of the items the local profile's experience has reached.
		/// </summary>
		public static List<AwardInfo> GetMyAwards()
		{
			var experience = SocialUtils.GetActive().GetLocalProfile().experience;
			return GetAllAwardItems().Where(x => x.experience.Get() <= experience).Select(x => x.award).ToList();
		}

		/// <summary>
		/// The awards the player does not have yet.
		/// </summary>
		internal static List<AwardInfo> GetLockedAwards()
		{
			var myAwards = GetMyAwards();
			return GetAllAwardItems().Where(x => x.Contains(myAwards) == false).Select(x => x.award).ToList();
		}

		/// <summary>
		/// True while an award not had yet unlocks the mode.
		/// </summary>
		public static bool IsModLocked(ModType mod)
		{
			return GetLockedAwards().Any(x => x.mods != null && x.mods.enabled == true && (x.mods.mods & mod) != 0);
		}
	}
}
