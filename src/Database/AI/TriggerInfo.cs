using UnityEngine;

namespace MW2.Database.AI {

    /// <summary>
    /// Bot trigger asset of a map (MapBotModule.triggerInfo). No member of it is read yet.
    /// </summary>
    public class TriggerInfo : ScriptableObject {
    }

}
