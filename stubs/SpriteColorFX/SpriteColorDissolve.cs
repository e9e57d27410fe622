// Stand-in for SpriteColorFX: the dissolve effect component keeps its amount (0 = whole, 1 = gone) and draws nothing.
using UnityEngine;

namespace SpriteColorFX {

    public class SpriteColorDissolve : MonoBehaviour {

        [Range(0f, 1f)]
        public float dissolveAmount;

    }

}
