/*
 * Static helpers that hand URLs to the platform through Application.OpenURL to open web pages,
 * store listings, developer pages and a mail client, plus an Android check for installed packages
 * through the Java bridge. The store methods build one URL for each SoftwareStore value and open
 * it only when a URL was built. The no-argument OpenDeveloperPage overload forwards to the
 * two-argument one for the Apple store only.
 */
using UnityEngine;
using System;

namespace EldeTo
{
    public class ServiceUtility
    {
        /// <summary>
        /// Check if app is installed
        /// </summary>
        public static bool IsAppInstalled(string appId)
        {
            Debug.Log("Check IsAppInstalled: " + appId);

            // Starts as null so that a failure anywhere in the Java call chain below leaves the
            // result false.
            AndroidJavaObject launchIntent = null;

            try
            {
                // Walks from the current Unity activity to its PackageManager and asks for the
                // package's launch intent; Android returns null when no launchable activity exists
                // for that package.
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", appId);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller only ever sees true or false.
                Debug.Log("IsAppInstalled failed for reason: " + ex.Message);
            }

            return !(launchIntent == null);
        }

        /// <summary>
        /// Check if app can be opened by URI
        /// </summary>
        public static bool CanOpenUrl(string url)
        {
            return false;
        }

        public static void LaunchApp(string appId)
        {
        }

        public static void OpenYoutube(string videoId)
        {
            Application.OpenURL("http://youtube.com/watch?v=" + videoId);
        }

        public static void OpenGooglePlus(string pageId)
        {
            Application.OpenURL("https://plus.google.com/" + pageId);
        }

        public static void OpenFacebookPage(string pageId)
        {
            // Both URLs are opened one after the other, and nothing checks whether the app scheme
            // was handled before the web page is also requested.
            Application.OpenURL("fb://profile/" + pageId);
            Application.OpenURL("https://www.facebook.com/" + pageId);
        }

        public static void OpenTwitterPage(string userId)
        {
            Application.OpenURL("twitter://user?id=" + userId);
            Application.OpenURL("https://www.twitter.com/" + userId);
        }

        public static void OpenDeveloperPage(SoftwareStore store)
        {
            // Only the Apple store is handled here, with the app's own bundle identifier as the
            // id; every other store falls through without opening anything.
            switch (store)
            {
                case SoftwareStore.AppleStore:
                    {
                        OpenDeveloperPage(store, Application.identifier);
                    } break;
                default:
                    break;
            }
        }

        public static void OpenDeveloperPage(SoftwareStore store, string devId)
        {
            string url = null;

            switch (store)
            {
                case SoftwareStore.AppleStore:
                    {
                        url = "itms-apps://itunes.apple.com/artist/id" + devId + "?uo=4";
                    } break;
                case SoftwareStore.GooglePlay:
                    {
                        url = "http://play.google.com/store/apps/dev?id=" + devId;
                    } break;
                case SoftwareStore.Amazon:
                    {
                        url = "amzn://apps/android?s=" + devId;
                    } break;
                case SoftwareStore.Windows:
                    {

                    } break;
            }

            // Windows and any unlisted store leave url null, so no URL is opened for them.
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        public static void OpenStore(SoftwareStore store, string appId)
        {
            string url = null;

            switch (store)
            {
                case SoftwareStore.AppleStore:
                    {
                        url = "http://itunes.apple.com/app/id" + appId + "?mt=8";
                    } break;
                case SoftwareStore.GooglePlay:
                    {
                        url = "http://play.google.com/store/apps/details?id=" + appId;
                    } break;
                case SoftwareStore.Amazon:
                    {
                        url = "amzn://apps/android?p=" + appId;
                    } break;
                case SoftwareStore.Windows:
                    {

                    } break;
            }

            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        public static void MailTo(string email)
        {
            try
            {
                // An exception thrown while opening the mailto link is logged rather than passed
                // on to the caller.
                Application.OpenURL("mailto:" + email);
            }
            catch (Exception ex)
            {
                Debug.Log("MailTo failed for reason: " + ex.Message);
            }
        }
    }
}
