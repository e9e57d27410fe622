/*
 * Supplies PointBlinkBase with level-tagged aura sprites through IBlinkData. The blinks list is
 * cast from auras on first read and cached, so auras added or removed after that read are not seen
 * by it.
 */
namespace MW2.Gameplay.Scene
{
    using System.Collections.Generic;
    using UnityEngine;
    using System.Linq;

    [System.Serializable]
    public class Halo : PointBlinkBase
    {
        [System.Serializable]
        public class Aura : IBlinkData
        {
            public int level;
            public SpriteRenderer aura;
            public int GetLevel()
            {
                return level;
            }

            public SpriteRenderer GetSpriteRenderer()
            {
               return aura;
            }
        }

        public List<Aura> auras = new List<Aura>();

        private List<IBlinkData> _blinks;
        public override List<IBlinkData> blinks
        {
            get
            {
                if (_blinks == null) _blinks = auras.Cast<IBlinkData>().ToList();
                return _blinks;
            }
        }
    }
}
