/*
 * Serialized timing and movement settings with optional overrides per AI complexity.
 * GetByComplexity returns the first item whose complexity matches, else defaultItem. The top-level
 * timerRepeatDuration, moveActions and sourcePointsIndexFrom are not read by it.
 */
using System;
using MW2.Managers;
using UnityEngine;

namespace MW2.Database.Map {
    [Serializable]
    public class OutmapUnits {
        public float timerRepeatDuration = -1;

        public MoveAction[] moveActions;


        public ComplexityItem defaultItem;

        public ComplexityItem[] items = new ComplexityItem[0];

        public int sourcePointsIndexFrom = -1;

        /// <summary>
        /// Linear search: with duplicate complexities the earliest item wins, and an empty items
        /// array always yields defaultItem.
        /// </summary>
        public ComplexityItem GetByComplexity(AIComplexity complexity) {
            for (var i = 0; i < this.items.Length; i++) {
                if (items[i].complexity == complexity) {
                    return items[i];
                }
            }
            return this.defaultItem;
        }

        [Serializable]
        public class ComplexityItem {

            public AIComplexity complexity;

            public float timerRepeatDuration = -1;

            public MoveAction[] moveActions;

            public int sourcePointsIndexFrom = -1;
        }

        [Serializable]
        public class MoveAction {
        
            public float time;

            public int from;
            public int to;
            
            public int count;
        }

    }
}
