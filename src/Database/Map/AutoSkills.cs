/*
 * Serializable data for automatic skills. It holds single splines of 2D points with emission
 * settings, and multi-spline skills that step through an ordered list of spline entries.
 */
namespace MW2.Database.Map
{
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    [Serializable]
    public class AutoSkills
    {
        [Serializable]
        public class SkillSpline
        {
            public enum SkillType
            {
                None,

                MovingFlame,
                FreezeImpulse,

                SkillSlot1,
                SkillSlot2,
                SkillSlot3,
                SkillSlot4,
            }

            public bool loop;
            public SkillType skillType;

            public List<Vector2> points;

            public float velocity = 100;
            public float firstEmissionCooldown = -1;
            public float emitPeriod = 10;
        }

        /// <summary>
        /// Each SplineInfo entry names a spline by index and the point on it to start from.
        /// </summary>
        [Serializable]
        public class MultiSplineSkill
        {
            [Serializable]
            public class SplineInfo
            {
                public int splineIndex;
                public int startPointIndex;
            }

            public SkillSpline.SkillType skillType;

            public bool randomJump;
            public List<SplineInfo> order;

            /// <summary>
            /// Returns a position in order. In a running battle with randomJump set, it draws from
            /// the battle's random source. Otherwise it returns 0 for an empty order or a negative
            /// previous index, and else steps to the next entry with wraparound: with Count 3 and
            /// previous 2, it returns 0.
            /// </summary>
            public int GetSplineIndex(int prevSplineIndex = -1)
            {
                if (MW2.Gameplay.Battle.current != null && this.randomJump == true)
                {
                    return MW2.Gameplay.Battle.current.random.GetInt(0, this.order.Count);
                }
                if (this.order.Count == 0 || prevSplineIndex < 0)
                {
                    return 0;
                }
                return ((prevSplineIndex + 1) % this.order.Count);
            }
        }

        public List<SkillSpline> skillSplines;
        public List<MultiSplineSkill> multiSplineSkills;
    }
}
