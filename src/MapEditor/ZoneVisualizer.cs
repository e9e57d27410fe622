using UnityEngine;

namespace MW2.MapEditor
{
    /// <summary>
    /// Map editor prefab that shows a zone (DatabaseMap.editorZoneSource). No member of it is used
    /// yet.
    /// </summary>
    public class ZoneVisualizer : MonoBehaviour
    {
    }
}
