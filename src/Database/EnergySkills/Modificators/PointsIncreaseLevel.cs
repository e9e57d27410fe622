/*
 * Raises or lowers the level of every held point by upgradeValue when the skill is used. A
 * positive value calls IncreaseLevel that many times per point, and a negative value calls
 * DecreaseLevel that many times. Zero changes nothing, and the use still succeeds.
 */
namespace MW2.Database.EnergySkills.Modificators
{
    using MW2.Gameplay.Modules.Gameplay;

    public class PointsIncreaseLevel : SkillUnitsModificatorInfoBase
    {
        public int upgradeValue = 1;
        
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public new PointsIncreaseLevel info
            {
                get; private set;
            }

            public Modificator(PointsIncreaseLevel info) : base(info)
            {
                this.info = info;
            }

            protected override bool Use()
            {
                if (!base.Use()) return false;

                if (this.info.upgradeValue == 0)
                    return true;
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];
                    var baseModule = point.baseModule;

                    if (this.info.upgradeValue < 0)
                    {
                        // Counts up from the negative value: an upgradeValue of -2 runs j = -2 and
                        // j = -1, so two DecreaseLevel calls per point.
                        for (int j = this.info.upgradeValue; j < 0; ++j)
                        {
                            baseModule.DecreaseLevel();
                        }
                    }
                    else
                    {
                        // An upgradeValue of 3 gives three IncreaseLevel calls on each point, so
                        // two held points get six calls in all.
                        for (int j = 0; j < this.info.upgradeValue; ++j)
                        {
                            baseModule.IncreaseLevel();
                        }
                    }
                }

                return true;
            }

            public override ModificatorBase Clone()
            {
                var copy = base.Clone() as PointsIncreaseLevel.Modificator;
                if (copy == null) return null;
                // The typed info is copied explicitly, so the clone refers to the same settings
                // object.
                copy.info = this.info;
                return copy;
            }
        }
    }
}
