/*
 * Takes over the first group that leaves a point owned by the group's owner while the skill is
 * active. It fixes the group's size, stops it from growing, scales its speed and sets a new row
 * spacing, keeping the old spacing. It then counts units created in that group, and at the
 * configured count it restores the spacing and ends the skill. The skill also ends if that group
 * closes.
 */
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators {
    public class PointsCloseRows : SkillPointModificatorInfoBase, IModifiableUnitsSpeed, IModifiableUnitsCount {

        /// <summary>
        /// Used both as the group's needed unit count, when above zero, and as the number of
        /// created units that ends the skill.
        /// </summary>
        public int count = 100;
        public float rowDistance = 20f;
        /// <summary>
        /// Multiplied into the group's own speed coefficient.
        /// </summary>
        public float groupSpeedCoefficient = 1f;

        public override ModificatorBase Create() {

            return new Modificator(this);
        }

        public float unitsEffectSpeed {
            get => this.groupSpeedCoefficient;
            set => this.groupSpeedCoefficient = value;
        }

        public float effectUnitsCount {
            get => this.count;
            // The float is truncated toward zero, so 12.7 becomes 12.
            set => this.count = (int)value;
        }

        public float effectUnitsCountFromValue {
            get => this.count;
            set => this.count = (int)value;
        }

        public float effectUnitsCountToValue {
            get => this.count;
            set => this.count = (int)value;
        }

        public new class Modificator : PointsModificatorBase {

            public readonly PointsCloseRows info;

            private int unitsCount;
            /// <summary>
            /// -1 means no group has been taken over yet.
            /// </summary>
            private int groupId = -1;
            /// <summary>
            /// The group's row spacing before this skill changed it.
            /// </summary>
            private float storedDistance;

            public Modificator(PointsCloseRows info) : base(info) {

                this.info = info;
            }

            public override ModificatorBase Clone() {

                if (!(base.Clone() is Modificator modificator)) return null;
                modificator.unitsCount = this.unitsCount;
                modificator.groupId = this.groupId;
                modificator.storedDistance = this.storedDistance;
                return modificator;
            }

            public override void OnUnitCreated(Unit unit) {
                base.OnUnitCreated(unit);

                // Only units of the group taken over are counted.
                if (unit.group.uniqueId != this.groupId) return;

                ++this.unitsCount;
                // Example: with count 100 the skill ends on the 100th unit created; with count 0
                // or below, the first unit ends it.
                if (this.unitsCount < this.info.count) return;
                
                unit.group.rowsOffset = this.storedDistance;
                this.skillElement.Deactivate();

            }

            public override void OnGroupClosed(UnitGroup group) {
                base.OnGroupClosed(group);

                if (this.groupId != group.uniqueId) return;

                // Ends the skill without putting the old row spacing back.
                this.skillElement.Deactivate();

            }

            public override void OnUnitsMoved(UnitGroup group) {
                base.OnUnitsMoved(group);
                
                // Once a group is held, later groups are ignored.
                if (this.groupId >= 0) return;
                // Skips groups whose owner differs from the current owner of the point they left.
                if (group.owner != group.fromPoint.GetOwner()) return;

                if (this.info.count > 0) {
                    
                    group.needCount = this.info.count;
                    
                }

                group.isExpandable = false;
                this.groupId = group.uniqueId;
                // Saved before the new spacing overwrites it at the end of this method.
                this.storedDistance = group.rowsOffset;

                // Compounds with any coefficient already on the group; for example, 1.2 times 1.5
                // gives 1.8.
                group.groupSpeedCoefficient *= this.info.groupSpeedCoefficient;
                group.rowsOffset = this.info.rowDistance;

            }

        }

    }

}
