// Stand-in for the engine's standard water assets: the base component the water scripts require; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.Water {

    public class WaterBase : MonoBehaviour { }

}
