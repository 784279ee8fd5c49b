using System.Collections;
using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// An interstitial ad created from a HouseAd data
    /// </summary>
    public class AdMediatorInterstitialAd
    {
        /// <summary>
        /// Create a new ad with a house id
        /// </summary>
        /// <param name="adId">Internal House Ad Id</param>
        public AdMediatorInterstitialAd(string adId) 
        {
            AdId = adId;
        }

        /// <summary>
        /// True if the data is set from a HouseAd source
        /// </summary>
        /// <returns></returns>
        public bool IsLoaded() 
        {
            return houseAdData != null;
        }

        /// <summary>
        /// Clean up ad view
        /// </summary>
        public void Destroy() 
        { 
        }

        /// <summary>
        /// Show ad view
        /// </summary>
        public void Show() 
        {
            Debug.Log("AdMediatorInterstitialAd.Show()");

            if (IsLoaded()) 
            {
                AdMediatorInterstitialAdView.Show(this);
            }
        }

        /// <summary>
        /// Owning id of ad
        /// </summary>
        internal string AdId;

        /// <summary>
        /// Get the sprite for the ad
        /// </summary>
        /// <returns></returns>
        internal Sprite GetSprite()
        {
            Debug.Log("AdMediatorInterstitialAd.GetSprite() - houseAdData: "+(houseAdData != null));
            return houseAdData != null ? houseAdData.Sprite : null;
        }

        private HouseAdData houseAdData;

        /// <summary>
        /// Currently held ad view
        /// </summary>
         internal AdMediatorInterstitialAdView AdView;

        /// <summary>
        /// Return ad response to initial load
        /// </summary>
        public event OnAdFailedToLoad OnAdFailedToLoad;

        /// <summary>
        /// Return ad response to initial load
        /// </summary>
        public event OnAdLoaded OnAdLoaded;

        /// <summary>
        /// Return ad response to user's click
        /// </summary>
        public event OnAdClicked OnAdClicked;

        /// <summary>
        /// Return ad response to user closing
        /// right now just on exit button
        /// </summary>
        public event OnAdClosed OnAdClosed;

        /// <summary>
        /// Ad Prefab is opening
        /// </summary>
        public event OnAdOpening OnAdOpening;


        private bool loading;

        /// <summary>
        /// Load ad from internal HouseAd Database
        /// </summary>
        public void LoadAd()
        {
            Debug.Log ("AdMediatorInterstitialAd.LoadAd()");
            // The flag drops repeat LoadAd calls while a request is pending, so only one coroutine
            // and one loaded or failed event result per request.
            if (!loading)
            {
                loading = true;
                CoroutineCreator.MakeCoroutine(LoadHouseAd());
            }
        }

        private IEnumerator LoadHouseAd()
        {
            // The one second wait happens before the lookup, so a caller always gets its loaded or
            // failed event at least one second after LoadAd, never during the same call.
            yield return new WaitForSeconds(1);

            // The flag is cleared before the lookup, so a handler for loaded or failed may call
            // LoadAd again and start a new request.
            loading = false;

            houseAdData = HouseAdMediator.Instance.RequestAd(AdId);

            if (houseAdData != null)
            {
                FireOnAdLoaded();
            }
            else
            {
                FireOnAdFailed("No fill");
            }
        }

        public void FireOnAdLoaded()
        {
            Debug.Log ("AdMediatorInterstitialAd.FireOnAdLoaded()");

            if (this.OnAdLoaded != null)
            {
                // The loaded event carries the id from the found data, which may differ from AdId,
                // while the failed, clicked and closed events carry AdId.
                this.OnAdLoaded(this, houseAdData.adId);
            }

        }

        /// <summary>
        /// Report internal HouseAd was not found
        /// </summary>
        /// <param name="error"></param>
        public void FireOnAdFailed(string error)
        {
            Debug.Log ("AdMediatorInterstitialAd.FireOnAdFailed() - error: "+error);

            if (this.OnAdFailedToLoad != null)
            {
                this.OnAdFailedToLoad(this, AdId, error);
            }
        }

        /// <summary>
        /// Reset and report when the ad has been closed
        /// </summary>
        public void FireOnAdClosed()
        {
            Debug.Log ("AdMediatorInterstitialAd.FireOnAdClosed()");

            // Clearing the data makes IsLoaded false, so the same ad cannot be shown again until
            // LoadAd succeeds.
            houseAdData = null;

            if (this.OnAdClosed != null)
                this.OnAdClosed(this, AdId);
        }

        /// <summary>
        /// Ad was click - open link and close video ad
        /// </summary>
        public void FireOnAdClicked()
        {
            Debug.Log ("AdMediatorInterstitialAd.FireOnAdClicked()");
            // A click with no data does not open a link; it only closes any open view, which in
            // turn fires the closed event.
            if (houseAdData != null)
            {
                // A store app id takes priority; the publisher page link is used only when the app
                // id is null or empty.
                if (!string.IsNullOrEmpty(houseAdData.adLink.AppId))
                {
                    Mediator.OpenStore(houseAdData.adLink.AppId);
                }
                else
                {
                    Mediator.OpenDeveloperPage(houseAdData.adLink.AppUrl);
                }

                if (this.OnAdClicked != null)
                {
                    this.OnAdClicked(this, AdId);
                }
            }
            else if (AdView != null) 
            {
                AdView.Close();
            }
        }

        /// <summary>
        /// Hooked up to Interstitial Prefab to catch when it opens
        /// </summary>
        public void FireOnAdOpening()
        {
            Debug.Log ("AdMediatorInterstitialAd.FireOnAdOpening()");
            if (this.OnAdOpening != null)
            {
                this.OnAdOpening(this, AdId);
            }
        }
    }
}
