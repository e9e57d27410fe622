/*
 * Serializable plain class wrapping an array of despawn effect holders.
 */
using System;

namespace MW2.Gameplay.Modules.Gameplay
{
    [Serializable]
    public class DespawnEffectsContainer
    {
        public DespawnEffectHolder[] despawnEffectHolders;
    }
}
