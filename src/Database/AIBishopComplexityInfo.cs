/*
 * Tuning record for the Bishop AI algorithm. It holds timing values, limits on attacks and point
 * conversion, and one AIActionParameters block each for attacks and defense, which share the same
 * fields and defaults.
 */
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay;
using System;
using UnityEngine;

namespace MW2.Database
{
    public class AIBishopComplexityInfo : AIComplexityInfo
    {
        public float analyzePeriod = 0.5f;
        public float increaseUnitsCoefficient = 2f;
        public float upgradePeriod = 1f;
        public float additionalErrorPrecentPerSecond = 10f;
        public float firstActionDelay = 1.5f;
        public AIBishopComplexityInfo.AIActionParameters attackParameters;
        public AIBishopComplexityInfo.AIActionParameters defenseParameters;
        public int additionalAttackCount;
        public int maxAttackTargets;
        public bool disablePointsConvertation;

        /// <summary>
        /// Holds a combination of PointInfo.Type flags, edited as a bit mask.
        /// </summary>
        [BitMaskAttribute(typeof(PointInfo.Type))]
        public PointInfo.Type denitedToConvertPointTypes;

        public bool leaveLastPlayerPoint;
        public bool awaitForPlayerAction;

        /// <summary>
        /// Serializable nested type, so both parameter blocks are saved as nested data on the
        /// asset.
        /// </summary>
        [Serializable]
        public class AIActionParameters
        {
            public int maxBuildingsForAction;
            public float delayBetweenActions = 0.5f;
            public float minPercentToAction = 25f;
            public int minCountPerBuilding = 5;
        }

        public override Algorithm GetAlgorithm()
        {
            return Algorithm.Bishop;
        }
    }
}
