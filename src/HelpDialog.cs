/*
 * Modal help dialog, created through UIElementList and given a response callback. While it is open
 * it raises the event system's drag threshold to 12 pixels, and HideDialog restores the saved
 * value. Close plays a sound and reports response 0 through SendResponse.
 */
using UnityEngine;
using CyveTix.Game.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HelpDialog : UIModalDialog
{
	public static void Show( UnityAction<int> callback )
	{
		HelpDialog dialog = UIElementList.CreateElement<HelpDialog>();
		if( dialog != null )
		{
			dialog.callbackResponse = callback;
			dialog.Show();
		}
	}

	/// <summary>
	/// Saved in Initialize so ReleaseDialog can put it back; it stays 0 if there was no EventSystem
	/// at that point.
	/// </summary>
	private int pixelDragThreshold;

	protected override void Initialize()
	{
		if( EventSystem.current )
		{
			pixelDragThreshold = EventSystem.current.pixelDragThreshold;
			EventSystem.current.pixelDragThreshold = 12; 
		}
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

	public void Close()
	{
		SoundPlayer.PlaySound("accept");
		SendResponse( 0 );
	}
}
