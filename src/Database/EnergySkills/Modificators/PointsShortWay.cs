using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {

    /// <summary>
    /// Lets the next group sent from an affected point take any route, locked or not, and makes its
    /// units skip the middle of the route: a unit that reaches distance jumps to the same distance
    /// before the route end, fading out and in over disappearDistance (Unit.DetectShortWay). The
    /// skill ends once every unit has used the short way or the group is removed.
    /// </summary>
    public class PointsShortWay : SkillPointModificatorInfoBase {

        public float distance = 200f;
        public float disappearDistance = 50f;
        /// <summary>
        /// How many units of the group take the short way; zero or less means all of them.
        /// </summary>
        public int count = -1;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsShortWay info;

            private int groupId = -1;

            public Modificator(PointsShortWay info) : base(info) {
                this.info = info;
            }

            /// <summary>
            /// True once a group has taken the short way; only one group does.
            /// </summary>
            public bool hasGroup => this.groupId >= 0;

            public override ModificatorBase Clone() {

                var modificator = base.Clone() as Modificator;
                if (modificator == null) return null;

                modificator.groupId = this.groupId;

                return modificator;

            }

            public override void OnUnitsMoved(UnitGroup group) {

                base.OnUnitsMoved(group);

                if (this.isUsed == false || this.hasGroup == true) return;
                if (group.owner != this.owner) return;

                this.groupId = group.uniqueId;
                group.shortWay = this.info;

            }

            /// <summary>
            /// Called by the group when its short way is over.
            /// </summary>
            public void Stop() {

                var element = this.skillElement;
                if (element != null) element.Deactivate(this);

            }

        }

    }

}
