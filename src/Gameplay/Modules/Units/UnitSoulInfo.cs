/*
 * Scene-object data for a soul, holding the Values record that UnitSoul reads and writes. The
 * reported owner is the target point's owner recorded at launch, not the unit's owner.
 */
namespace MW2.Gameplay.Modules.Units {
    using MW2.Database.EnergySkills;
    using MW2.Extensions;
    using MW2.Gameplay.Modules.Gameplay;
    using UnityEngine;

    public class UnitSoulInfo : SceneObjectInfo {
        public Values values;

        /// <summary>
        /// Ownership maps to targetOwner, so changing the owner through this object changes the
        /// owner that UnitSoul later compares against the point.
        /// </summary>
        public override Player GetOwner() {
            return values.targetOwner;
        }

        public override void SetOwner(Player owner) {
            values.targetOwner = owner;
        }

        public class Values : ValuesBase {
            public Vector2 sourcePosition;
            public Vector2 targetPosition;
            public Vector2 currentPosition;
            public Player unitOwner;
            public Player targetOwner;
            public PointInfo target;
            public bool needToDestroy;
            public Vector2 startVelocity;
            public float flyDuration;
            public float flyTimer;
            public float gravity;
            public float delay;
            public SkillItem plagueSkillItem;

            /// <summary>
            /// Copies each field, including the flight timer and delay, so a copied soul resumes
            /// mid-flight. target, players and the skill item stay shared references.
            /// </summary>
            public void CopyFrom(Values values) {
                sourcePosition = values.sourcePosition;
                targetPosition = values.targetPosition;
                currentPosition = values.currentPosition;
                unitOwner = values.unitOwner;
                targetOwner = values.targetOwner;
                target = values.target;
                needToDestroy = values.needToDestroy;
                startVelocity = values.startVelocity;
                flyDuration = values.flyDuration;
                flyTimer = values.flyTimer;
                gravity = values.gravity;
                delay = values.delay;
                plagueSkillItem = values.plagueSkillItem;
            }
        }
    }
}
