// Stand-in for the Unity engine: SceneManager; scenes are built by the host's scene builders.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { StandIn.Player.LoadScene(sceneName); }
    }
}
