using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using CyveTix.Game.UI;

/// <summary>
/// Shows the modal dialog that hosts the wheel and exposes it as Instance so Wheel can close it.
/// Show sets the backdrop opacity to 180 before creating it, and Close waits 2 s before sending
/// response 0 to the callback.
/// </summary>
public class WheelDialog : UIModalDialog
{
    public static WheelDialog Instance { get; private set; }

    public GameObject button;

    public float animWait = 5;

    public static void Show(UnityAction<int> callback)
    {
        Opaque = 180;
        var dialog = UIElementList.CreateElement<WheelDialog>();
        if (dialog != null)
        {
            dialog.callbackResponse = callback;
            dialog.Show();
        }
    }

    protected override void Initialize()
    {
        Instance = this;
    }

    protected override void HideDialog()
    {
        if (animator != null)
            animator.SetBool("Visible", false);
    }

    public void Close()
    {
        // Invoke finds the method by its name string, so renaming CloseNow stops the dialog from
        // ever closing here.
        Invoke("CloseNow", 2.0f);
    }

    void CloseNow()
    {
        SendResponse(0);
    }
}
