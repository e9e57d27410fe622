/*
 * On use, each of the skill's points sends a share of its units, as units of the skill owner, to
 * the nearest point that passes runToFilter for that owner. Distance is the length of an unlocked
 * route, and points with no such route are skipped.
 */
using MW2.Database.EnergySkills.Filters;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using static MW2.Gameplay.Modules.PlayersModule;
using MW2.Gameplay.Modules.Routes;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class PointsDefector : SkillPointModificatorInfoBase {

        public float defectorsPercent = 20f;
        public PlayersFilter runToFilter = PlayersFilter.Me;

        public override ModificatorBase Create() {

            return new Modificator(this);
        }

        public new class Modificator : PointsModificatorBase {

            public readonly PointsDefector info;

            public Modificator(PointsDefector info) : base(info) {

                this.info = info;
            }

            protected override bool Use() {
                if (base.Use() == false) return false;

                var points = this.points;
                for (var i = 0; i < points.Count; ++i) this.Defect(points[i]);
                return true;
            }

            private void Defect(PointInfo point) {

                var routes = Battle.current.routes;
                var allPoints = Battle.current.gameplay.points;
                var dist = float.PositiveInfinity;
                PointInfo target = null;
                var me = this.owner;
                for (var i = 0; i < allPoints.Count; ++i) {

                    var toPoint = allPoints[i];
                    if (toPoint == point) continue;
                    if (SkillFilterBase.InAlliance(me, toPoint.GetOwner(), this.info.runToFilter) == false) continue; // Skip non-me buildings

                    var route = routes.FindUnlocked(point, toPoint, out _);
                    if (route == null) continue;
                    // Ties keep the first point found, since only a strictly shorter route
                    // replaces the current target.
                    if (route.GetLength() >= dist) continue;

                    dist = route.GetLength();
                    target = toPoint;

                }
                
                // With no reachable point that passes the filter, nothing is sent.
                if (target == null) return;
                
                // Truncated: a value of 37 at 20 percent gives 7.4, so 7 units go; a value under 5
                // at 20 percent sends none.
                var count = (int)(point.baseModule.value * this.info.defectorsPercent / 100f);
                point.GoByCustomOwner(target, count, this.owner);

            }

        }

    }

}
