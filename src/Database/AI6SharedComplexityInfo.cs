/*
 * Settings shared by AI6 complexity records and reached through AI6ComplexityInfo.shared; the
 * class holds only data.
 */
using System;
using UnityEngine;

namespace MW2.Database
{
    public class AI6SharedComplexityInfo : DatabaseItem<AI6SharedComplexityInfo>
    {
        public float minDelay;
        public float maxDelay;
        public bool ignoreAverageActionTime;
        public int attackLimitPerUpdate;
        public int defenseLimitPerUpdate;
        public bool limitOneUpgrade;
        public bool structuredAttacks;
        public float reserveUnitsForCounterAttackFactor;
        [Range(0f, 1f)]
        public float attackDistanceSafety = 1f;
        public float increaseMoraleCoefficient = 1f;
        public float decreaseMoraleCooldownCoefficient = 1f;
        /// <summary>
        /// Used by AI6ComplexityInfo.GetMinGroupSize whenever that record has no positive override.
        /// </summary>
        public int minGroupSize = 16;
    }
}
