/*
 * A MonoBehaviour that holds only an inspector-assigned array of particle systems.
 */
using ME;
using UnityEngine;

namespace MW2.Database
{
    public class DeathParticleInfo : MonoBehaviour
    {
        
        public ParticleSystem[] ghostParticles;
        
    }
    
}
