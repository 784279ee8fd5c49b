using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
	/// <summary>
	/// A short notice on the screen that goes by itself.
	/// </summary>
	public class UINotification : MonoBehaviour
	{
		public enum NotifyPosition
		{
			Top,
			Center,
			Bottom
		}

		public TextMeshProUGUI text;

		private float time;
		private UnityAction callback;

		public void Setup( string message, NotifyPosition position, float duration, UnityAction callback )
		{
			text.text = message;
			time = duration;
			this.callback = callback;
			float y = position == NotifyPosition.Top ? Screen.height * 0.9f : position == NotifyPosition.Center ? Screen.height * 0.5f : Screen.height * 0.1f;
			transform.position = new Vector3( Screen.width / 2, y, 0 );
		}

		void Update()
		{
			time -= Time.deltaTime;
			if( time < 0 )
			{
				Destroy( gameObject );
				if( callback != null )
				{
					callback();
				}
			}
		}
	}

	/// <summary>
	/// Shows notices, each for its duration in seconds; the callback runs when it goes.
	/// </summary>
	public static class NotifyPanel
	{
		public static void Show( string message, UINotification.NotifyPosition position, float duration, UnityAction callback )
		{
			UINotification notification = new GameObject( "Notification" ).AddComponent<UINotification>();
			notification.Setup( message, position, duration, callback );
		}
	}
}
