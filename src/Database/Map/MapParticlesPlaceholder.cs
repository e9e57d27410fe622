/*
 * Marks a spot where MapParticles.Attach spawns effects whose name matches holderName.
 */
namespace MW2.Database.Map {
    using UnityEngine;

    public class MapParticlesPlaceholder : MonoBehaviour {

        public string holderName;

    }
}
