/*
 * When used, kills every unit at each affected point and gives the point's owner morale in
 * proportion to the units killed. Morale is summed per player, and each player is awarded once.
 */
using System.Collections.Generic;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.GameData;
using Object = UnityEngine.Object;

namespace MW2.Database.EnergySkills.Modificators
{
	public class PointsVictim : SkillPointModificatorInfoBase
	{
		public class Modificator : PointsModificatorBase
		{
			private readonly PointsVictim info;

			public Modificator(PointsVictim infoBase) : base(infoBase)
			{
				this.info = infoBase;
			}
			
			protected override bool Use()
			{
				if (base.Use() == false) return false;

				var points = this.points;
				// Collecting morale per player here means AddMoralePoints is called once per
				// player.
				var morale = new Dictionary<Player, float>();
				for (var i = 0; i < points.Count; ++i)
				{
					var point = points[i];
					// The value is truncated to whole units. Example: 12 units at a moralePerUnit
					// of 0.5 give 6 morale.
					var count = (int)point.baseModule.value;
					var moraleValue = this.info.moralePerUnit * count;
					point.baseModule.KillUnits(this.owner, this.owner, count, true, PlayerStatistic.Key.UnitsDeadBySkills);

					var player = point.GetOwner();

					if (morale.ContainsKey(player) == true)
					{
						morale[player] += moraleValue;
					}
					else
					{
						morale[player] = moraleValue;
					}
				}

				foreach (var kv in morale)
				{
					kv.Key.AddMoralePoints(kv.Value);
				}

				return true;
			}
		}

		[Header("Properties")]
		public float moralePerUnit;

		public override ModificatorBase Create()
		{
			return new Modificator(this);
		}
	}
}
