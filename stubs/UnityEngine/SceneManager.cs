// Stand-in for the Unity engine: SceneManager; scenes are built by the host's scene builders.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName) { StandIn.Player.LoadScene(sceneName); }

        internal static void Changed(string from, string to)
        {
            activeSceneChanged?.Invoke(new Scene { name = from }, new Scene { name = to });
        }
    }
}
