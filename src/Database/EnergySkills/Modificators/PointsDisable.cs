/*
 * Marks every point the skill holds as disabled while the skill is active, and re-enables the
 * points when it ends. On Use, each point's values.isDisabled is set, and its owner recalculates
 * coefficients and gets an OnPointDeactivated call. On deactivation the reverse happens, but only
 * for points that carry no other PointsDisable modificator.
 */
namespace MW2.Database.EnergySkills.Modificators
{
    [System.Serializable]
    public class PointsDisable : SkillPointModificatorInfoBase
    {
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) { }

            protected override bool Use()
            {
                if (!base.Use()) return false;
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];
                    point.baseModule.values.isDisabled = true;
                    
                    // Coefficients are recalculated after the flag is set and before the
                    // deactivation notice, in that order for every point.
                    point.GetOwner().RecalculateCoefficients();
                    point.GetOwner().OnPointDeactivated(point.baseModule.buildingInfo, point.GetPosition());
                }

                return true;
            }

            public override bool OnDeactivate()
            {
                for (int i = 0; i < this.points.Count; i++)
                {
                    var point = this.points[i];

                    // Excludes this instance, so overlapping disable skills keep a point disabled
                    // until the last of them ends; with two active on one point, ending the first
                    // leaves the point disabled.
                    var other = point.HasAnyModificator((PointsDisable.Modificator x) => x != this);

                    if (other == false)
                    {
                        point.baseModule.values.isDisabled = false;
                        point.GetOwner().RecalculateCoefficients();
                        point.GetOwner().OnPointActivated(point.baseModule.buildingInfo, point.GetPosition());
                    }
                    
                }

                return base.OnDeactivate();
            }
        }
    }
}
