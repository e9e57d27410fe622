namespace MW2.Database
{
	using System;
	using System.Collections.Generic;
	using UnityEngine.UI.Windows.Plugins.GameData;

	/// <summary>
	/// The experience track: each item gives its award once the player's experience reaches it.
	/// </summary>
	public class AwardsInfo : DatabaseItem<AwardsInfo>
	{
		[Serializable]
		public class Item
		{
			public GDInt experience;
			public AwardInfo award;

			public bool Contains(List<AwardInfo> awards)
			{
				return AssetsInstanceMap.IsInstanceOfAny(this.award, awards);
			}
		}

		public Item[] items;
	}
}
