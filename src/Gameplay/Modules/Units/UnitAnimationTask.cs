/*
 * Applies one player's weapon upgrade or downgrade across the battle in a single tick. It upgrades
 * or downgrades each unit that player owns and sets the weapon on each point that player owns. It
 * then ends itself by setting maxDuration to zero. All state lives in a Values record, so a task
 * can be rebuilt around an existing record.
 */
namespace MW2.Gameplay.Modules.Units
{
    using MW2.Extensions;
    using System.Collections.Generic;
    using UnityEngine;

    public class UnitAnimationTask
    {
        /// <summary>
        /// The field starts as a fresh record. The Values constructor overwrites it with the
        /// caller's instance, so the task and the caller then share one object.
        /// </summary>
        public readonly Values values = new Values();

        /// <summary>
        /// Each assignment goes through a private property setter into the record, so the record
        /// fully describes the new task. time starts at 0.
        /// </summary>
        public UnitAnimationTask(Player player, Vector2 position, float rangeVelocity, float maxDuration, AnimationType animationType, sbyte weapon)
        {
            this.time = 0f;
            this.owner = player;
            this.maxDuration = maxDuration;
            this.rangeVelocity = rangeVelocity;
            this.animationType = animationType;
            this.position = position;
            this.weapon = weapon;
        }

        /// <summary>
        /// Wraps the given record without copying it. Later changes such as the zeroed maxDuration
        /// are visible to whoever else holds it.
        /// </summary>
        public UnitAnimationTask(Values values)
        {
            this.values = values;
        }

        /// <summary>
        /// deltaTime is not used. One call does all the work and then finishes the task.
        /// </summary>
        public void AdvanceTick(float deltaTime)
        {
            IntrusiveList<UnitGroup> groups = Battle.current.units.groups;
            for (UnitGroup current = groups.first; current != null; current = current.next)
            {
                if (current.owner == this.owner)
                {
                    Unit unit = current.units.first;
                    while (unit != null)
                    {
                        // The next link is read before Upgrade or Downgrade runs, so the walk
                        // continues from the saved link rather than from unit2 after the call.
                        Unit unit2 = unit;
                        unit = unit.next;
                        switch (this.animationType)
                        {
                            case AnimationType.Upgrade:
                                unit2.Upgrade(this.weapon);
                                break;

                            case AnimationType.Downgrade:
                                unit2.Downgrade(this.weapon);
                                break;
                        }
                    }
                }
            }
            // Points are matched by their current owner at this tick, and each matching point's
            // base module gets the task's weapon.
            List<MW2.Gameplay.Modules.Gameplay.PointInfo> points = Battle.current.gameplay.points;
            for (int i = 0; i < points.Count; i++)
            {
                MW2.Gameplay.Modules.Gameplay.PointInfo info = points[i];
                if (info.GetOwner() == this.owner)
                {
                    info.baseModule.weapon = this.weapon;
                }
            }
            // isNeedToDestroy is time >= maxDuration. With time at 0 from the first constructor, 0
            // >= 0 is true, so the task reports finished after this single tick.
            this.maxDuration = 0f;
        }

        public float time
        {
            get => this.values.time;
            private set => this.values.time = value;
        }

        public Player owner
        {
            get => this.values.owner;
            private set => this.values.owner = value;
        }

        public float maxDuration
        {
            get => this.values.maxDuration;
            private set => this.values.maxDuration = value;
        }

        public float rangeVelocity
        {
            get => this.values.rangeVelocity;
            private set => this.values.rangeVelocity = value;
        }

        public AnimationType animationType
        {
            get => this.values.animationType;
            private set => this.values.animationType = value;
        }

        public Vector2 position
        {
            get => this.values.position;
            private set => this.values.position = value;
        }

        public sbyte weapon
        {
            get => this.values.weapon;
            private set => this.values.weapon = value;
        }

        /// <summary>
        /// Computed from the shared record, so it reflects changes made through any holder of that
        /// record.
        /// </summary>
        public bool isNeedToDestroy => this.values.isNeedToDestroy;

        public enum AnimationType
        {
            Upgrade,
            Downgrade
        }

        public class Values
        {
            public float time;
            public Player owner;
            public float maxDuration;
            public float rangeVelocity;
            public UnitAnimationTask.AnimationType animationType;
            public Vector2 position;
            public sbyte weapon;

            public bool isNeedToDestroy => this.time >= this.maxDuration;

            /// <summary>
            /// Copies each field. owner is a reference, so both records point at the same Player
            /// afterwards.
            /// </summary>
            public void CopyFrom(UnitAnimationTask.Values values)
            {
                this.time = values.time;
                this.owner = values.owner;
                this.maxDuration = values.maxDuration;
                this.rangeVelocity = values.rangeVelocity;
                this.animationType = values.animationType;
                this.position = values.position;
                this.weapon = values.weapon;
            }
        }
    }
}
