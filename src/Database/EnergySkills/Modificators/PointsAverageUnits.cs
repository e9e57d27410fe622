/*
 * Evens out unit values across points. For each distinct owner of the targeted points, every
 * battle point of that owner whose type is not excluded has its value set to the mean of those
 * values.
 */
using System.Collections.Generic;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using UnityEngine;
using ME;

namespace MW2.Database.EnergySkills.Modificators {
    public class PointsAverageUnits : SkillPointModificatorInfoBase {
        [BitMask(typeof(PointInfo.Type))]
        public PointInfo.Type excludeTypes;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase {
            public readonly PointsAverageUnits info;

            public Modificator(PointsAverageUnits info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {
                if (base.Use() == false) return false;
                this.AverageUnits();
                return true;
            }
            
            private void AverageUnits() {
                // The set keeps each owner once even if several targeted points share it. The
                // targeted points only choose the owners; every point of those owners takes part.
                HashSet<Player> owners = new HashSet<Player>();
                for (int i = 0; i < this.points.Count; i++) {
                    Player owner = this.points[i].GetOwner();
                    owners.Add(owner);
                }

                List<PointInfo> pointsList = Battle.current.gameplay.points;
                // One pooled list is reused for all owners and cleared before it goes back to the
                // pool.
                List<PointInfo> ownerPoints = ListPool<PointInfo>.Get();
                foreach (Player owner in owners) {
                    ownerPoints.Clear();
                    float sumValue = 0;
                    for (int i = 0; i < pointsList.Count; i++) {
                        PointInfo point = pointsList[i];
                        // Points whose type shares a bit with excludeTypes are left out of
                        // the average.
                        if (((byte)point.baseModule.type & (byte)this.info.excludeTypes) != 0) continue;
                        if (point.GetOwner() != owner) continue;
                        ownerPoints.Add(point);
                        sumValue += point.baseModule.value;
                    }

                    // A sum of zero or less leaves that owner's points unchanged, which also
                    // avoids dividing by an empty list.
                    if (sumValue <= 0) continue;
                    // Example: values 10, 20 and 30 sum to 60, and each point is set to 20.
                    sumValue /= ownerPoints.Count;
                    for (int i = 0; i < ownerPoints.Count; i++) {
                        ownerPoints[i].baseModule.value = sumValue;
                    }
                }
                ownerPoints.Clear();
                ListPool<PointInfo>.Release(ownerPoints);
            }

        }

    }
}
