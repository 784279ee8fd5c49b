/*
 * Builds the box at runtime. Show creates it, fills the title and message, and stores the labels
 * and callback. Initialize then clones the template button once for each label, in label order.
 */
using CyveTix.Game.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MenuGILibrary
{
	/// <summary>
	/// A title and a message with a button for each label; a button answers its index, back
	/// answers -1.
	/// </summary>
	public class MessageBox : UIModalDialog
	{
		public TextMeshProUGUI title;
		public TextMeshProUGUI message;
		public Button button;

		private string[] labels;

		public static void Show( string title, string message, string[] buttons, UnityAction<int> callback = null )
		{
			MessageBox box = UIElementList.CreateElement<MessageBox>();
			if( box != null )
			{
				box.title.text = title;
				box.message.text = message;
				box.labels = buttons;
				box.callbackResponse = callback;
				box.Show();
			}
		}

		protected override void Initialize()
		{
			// The template stays hidden and only its clones show. Each clone's name and text are
			// its label.
			button.gameObject.SetActive( false );
			for( int i = 0; i < labels.Length; ++i )
			{
				// The loop variable is copied so each listener keeps its own index. Capturing i
				// directly would make every button answer labels.Length.
				int index = i;
				Button labelButton = Instantiate( button, button.transform.parent );
				labelButton.name = labels[i];
				labelButton.GetComponent<TextMeshProUGUI>().text = labels[i];
				labelButton.gameObject.SetActive( true );
				labelButton.onClick.AddListener( () => SelectButton( index ) );
			}
		}

		public void SelectButton( int index )
		{
			SendResponse( index );
		}
	}
}
