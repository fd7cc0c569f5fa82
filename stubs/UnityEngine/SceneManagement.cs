// Stand-in for UnityEngine.SceneManagement: loading a scene drops every scene object and builds the
// scene again from the builder the host added (Engine.AddScene), at the end of the current frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(Engine.SceneIndex(sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
    }
}
