/*
 * Modal dialog for choosing the game language, where each LanguageButton pairs a language code
 * with an image that marks the current choice. Show lowers the shared UIModalDialog.Opaque to 128
 * before creating the dialog, and ContinueToGame sets it to 180 after sending response 0.
 * SelectLanguage resolves the code to a language name, applies both through LocalizationManager,
 * then re-marks the buttons from the manager's current code, as Initialize does on opening.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;
using CyveTix.Game.UI;
using UnityEngine.Events;

public class LanguageDialog : UIModalDialog
{
	[System.Serializable]
    public class LanguageButton
    {
        public string code;
        public Image image;
    }

   public static void Show( UnityAction<int> callback )
    {
		UIModalDialog.Opaque = 128;
        LanguageDialog dialog = UIElementList.CreateElement<LanguageDialog>();
        if( dialog != null )
        {
            dialog.callbackResponse = callback;
            dialog.Show();
        }
    }

	[SerializeField]
	public List<LanguageButton> buttons = new List<LanguageButton>();

	public float animTime	= 0;
	public float animWait	= 1f;
	public float animSpeed  = 2f;

    protected override void Initialize()
    {
        UpdateButtonStates( LocalizationManager.CurrentLanguageCode );
    }

	protected override void HideDialog()
    {
        if( animator != null )
        {
            animator.SetBool( "Visible", false );
        }
    }

    public void ContinueToGame()
    {
        SoundPlayer.PlaySound( 0 );
        SendResponse( 0 );
		UIModalDialog.Opaque = 180;
    }

    public void SelectLanguage( string code )
    {
        SoundPlayer.PlaySound( 0 );
        // The marker is driven by the manager's current code rather than the code passed in, so
        // the UI shows whatever the manager actually switched to.
        string language = LocalizationManager.GetLanguageFromCode(code, true);
        LocalizationManager.SetLanguageAndCode( language, code, true, false );
        UpdateButtonStates( LocalizationManager.CurrentLanguageCode );
    }

    /// <summary>
    /// Every marker is hidden first, so at most one image stays lit: the first button whose code
    /// matches. An unknown code leaves all of them hidden.
    /// </summary>
    private void UpdateButtonStates( string code )
    {
        DisableButtons();
        LanguageButton button = Find( code );
        if( button != null )
        {
            button.image.enabled = true;
        }
    }

	bool loggedInRemote = false;

	/// <summary>
	/// Linear search using exact, case-sensitive comparison; returns null when nothing matches.
	/// </summary>
	private LanguageButton Find( string code )
	{
		for( int i = 0; i < buttons.Count; ++i )
		{
			if( string.Equals( code, buttons[i].code ) )
			{
				return buttons[i];
			}
		}
		return null;
	}

	private void DisableButtons()
    {
        for( int i = 0; i < buttons.Count; ++i )
        {
            buttons[i].image.enabled = false;
        }
    }
}
