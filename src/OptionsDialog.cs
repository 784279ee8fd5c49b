/*
 * Options modal whose handlers drive settings and services: ad-removal purchase, nature sounds,
 * language cycling, more games, fan page, leaderboard, achievements and purchase restore.
 * Initialize saves and raises the event system's drag threshold, which HideDialog restores. It
 * then loads the toggle states from GameSettings and PlayerPrefs, records the current language
 * code and shows the fan page button only when one exists. The toggle handlers do nothing until
 * initialized is set, so assigning isOn during loading cannot start a purchase or write a
 * preference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using EldeTo;
using EldeTo.Economy;
using EldeTo.Gamer;
using I2.Loc;

public class OptionsDialog : UIModalDialog
{
	public Toggle adToggle;
	public Toggle natureToggle;

    public GameObject buttonMore;
    public GameObject buttonFanpage;

    public static void Show( UnityAction<int> callback )
    {
        OptionsDialog dialog = UIElementList.CreateElement<OptionsDialog>();
		if( dialog != null )
		{
			dialog.callbackResponse = callback;
			dialog.Show();
		}
    }

	private int pixelDragThreshold;
    private bool initialized = false;
	private bool showAds = false;

	protected override void Initialize()
    {
		if( EventSystem.current )
		{
			pixelDragThreshold = EventSystem.current.pixelDragThreshold;
			EventSystem.current.pixelDragThreshold = 12;
		}

		// The ad toggle on means ads are still shown. Once ads are removed, the toggle is locked
		// off.
		showAds = !GameSettings.IsAdsRemoved();
		adToggle.isOn = showAds;

		if( !showAds )
			{
			adToggle.interactable = false;
		}

				
				// A missing key reads as 0, so nature sounds show as on by default, matching the
				// inverted value NatureSounds stores.
				if (PlayerPrefs.GetInt ("NatureSound") == 0) {
					natureToggle.isOn = true;
				}
				else {
					natureToggle.isOn =false;
				}

        initialized = true;
        selectedLanguage = LocalizationManager.CurrentLanguageCode;
        buttonFanpage.SetActive(GameUtility.HasFanPage());
    }

	private void ReleaseDialog()
	{
		if( EventSystem.current )
		{
			EventSystem.current.pixelDragThreshold = pixelDragThreshold;
		}
	}

	protected override void HideDialog()
	{
		if( animator != null )
		{
			animator.SetBool( "Visible", false );
		}

		ReleaseDialog();
	}

			public void NatureSounds(){
				if (initialized) {


						SoundPlayer.PlaySound("accept");
						// The stored value is inverted: an off toggle saves 1 and an on toggle
						// saves 0, and BirdSounds.isSoundOff mirrors it.
						if (natureToggle.isOn == false) {
								      Debug.Log("Sound is off!");
                  PlayerPrefs.SetInt("NatureSound", 1);
                  BirdSounds.isSoundOff = 1;
								    }
								    else {
								      Debug.Log("Sound is on!");
                  PlayerPrefs.SetInt("NatureSound", 0);
                  BirdSounds.isSoundOff = 0;
								    }
				}
			}

    public void RemoveAds()
    {
		if( initialized )
		{
			SoundPlayer.PlaySound( "accept" );
			// Switching the toggle off while ads still show locks it and starts the "adremover"
			// purchase with currency "RM". On success the toggle re-reads the removal state. On
			// error it snaps back to showAds and is unlocked. Switching it on only resyncs it to
			// showAds.
			if( !adToggle.isOn )
			{
				if( showAds )
				{
					adToggle.interactable = false;
					EconomyService.PurchaseItem( "adremover", "RM", result => {
						showAds = !GameSettings.IsAdsRemoved();
						adToggle.isOn = showAds;
					}, error => {
						adToggle.isOn = showAds;
						adToggle.interactable = true;
					} );
				}
			}
			else
			{
				adToggle.isOn = showAds;
			}
		}
	}

    /// <summary>
    /// Tracked separately from the manager so each press advances from the last chosen code.
    /// </summary>
    private string selectedLanguage;

    public void SelectLanguange()
    {
        SoundPlayer.PlaySound( "accept" );
        List<string> languageCodes = LocalizationManager.GetAllLanguagesCode(true, true);
        int pos = languageCodes.IndexOf( selectedLanguage );
        // Steps to the next code with wrap-around: codes [en, de, fr] with fr selected gives pos
        // 2, then 0, so en. A code missing from the list gives IndexOf -1 and then 0, the first
        // code. An empty list would divide by zero.
        pos = (pos + 1) % languageCodes.Count;
        selectedLanguage = languageCodes[pos];
        LocalizationManager.SetLanguageAndCode( LocalizationManager.GetLanguageFromCode(selectedLanguage, true), selectedLanguage, true, false );
    }

    public void MoreGames()
    {
        SoundPlayer.PlaySound( "accept" );
        GameUtility.ShowMoreGames();
    }

    public void FanPage()
    {
        SoundPlayer.PlaySound( "accept" );
        GameUtility.ShowFanPage();
    }

    public void ShowLeaderboard()
    {
        SoundPlayer.PlaySound( "accept" );
        GamerService.OpenLeaderboardUI();
    }

    public void ShowAchievements()
    {
        SoundPlayer.PlaySound( "accept" );
        GamerService.OpenAchievementUI();
    }

    public void RestoreItems()
    {
        SoundPlayer.PlaySound( 0 );
        // A message dialog appears either way; on failure it shows the service's error message.
        EconomyService.RestoreItems( result => {
            EldeTo.MessageDialog.Show( null, "Products Restored", "Products are successfully restored.", new string[]{ "OK" } );
        }, error => {
            EldeTo.MessageDialog.Show( null, "Restore Failed", error.ErrorMessage, new string[]{ "OK" } );
        } );
    }
}
