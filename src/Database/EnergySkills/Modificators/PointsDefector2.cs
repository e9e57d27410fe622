/*
 * Sends newly produced units from a point, as units of the skill owner, to the nearest point that
 * passes runToFilter for that owner. Distance is the length of an unlocked route.
 */
using MW2.Database.EnergySkills.Filters;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using static MW2.Gameplay.Modules.PlayersModule;
using MW2.Gameplay.Modules.Routes;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class PointsDefector2 : SkillPointModificatorInfoBase {

        public PlayersFilter runToFilter = PlayersFilter.Me;

        public override ModificatorBase Create() {

            return new Modificator(this);
        }

        public new class Modificator : PointsModificatorBase {

            public readonly PointsDefector2 info;

            public Modificator(PointsDefector2 info) : base(info) {

                this.info = info;
            }

            /// <summary>
            /// The target is searched anew on each call; with equal route lengths, the first point
            /// in the list is kept.
            /// </summary>
            public void OnUnitsProduced(PointInfo point, int producedCount) {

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
                    if (route.GetLength() >= dist) continue;

                    dist = route.GetLength();
                    target = toPoint;

                }

                if (target == null) return;
                
                // Exactly the produced count is sent, unlike the percentage share used by
                // PointsDefector.
                point.GoByCustomOwner(target, producedCount, this.owner);
                
            }

        }

    }

}
