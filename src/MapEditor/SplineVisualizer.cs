using UnityEngine;

namespace MW2.MapEditor
{
    /// <summary>
    /// Map editor prefab that shows a route (DatabaseMap.editorRouteSource). No member of it is
    /// used yet.
    /// </summary>
    public class SplineVisualizer : MonoBehaviour
    {
    }
}
