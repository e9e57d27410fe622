/*
 * Loads every RaceInfo record from the database during late initialization and serves it through
 * static lookups on the singleton instance: a random race, or the first race with a matching
 * clientId, null when none matches.
 */
using System;
using System.Collections;
using System.Linq;
using MW2.Database;
using MW2.Database.Managers;

namespace MW2.Managers
{
	public class RacesManager : BaseManager<RacesManager>
	{
		private RaceInfo[] races;

		public RacesManager()
		{
		}

		public override IEnumerator InitializeLate(Action callback)
		{
			this.races = DatabaseManager.GetFiltered<RaceInfo>(null);
			return base.InitializeLate(callback);
		}

		public static RaceInfo GetRandomRace()
		{
			return instance.races[UnityEngine.Random.Range(0, instance.races.Length)];
		}

		public static RaceInfo GetInfo(Int32 clientId)
		{
			return instance.races.FirstOrDefault(item => item.clientId == clientId);
		}
	}
}
