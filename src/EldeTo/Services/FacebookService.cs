using UnityEngine;
namespace EldeTo.Services
{
	public class FacebookService : MonoBehaviour
	{
		public const string Name = "FacebookService";
	}

    public static class FacebookSimple
    {
        public static bool FacebookAppInstalled
        {
            get { return ServiceUtility.CanOpenUrl("fb://"); }
        }
        public static void OpenFacebookPage(string id)
        {
            if (FacebookAppInstalled)
                Application.OpenURL("fb://profile/" + id);
            else
                Application.OpenURL("https://www.facebook.com/" + id);
        }
    }
}
