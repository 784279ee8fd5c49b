using UnityEngine;

/// <summary>
/// Plays the game's sound effects (Resources/Sounds/name) through one AudioSource that lives
/// across scenes.
/// </summary>
public static class SoundPlayer
{
	static AudioSource source;

	public static void PlaySound( string name, float volume = 1f )
	{
		if( source == null )
		{
			GameObject player = new GameObject( "SoundPlayer" );
			Object.DontDestroyOnLoad( player );
			source = player.AddComponent<AudioSource>();
		}
		source.PlayOneShot( Resources.Load<AudioClip>( "Sounds/" + name ), volume );
	}

	public static void PlaySound( SoundEnum sound, float volume = 1f )
	{
		PlaySound( sound.ToString(), volume );
	}
}

public enum SoundEnum
{
	DORVOVIK_BUTTON_1
}
