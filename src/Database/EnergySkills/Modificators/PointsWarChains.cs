/*
 * When used, closes every unit group in the current battle whose fromPoint is one of the affected
 * points.
 */
using System.Linq;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators
{
	public class PointsWarChains : SkillPointModificatorInfoBase
	{
		public class Modificator : PointsModificatorBase
		{
			public PointsWarChains info { get; private set; }

			public Modificator(PointsWarChains info) : base(info)
			{
				this.info = info;
			}

			protected override bool Use()
			{
				if (!base.Use()) return false;

				var points = this.points;

				// With no points there is nothing to close, and the use still counts as
				// successful.
				if (points.Any() == false) return true;

				for (var group = Battle.current.units.groups.first; group != null;)
				{
					// The next group is read before the current one is examined, so the walk
					// continues past groups that get closed.
					var itr = group;
					group = group.next;
					if (points.Any(x => itr.fromPoint == x))
					{
						itr.closed = true;
					}
				}

				return true;
			}
			
			public override ModificatorBase Clone()
			{
				var modificator = base.Clone() as Modificator;
				if (modificator == null) return null;
				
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
