using UnityEngine;

namespace MW2.Gameplay.Scene
{
    /// <summary>
    /// View prefab of the map's fly bomb (MapEnvironmentModule.FlyBomb.visualiser). No member of it
    /// is used yet.
    /// </summary>
    public class FlyBombVisualiser : MonoBehaviour
    {
    }
}
