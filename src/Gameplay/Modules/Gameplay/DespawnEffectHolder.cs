/*
 * Component describing a despawn effect by type, levels and duration, 3 seconds by default; Play
 * hands the holder itself to the battle's pointFire, so Battle.current must be set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay
{
    [Serializable]
    public class DespawnEffectHolder : MonoBehaviour
    {
        public EffectType effectType;
        public List<int> levels;
        public float duration = 3f; 

        public void Play()
        {
            Battle.current.gameplay.pointFire.StartDespawnEffect(this);
        }

        public enum EffectType : int
        {
            HouseMain = 0,
            HouseSmall = 1,
            Smithy = 2,
            Tower = 3,
            Special = 4
        }
    }
}
