using UnityEngine;

namespace CyveTix.Game.Utility
{
	/// <summary>
	/// The links and names GameUtility uses (Resources/GameUtilitySettings); an empty fan page or
	/// end game name hides its button.
	/// </summary>
	public class GameUtilitySettings : ScriptableObject
	{
		public string moreGamesUrl;
		public string fanPageUrl;
		public string endGameName;
		public string endGameUrl;
	}
}
