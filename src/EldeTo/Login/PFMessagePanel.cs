using UnityEngine.Events;

namespace EldeTo.Login
{
    /// <summary>
    /// The sign-in's messages, shown in the services' message dialog.
    /// </summary>
    public static class PFMessagePanel
    {
        public static void Show(string title, string message, string[] buttons, UnityAction<int> callback)
        {
            MessageDialog.Show(null, title, message, buttons, callback);
        }
    }
}
