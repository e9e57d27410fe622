/*
 * Tuning record for the ChaseyLain AI algorithm. It reaches a shared settings asset and a custom
 * factory through resource references and adds per-point overrides. Point lookups scan the arrays
 * linearly and fall back to neutral defaults, and GetMinGroupSize prefers a local override over
 * the shared setting.
 */
using System;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.AI.Impl.AI6;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database
{
    public class AI6ComplexityInfo : AIComplexityInfo
    {
        public AI6SharedComplexityInfo shared { get { return sharedResource.GetDirectRef<AI6SharedComplexityInfo>(); } }

        public AI6CustomFactory customAI { get { return customAIResource.GetDirectRef<AI6CustomFactory>(); } }

        public ResourceAuto sharedResource;
        public ResourceAuto customAIResource;

        public AI6ComplexityInfo.AttackTimeout[] attackTimeouts;

        [Serializable]
        public class AttackTimeout
        {
            public int pointIndex;
            public float timeout;
        }

        public AI6ComplexityInfo.PointRankFactorAdjustment[] pointRankFactorAdjustments;

        [Serializable]
        public class PointRankFactorAdjustment
        {
            public int pointIndex;
            public AnimationCurve rankFactorCurve;
        }

        public float counterAttackScanRadiusFactor = 1f;
        public float canDefendPointMinTimeFactor = 1f;
        public float towerRankFactor = 1f;
        public float attackDistanceFactor = 1f;
        public int minGroupSizeOverride;
        public float upgradeTimeout;

        public override Algorithm GetAlgorithm()
        {
            return Algorithm.ChaseyLain;
        }

        /// <summary>
        /// Returns the timeout of the first entry whose pointIndex matches, or 0 when no entry
        /// does.
        /// </summary>
        public float GetAttackTimeout(int pointIndex)
        {
            for (int i = 0; i < attackTimeouts.Length; i++)
            {
                var t = attackTimeouts[i];
                if (t.pointIndex == pointIndex)
                {
                    return t.timeout;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Samples the first matching entry's curve at battleTime; with no matching entry the
        /// neutral factor 1 is returned.
        /// </summary>
        public float GetPointRankFactor(int pointIndex, float battleTime)
        {
            for (int i = 0; i < pointRankFactorAdjustments.Length; i++)
            {
                var t = pointRankFactorAdjustments[i];
                if (t.pointIndex == pointIndex)
                {
                    return t.rankFactorCurve.Evaluate(battleTime);
                }
            }
            return 1f;
        }

        public int GetMinGroupSize()
        {
            // Any positive override wins, e.g. 8 returns 8; 0 or a negative value falls through to
            // the shared asset's minGroupSize.
            if (minGroupSizeOverride > 0) return minGroupSizeOverride;
            return shared.minGroupSize;
        }
    }
}
