/*
 * Speeds up the first unit group sent from a held point and sets how many units it carries, then
 * ends the skill when that group closes. OnUnitsMoved claims the first non-null group while none
 * is tracked. It sets the group's speed coefficient and needed count and makes the skill element
 * ignore its conditions. OnGroupClosed deactivates the skill when the tracked group closes. The
 * group is stored by reference and by unique id; Clone copies only the id, so a clone finds the
 * group again through a lookup on first access.
 */
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    using MW2.Database.Skills;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules.Units;

    public class PointsFlyingUnits : SkillPointModificatorInfoBase, IModifiableUnitsCount, IModifiableUnitsSpeed
    {
        [Header("Flying speed")]
        public float speedCoefficient = 1.2f;
        /// <summary>
        /// Unit count for the flying group; any value of 0 or below falls back to the source
        /// point's current value.
        /// </summary>
        public int maxValue = -1;
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public readonly PointsFlyingUnits info;

            public Modificator(PointsFlyingUnits info) : base(info)
            {
                this.info = info;
            }

            private UnitGroup _flyGroup;
            private int groupId = -1;

            public UnitGroup flyGroup
            {
                get
                {
                    // A negative id means no group; a failed lookup resets the id, so later reads
                    // return null without searching again.
                    if (this.groupId < 0) return null;
                    if (this._flyGroup != null) return this._flyGroup;

                    this._flyGroup = Battle.current.units.FindGroupById(this.groupId);
                    if (this._flyGroup != null) return this._flyGroup;
                    
                    this.groupId = -1;
                    return null;
                }
                private set
                {
                    this._flyGroup = value;
                    this.groupId = value != null ? value.uniqueId : -1;
                }
            }
            
            public override ModificatorBase Clone()
            {
                if (base.Clone() is PointsFlyingUnits.Modificator copy)
                {
                    copy.groupId = this.groupId;
                    return copy;
                }

                return null;
            }

            public override void OnUnitsMoved(UnitGroup group)
            {
                base.OnUnitsMoved(group);

                if (group == null) return;
                // Only the first group is claimed; later moves while a group is tracked are left
                // as they are.
                if (this.flyGroup != null) return;

                this.flyGroup = group;

                group.groupSpeedCoefficient = this.info.speedCoefficient;

                // Truncates the point's value, so a point holding 14.7 units sends 14, unless
                // maxValue is positive: a maxValue of 20 sends 20.
                var remainingUnitsCount = (int)this.flyGroup.fromPoint.baseModule.value;
                if (this.info.maxValue > 0)
                    remainingUnitsCount = this.info.maxValue;
                
                this.flyGroup.needCount = remainingUnitsCount;
                this.skillElement.ignoreConditions = true;
            }

            public override void OnGroupClosed(UnitGroup group)
            {
                base.OnGroupClosed(group);
                // Closures of other groups are ignored, so they leave the skill running.
                if (group != this.flyGroup) return;

                this.skillElement.Deactivate(this);
            }
        }

        /// <summary>
        /// All three units-count properties read and write the same maxValue and truncate on set.
        /// </summary>
        public float effectUnitsCount { get { return this.maxValue; } set { this.maxValue = (int)value; } }
        public float effectUnitsCountFromValue { get { return this.maxValue; } set { this.maxValue = (int)value; } }
        public float effectUnitsCountToValue { get { return this.maxValue; } set { this.maxValue = (int)value; } }
        public float unitsEffectSpeed { get { return this.speedCoefficient; } set { this.speedCoefficient = value; } }
    }
}
