using UnityEngine;

namespace MW2.Database.Shadows {

    /// <summary>
    /// Shadow settings asset of a map (MapPreferencesModule.shadowsInfo), read by the battle's
    /// shadows module: the angle the light comes from, in degrees, and the shadow length factor.
    /// </summary>
    public class ShadowsInfo : ScriptableObject {

        public float lightAngle = 180f;
        public float shadowSize = 1f;

    }

}
