/*
 * Inherits Displace's shader keyword switching on enable and disable, without changes.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
    [RequireComponent (typeof(WaterBase))]
    public class GerstnerDisplace : Displace
    {
        
    }
}
