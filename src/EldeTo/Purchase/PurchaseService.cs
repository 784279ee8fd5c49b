/*
 * Static front for whichever purchase service BaseService has selected. Queries forward to Current
 * and fall back to null, false or a not-available error when none is selected. Two Android helpers
 * ask the platform's package manager which installer delivered the app and map that to a
 * SoftwareStore value. In the editor they skip the Java calls entirely.
 */
using System;
using UnityEngine;

namespace EldeTo.Purchase
{
	public class PurchaseService : BaseService<IPurchaseService>
    {
        // Purchase Services
        public static void PurchaseItem(string itemId, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
        {
            // Without a selected service only the error callback reports back, and only if one was
            // given.
            if (Current != null)
                Current.PurchaseItem(itemId, resultCallback, errorCallback);
            else if (errorCallback != null)
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Purchase service not available." });
        }
        public static ProductMetadata GetItemMetadata(string itemId)
        {
            return Current != null ? Current.GetItemMetadata(itemId) : null;
        }
        public static bool RestoreSupported()
        {
            return Current != null ? Current.RestoreSupported() : false;
        }
        public static void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (Current != null)
                Current.RestoreItems(resultCallback, errorCallback);
            else if (errorCallback != null)
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Purchase service not available." });
        }
        /// <summary>
        /// Does nothing when no service is selected; there is no callback to report that.
        /// </summary>
        public static void RestoreItemsAutomatically()
        {
            if (Current != null)
                Current.RestoreItemsAutomatically();
        }
        public static bool IsBusy
        {
            get { return Current != null ? Current.IsBusy : false; }
        }
		public static bool PurchaseItemIsBusy(string itemId)
		{
			return Current != null ? Current.PurchaseItemIsBusy(itemId) : false;
		}

        public static void GetPurchasedItems(Action<CatalogItem> itemCallback)
        {
            // With no service, itemCallback is never called, so callers cannot tell "no service"
            // from "nothing owned".
            if (Current != null)
                Current.GetPurchasedItems(itemCallback);
        }
        public static bool IsItemOwned(string itemId)
        {
            return Current != null ? Current.IsItemOwned(itemId) : false;
        }

        /// <summary>
        /// Returns null in the editor. On a device it reaches the current Unity activity through
        /// UnityPlayer and asks it for its package manager.
        /// </summary>
        private static AndroidJavaObject Android_getPackageManager()
        {
            AndroidJavaObject pm = null;
            if (!Application.isEditor)
            {
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject a = up.GetStatic<AndroidJavaObject>("currentActivity");
                pm = a.Call<AndroidJavaObject>("getPackageManager");
            }
            return pm;
        }

        /// <summary>
        /// Matches the installer package name by substring after removing spaces, checking in order
        /// for samsung, amazon and android. An installer named like x.android.y yields GooglePlay,
        /// and a name containing both samsung and android yields Samsumg because that test comes
        /// first. In the editor, or with no installer recorded, the result stays None.
        /// </summary>
        public static SoftwareStore GetAndroidMarketPlace()
        {
            SoftwareStore market = SoftwareStore.None;
            string installerName = string.Empty;
            if (!Application.isEditor)
            {
                var appId = Application.identifier;
                var pm = Android_getPackageManager();
                installerName = pm.Call<string>("getInstallerPackageName", appId);
                // The platform can report no installer, for example for side-loaded apps, so null
                // becomes empty and the result falls through to None.
                if (installerName == null)
                    installerName = string.Empty;
            }
			if (!string.IsNullOrEmpty(installerName))
            {
                var n = installerName.Replace(" ", string.Empty);
				if (n.Contains("samsung"))
					market = SoftwareStore.Samsumg;
				else if (n.Contains("amazon"))
					market = SoftwareStore.Amazon;
				else if (n.Contains("android"))
					market = SoftwareStore.GooglePlay;
            }
            return market;
        }
    }
}
