using System;
using EldeTo.Economy;
using UnityEngine;
using UnityEngine.Analytics;

namespace CyveTix.Game.Utility
{
	/// <summary>
	/// Game-wide helpers: the player's settings, analytics actions, and the links and names of
	/// the GameUtilitySettings asset.
	/// </summary>
	public static class GameUtility
	{
		static GameUtilitySettings Settings
		{
			get { return Resources.Load<GameUtilitySettings>( "GameUtilitySettings" ); }
		}

		public static void InitUnitySettings()
		{
			Application.targetFrameRate = 30;
		}

		public static void SendGameAction( string action )
		{
			Analytics.CustomEvent( action );
		}

		public static void ShowMoreGames()
		{
			Application.OpenURL( Settings.moreGamesUrl );
		}

		/// <summary>
		/// Restores the store's purchases; answers whether it did, and the store's error text.
		/// </summary>
		public static void RestoreProducts( Action<bool, string> callback )
		{
			EconomyService.RestoreItems( result => callback( true, null ), error => callback( false, error.ErrorMessage ) );
		}

		public static bool HasFanPage()
		{
			return !string.IsNullOrEmpty( Settings.fanPageUrl );
		}

		public static void ShowFanPage()
		{
			Application.OpenURL( Settings.fanPageUrl );
		}

		public static bool HasEndGame()
		{
			return !string.IsNullOrEmpty( Settings.endGameName );
		}

		public static string GetEndGameName()
		{
			return Settings.endGameName;
		}

		public static void ShowEndGame()
		{
			Application.OpenURL( Settings.endGameUrl );
		}
	}
}
