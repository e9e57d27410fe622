using UnityEngine;

namespace MW2.Database.Shadows {

    /// <summary>
    /// Shadow settings asset of a map (MapPreferencesModule.shadowsInfo). No setting of it is read
    /// yet.
    /// </summary>
    public class ShadowsInfo : ScriptableObject {
    }

}
