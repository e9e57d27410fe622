/*
 * At start, loads an EmotionInfo through the linked LoadResourceComponent and logs its name or a
 * null marker.
 */
using MW2.Managers;
using MW2.Database;

public class TestLoaderComponent : UnityEngine.MonoBehaviour
{
    public LoadResourceComponent source;

    void Start()
    {
        var data = source.Load<EmotionInfo>();

        UnityEngine.Debug.LogErrorFormat("data is null {0}", data ? data.name : "EmotionInfo NULL");
    }
}
