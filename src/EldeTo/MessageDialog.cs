using UnityEngine;
using UnityEngine.Events;

namespace EldeTo
{
    /// <summary>
    /// The services' messages, shown in the game's message box: a button answers its index, back
    /// answers -1.
    /// </summary>
    public static class MessageDialog
    {
        public static void Show(Transform parent, string title, string message, string[] buttons, UnityAction<int> callback = null)
        {
            MenuGILibrary.MessageBox.Show(title, message, buttons, callback);
        }
    }
}
