// Stand-in for the Unity engine: UnityEngine.SceneManagement (scene loading by name through EngineHost builders).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() => EngineHost.SceneRoots().FindAll(r => !r._keep).ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost._activeScene };

        public static void LoadScene(string sceneName) => EngineHost._pendingLoad = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { _scene = sceneName };
            EngineHost._loads.Add(op);
            return op;
        }
    }
}
