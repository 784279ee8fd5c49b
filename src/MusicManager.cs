using UnityEngine;

/// <summary>
/// The game's overall volume; ads mute it while they play.
/// </summary>
public static class MusicManager
{
	public static float GetVolume()
	{
		return AudioListener.volume;
	}

	public static void SetVolume( float volume )
	{
		AudioListener.volume = volume;
	}
}
