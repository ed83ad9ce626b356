// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are the builders the host registered with EngineLoop.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineLoop.QueueScene(sceneName);
    }
}
