using UnityEngine.SceneManagement;

namespace CyveTix.Game.UI
{
	/// <summary>
	/// Scene changes of the game.
	/// </summary>
	public static class UIScene
	{
		public static void LoadScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
		}
	}
}
