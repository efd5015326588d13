// Stand-in for UnityEngine.SceneManagement.SceneManager: loads scenes through EngineHost's registry.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.LoadSceneAsync(sceneName); }
    }
}
