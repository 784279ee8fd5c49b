/*
 * Ad mediator listener that persists across scene loads and mutes the music while the "game_full"
 * and "game_reward" ads are on screen. OnAdOpening and OnAdBegan both call StopMusic, and
 * OnAdClosed calls PlayMusic. The musicPaused flag makes each of these calls idempotent, so the
 * volume is saved only once and is restored to its level from before the ad. All other callbacks
 * only log.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using CyveTix.Game.Utility;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Purchase;
using EldeTo.Services;
using AdMediator;
using GameRateLibrary;
using MenuGILibrary;
using UnityEngine.Analytics;


public class GameAdListener : MonoBehaviour, IAdMediatorListener
{
    /// <summary>
    /// Without this flag, a second stop call (opening followed by began) would overwrite the saved
    /// volume with 0, and music would stay silent after the ad.
    /// </summary>
    bool musicPaused = false;
    /// <summary>
    /// Holds the pre-ad volume from StopMusic until PlayMusic restores it.
    /// </summary>
    float volume;

	void Awake()
    {
        DontDestroyOnLoad(gameObject);
	}
	
    public void OnInitialized()
    {
        Debug.Log("GameAdListener.OnInitialized()");
    }

	void StopMusic()
    {
        if (!musicPaused)
        {
            Debug.Log("GameAdListener.StopMusic()");
            musicPaused = true;
            // The volume must be read before it is set to 0; reversing the order would save 0.
            volume = MusicManager.GetVolume();
            MusicManager.SetVolume(0);
        }
    }

    void PlayMusic()
    {
        if (musicPaused)
        {
            Debug.Log("GameAdListener.PlayMusic()");
            musicPaused = false;
            // Restores the saved level rather than a fixed value, so a volume the player chose
            // before the ad is kept.
            MusicManager.SetVolume(volume);
        }
    }

	public void OnAdBegan(string adId, string viewId)
    {
        Debug.Log("GameAdListener.OnAdBegan(" + adId + ")");

        // Only full-screen and rewarded ads mute music; banners and other ids leave it untouched.
        if (adId == "game_full" || adId == "game_reward")
        {
            StopMusic();
        }
	}

    public void OnAdClicked(string adId)
    {
        Debug.Log("GameAdListener.OnAdClicked(" + adId + ")");
    }

    public void OnAdClosed(string adId, string viewId)
    {
        Debug.Log("GameAdListener.OnAdClosed(" + adId + ")");

        if (adId == "game_full" || adId == "game_reward")
        {
            PlayMusic();
        }
    }

	public void OnAdEnded(string adId, string viewId)
    {
        Debug.Log("GameAdListener.OnAdEnded(" + adId + ")");
    }

	public void OnAdFailed(string adId, string error)
    {
        Debug.Log("GameAdListener.OnAdFailed(" + adId + ") - error: " + error);
    }

    public void OnAdLoaded(string adId)
    {
        Debug.Log("GameAdListener.OnAdLoaded(" + adId + ")");
    }

    public void OnAdOpening(string adId, string viewId)
    {
        Debug.Log("GameAdListener.OnAdOpening(" + adId + ")");

        if (adId == "game_full" || adId == "game_reward")
        {
            StopMusic();
        }
    }

    public void OnAdRewarded(string adId, string viewId, MediatorReward reward)
    {
        Debug.Log("GameAdListener.OnAdRewarded(" + adId + ") - viewId: " + viewId + " reward: " + reward.ToString());
    }
}
