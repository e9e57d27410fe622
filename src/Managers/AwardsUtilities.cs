using System.Linq;
using MW2.Database;

namespace MW2.Managers
{
	public static class AwardsUtilities
	{
		/// <summary>
		/// Leaves out the maps that an award not had yet unlocks; the others keep their order.
		/// </summary>
		public static MapBaseInfo[] FilterByAwards(MapBaseInfo[] maps)
		{
			var lockedMaps = AwardsManager.GetLockedAwards()
				.Where(x => x.maps != null && x.maps.enabled == true && x.maps.list != null)
				.SelectMany(x => x.maps.list)
				.ToList();
			return maps.Where(x => AssetsInstanceMap.IsInstanceOfAny(x, lockedMaps) == false).ToArray();
		}
	}
}
