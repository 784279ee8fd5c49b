/*
 * Main menu modal, opened by the static Show, which sets Opaque, creates the dialog through
 * UIElementList and stores the callback. Initialize collapses mainTransform to zero scale and
 * labels the login button Logout or Log in from the remote login state. PlayGame answers 0; Login
 * logs out first when the player was logged in, then answers 1. Both play the click sound and set
 * Opaque to 180 after responding.
 */
using UnityEngine;
using UnityEngine.UI;
using CyveTix.Game.UI;
using UnityEngine.Events;
using TMPro;
using I2.Loc;

public class WordMainDialog : UIModalDialog
{
    public Transform mainTransform;
    public GameObject button;
    public float animTime;
    public GameObject loginButton;
    public TextMeshProUGUI loginText;

    private bool loggedInRemote = false;

    public float animWait = 1;
    public float animSpeed = 2;

    public static void Show(UnityAction<int> callback)
    {
        Opaque = 128;
        WordMainDialog dialog = UIElementList.CreateElement<WordMainDialog>();
        if (dialog != null)
        {
            dialog.callbackResponse = callback;
            dialog.Show();
        }
    }


    protected override void Initialize()
    {
        if (mainTransform != null)
        {
            mainTransform.localScale = new Vector3(0, 0, 1.0f);
        }            

        // Read once here, so Login acts on the state from when the dialog opened.
        loggedInRemote = PlayerManager.Instance.LoggedWithRemoteService();

        loginText.text = loggedInRemote ? ScriptLocalization.Logout : ScriptLocalization.Log_in;
    }

    protected override void HideDialog()
    {
      if (animator != null)
      {
          animator.SetBool("Visible", false);
      }
    }

  public void PlayGame()
  {
    
    SoundPlayer.PlaySound(SoundEnum.DORVOVIK_BUTTON_1, 1);
    SendResponse(0);
    Opaque = 180;
  }

    public void Login()
    {
        if (loggedInRemote)
        {
            PlayerManager.Instance.Logout();
        }
        SoundPlayer.PlaySound(SoundEnum.DORVOVIK_BUTTON_1, 1);
        SendResponse(1);
        Opaque = 180;
    }
}
