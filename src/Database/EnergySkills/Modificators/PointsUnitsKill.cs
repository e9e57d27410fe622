/*
 * Kills units found by the filter around each affected point, either on every tick or once per
 * killEvery interval. Kills are counted against an optional cap. Each successful kill is added to
 * the skill owner's statistics, and reaching the cap deactivates the modificator.
 */
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.GameData;

namespace MW2.Database.EnergySkills.Modificators
{
	public class PointsUnitsKill : SkillPointModificatorInfoBase
	{
		[Header("Filter")]
		public SkillFilterBase filter;
		
		[Header("Set to -1 if you need in infinity count")]
		public GDInt maxKills;
		[Header("Kill timer")]
		public GDFloat killEvery;

		public class Modificator : PointsModificatorBase
		{
			public PointsUnitsKill info { get; private set; }

			public bool isComplete => this.info.maxKills.Get() >= 0 && this.killedCount >= this.info.maxKills.Get();

			public int killedCount { get; private set; }

			public float killTimer { get; private set; }

			public SkillUnitsFilter unitsFilter { get; private set; }

			public Modificator(PointsUnitsKill info) : base(info)
			{
				this.info = info;
				this.unitsFilter = this.info.filter as SkillUnitsFilter;
			}

			public override void AdvanceTick(float deltaTime)
			{
				base.AdvanceTick(deltaTime);

				if (this.isComplete == true) return;

				if (this.info.killEvery.Get() > 0f)
				{
					// killTimer starts at zero, so the first tick kills at once; with killEvery
					// set to 2, the next kill happens about 2 seconds later.
					var tempKillTimer = this.killTimer;

					this.killTimer -= deltaTime;
					if (tempKillTimer > 0f) return;

					this.killTimer = this.info.killEvery.Get();
				}

				for (var i = 0; i < this.points.Count; ++i)
				{
					var pos = this.points[i].GetPosition();
					var list = this.unitsFilter.GetUnits(this.skillElement, pos);
					// A null list ends the whole tick, which also skips the remaining points.
					if (list == null) return;

					for (var j = 0; j < list.Count; ++j)
					{
						if (this.isComplete == true) return;

						var unit = list[j] as Unit;
						if (unit == null || unit.isFake == true) continue;

						var killed = unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills, noSoul: false, noDecrease: false, noPuff: false,
											   effectType: UnitSoulDrawer.EffectType.None);
						if (killed == false) continue;

						this.skillElement.owner.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerSkills);
						this.killedCount += 1;

						if (this.isComplete == true)
						{
							this.skillElement.Deactivate(this);
							// The break only leaves the inner loop; the isComplete check at the
							// next point then returns.
							break;
						}
					}
				}
			}

			public override ModificatorBase Clone()
			{
				var modificator = base.Clone() as Modificator;
				if (modificator == null) return null;

				modificator.killedCount = this.killedCount;
				modificator.killTimer = this.killTimer;
				modificator.info = this.info;

				return modificator;
			}
		}

		public override ModificatorBase Create()
		{
			return new Modificator(this);
		}
	}
}
