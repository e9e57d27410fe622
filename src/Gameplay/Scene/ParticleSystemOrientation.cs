namespace MW2.Gameplay.Scene
{
    using UnityEngine;

    /// <summary>
    /// One particle system per facing of a soul, indexed by Orientation.
    /// </summary>
    public class ParticleSystemOrientation
    {
        public enum Orientation
        {
            OrientedLeft = 0,
            OrientedRight = 1,
        }

        public ParticleSystem[] ps = new ParticleSystem[2];
    }
}
