using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
	/// <summary>
	/// Base of the game's dialogs. Shown over a backdrop of Opaque opacity (0-255), it answers its
	/// callback once, -1 when dismissed by its close button or the back key, and then closes.
	/// </summary>
	public class UIModalDialog : MonoBehaviour
	{
		public static int Opaque { get; set; } = 180;

		static readonly List<UIModalDialog> openDialogs = new List<UIModalDialog>();
		static int backFrame = -1;

		public static bool IsOpen
		{
			get
			{
				openDialogs.RemoveAll( dialog => dialog == null );
				return openDialogs.Count > 0;
			}
		}

		public UnityAction<int> callbackResponse;

		protected Animator animator;

		private bool responded;

		public void Show()
		{
			animator = GetComponent<Animator>();
			GetComponent<Image>().color = new Color( 0, 0, 0, Opaque / 255f );
			openDialogs.Add( this );
			Initialize();
			animator.SetBool( "Visible", true );
		}

		protected virtual void Initialize()
		{
		}

		protected virtual void HideDialog()
		{
			if( animator != null )
			{
				animator.SetBool( "Visible", false );
			}
		}

		protected void SendResponse( int response )
		{
			if( responded )
			{
				return;
			}
			responded = true;
			HideDialog();
			openDialogs.Remove( this );
			if( callbackResponse != null )
			{
				callbackResponse( response );
			}
			Destroy( gameObject );
		}

		/// <summary>
		/// The close button and the device's back key: the dialog is dismissed with -1.
		/// </summary>
		public void Back()
		{
			SendResponse( -1 );
		}

		void Update()
		{
			// Only the dialog opened last takes the back key, once a frame.
			if( Input.GetKeyDown( KeyCode.Escape ) && backFrame != Time.frameCount && IsOpen && openDialogs[openDialogs.Count - 1] == this )
			{
				backFrame = Time.frameCount;
				Back();
			}
		}
	}
}
