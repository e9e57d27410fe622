using UnityEngine;

namespace MW2.Gameplay.Modules.AI.Impl.AI6 {

    /// <summary>
    /// Asset that supplies a custom bot for a difficulty (AI6ComplexityInfo.customAI). No member of
    /// it is used yet.
    /// </summary>
    public class AI6CustomFactory : ScriptableObject {
    }

}
