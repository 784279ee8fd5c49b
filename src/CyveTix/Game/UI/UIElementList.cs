using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyveTix.Game.UI
{
	/// <summary>
	/// Sits on the scene's canvas with the dialogs' prefabs; a dialog is created under the canvas
	/// from the prefab of its type, else from the prefab of that name in Resources.
	/// </summary>
	public class UIElementList : MonoBehaviour
	{
		public static UIElementList Instance { get; private set; }

		public List<UIModalDialog> elements = new List<UIModalDialog>();

		void Awake()
		{
			Instance = this;
		}

		public static T CreateElement<T>() where T : UIModalDialog
		{
			if( Instance == null )
			{
				return null;
			}
			T prefab = Instance.elements.OfType<T>().FirstOrDefault() ?? Resources.Load<T>( typeof( T ).Name );
			return prefab == null ? null : Instantiate( prefab, Instance.transform );
		}
	}
}
