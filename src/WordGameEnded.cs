/*
 * End-of-game modal. The static Show sets the shared Opaque value, creates the dialog through
 * UIElementList, stores the callback and displays the dialog. Initialize shows the extra game
 * button only when GameUtility reports an end game, and fills in its name. Each button plays the
 * click sound, answers 0 (PlayGame) or 1 (PlayOther), then sets Opaque to 180.
 */
using UnityEngine;
using UnityEngine.UI;
using CyveTix.Game.UI;
using UnityEngine.Events;
using TMPro;
using I2.Loc;
using CyveTix.Game.Utility;

public class WordGameEnded : UIModalDialog
{
    public GameObject button;
    public float animTime;
    public GameObject gameButton;
    public TextMeshProUGUI gameName;

    public float animWait = 1;
    public float animSpeed = 2;

    public static void Show(UnityAction<int> callback)
    {
        Opaque = 128;
        WordGameEnded dialog = UIElementList.CreateElement<WordGameEnded>();
        if (dialog != null)
        {
            dialog.callbackResponse = callback;
            dialog.Show();
        }
    }


    protected override void Initialize()
    {
        gameButton.SetActive(GameUtility.HasEndGame());
        gameName.text = GameUtility.GetEndGameName();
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
  public void PlayOther()
  {
    SoundPlayer.PlaySound(SoundEnum.DORVOVIK_BUTTON_1, 1);
    SendResponse(1);
    Opaque = 180;
  }
}
