/*
 * On use, every point on the battlefield is released by the owner's other modificators and has its
 * value hidden. Then a timer starts, and when it runs out the skill's own points are stripped of
 * all other modificators and rebuilt as a neutral tower. While no conversion is pending, units
 * selected by the filter that are heading into those points are turned back at a fixed period.
 * Moves checked through OnPreUnitsMovedTo are refused once the skill is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Routes;
using UnityEngine;
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using MW2.Database.EnergySkills.Filters;

namespace MW2.Database.EnergySkills.Modificators {

    public class PointsDeadLock : SkillPointModificatorInfoBase {

        public Filters.SkillFilterBase unitsReverseFilter;
        public float conversionDelay = 2f;
        public float reverseCheckPeriod = 0.3f;

        public override ModificatorBase Create() {

            return new Modificator(this);
        }

        public new class Modificator : PointsModificatorBase {

            public readonly PointsDeadLock info;
            /// <summary>
            /// Above zero means a conversion is pending.
            /// </summary>
            private float delayTimer;
            /// <summary>
            /// Null when the configured filter is not a units filter, which turns unit reversing
            /// off.
            /// </summary>
            private readonly SkillUnitsFilter unitsFilter;
            private float checkUnitsTimer;
            /// <summary>
            /// Previous owner of each converted point.
            /// </summary>
            private Dictionary<PointInfo, Player> affectedPoints = new Dictionary<PointInfo, Player>();

            public Modificator(PointsDeadLock info) : base(info) {

                this.info = info;
                this.unitsFilter = info.unitsReverseFilter as SkillUnitsFilter;
            }
            
            public override ModificatorBase Clone() {

                if (!(base.Clone() is Modificator modificator)) return null;
                modificator.affectedPoints = this.affectedPoints.ToDictionary(x => x.Key, x => x.Value);
                modificator.delayTimer = this.delayTimer;
                modificator.checkUnitsTimer = this.checkUnitsTimer;
                return modificator;
            }

            protected override bool Use() {
                if (base.Use() == false) return false;
                
                // The countdown starts, and the release of all points happens at once.
                this.delayTimer = this.info.conversionDelay;
                this.RestorePoints();
                return true;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);

                // Reversing runs whenever no conversion is pending, including before use.
                if (this.delayTimer <= 0f) this.RevertUnits(deltaTime);
                // Because reversing is checked first, it starts on the tick after conversion: with
                // a delay of 2 and ticks of 0.5, points convert on the fourth tick and reversing
                // begins on the fifth.
                this.UpdateConversion(deltaTime);
            }

            private void UpdateConversion(float delatTime) {

                if (this.delayTimer <= 0f) return;
                this.delayTimer -= delatTime;
                // Only the tick that brings the timer to zero or below converts; afterwards the
                // check above returns at once.
                if (this.delayTimer > 0f) return;
                
                this.ConvertPoints();
            }

            private void RevertUnits(float deltaTime) {

                if (this.unitsFilter == null) return;
                
                this.checkUnitsTimer -= deltaTime;
                if (this.checkUnitsTimer >= 0f) return;

                var points = this.points;
                if (points == null || points.Count == 0) return;
                // The period is added rather than reset, which keeps the cadence: a timer at -0.05
                // with period 0.3 becomes 0.25.
                this.checkUnitsTimer += this.info.reverseCheckPeriod;
                var units = this.unitsFilter.GetUnits(this.skillElement, false, 0f);
                for (var i = 0; i < units.Count; ++i) {

                    if (!(units[i] is Unit unit)) continue;

                    // The point the unit is heading to along its route is compared against this
                    // skill's points.
                    var to = unit.group.route.GetTo(unit.direction);
                    if (points.Contains(to) == false) continue;

                    unit.Reverse();

                }

            }

            private void RestorePoints() {

                var allPoints = Battle.current.gameplay.points;
                // Pooled list, cleared for each point and released at the end.
                var tempList = ME.ListPool<Modificator>.Get();
                for (var i = 0; i < allPoints.Count; ++i) {

                    tempList.Clear();

                    var point = allPoints[i];
                    // Only modificators of the same owner are asked to release each point.
                    point.GetModificators(tempList, x => x != this && x.owner == this.owner);

                    for (var k = 0; k < tempList.Count; ++k) tempList[k].DeactivateByPoint(point);

                    point.ShowHideValue(false);
                    
                }
                tempList.Clear();
                ME.ListPool<Modificator>.Release(tempList);

            }

            private void ConvertPoints() {

                var points = this.points;
                var defP1 = Battle.current.players.neutral;
                var tempList = ME.ListPool<Modificator>.Get();
                for (var i = 0; i < points.Count; ++i) {

                    tempList.Clear();

                    var point = points[i];
                    // Here every other modificator on the point is asked to release it, whatever
                    // its owner.
                    point.GetModificators(tempList, x => x != this);

                    var j = 0;
                    for (; j < tempList.Count; ++j) tempList[j].DeactivateByPoint(point);

                    this.affectedPoints[point] = point.GetOwner();

                    // The neutral player's tower at level 1, or its lowest tower level if none is
                    // at or below 1, as FindCastInfo picks.
                    var castInfo = PointsCastBuilding.Modificator.FindCastInfo(defP1, 1, PointInfo.Type.Tower);
                    point.baseModule.Upgrade_INTERNAL(castInfo, defP1, 0, 0f, true, true, true);

                    point.viewController.instantDespawnOnChangeView = true;
                    point.ShowHideValue(false);

                }
                tempList.Clear();
                ME.ListPool<Modificator>.Release(tempList);

            }

            public override bool OnPreUnitsMovedTo(PointInfo from, PointInfo to, int count, Player sender = null) {
                if (base.OnPreUnitsMovedTo(from, to, count, sender) == false) return false;
                
                // Once the skill has been used, the move is refused even if the base allowed it.
                return this.isUsed == false;
            }

            public override bool TestFilter(SkillElement element) {
                // The base check still runs, but this modificator never passes the filter.
                base.TestFilter(element);

                return false;

            }

        }

    }

}
