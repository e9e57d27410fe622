// Stand-in for the game engine (UnityEngine.SceneManagement): there is one scene; loading a scene additively instantiates the
// prefab document of that name in the resources folder (see Resources).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            GameObject scene = Resources.Load<GameObject>(sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no such prefab in the resources folder.");
                return;
            }
            Object.Instantiate(scene).name = scene.name;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
