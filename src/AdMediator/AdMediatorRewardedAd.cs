/*
 * Wraps house-ad data as a rewarded ad that loads asynchronously and is shown through
 * AdMediatorRewardedAdView. LoadAd queues a coroutine via CoroutineCreator that, after one second,
 * asks HouseAdMediator for data for AdId and raises OnAdLoaded or OnAdFailedToLoad. Show opens a
 * view only while data is held; the view then calls the Fire methods for opening, started, reward
 * and close. Clicking or closing clears the held data, so IsLoaded turns false and LoadAd must run
 * again before the next Show.
 */
using System.Collections;
using UnityEngine;

namespace AdMediator
{
    public class AdMediatorRewardedAd
    {
        /// <summary>
        /// Null means there is nothing to show; it is set by a load and cleared on click or close.
        /// </summary>
        private HouseAdData houseAdData;

        internal string AdId;

        /// <summary>
        /// Assigned by AdMediatorRewardedAdView.Show when a view is created for this ad.
        /// </summary>
        internal AdMediatorRewardedAdView AdView;

        public event OnAdClicked OnAdClicked;

        public event OnAdClosed OnAdClosed;

        public event OnAdFailedToLoad OnAdFailedToLoad;

        public event OnAdLoaded OnAdLoaded;

        public event OnAdOpening OnAdOpening;

        public event OnAdRewarded OnAdRewarded;

        public event OnAdStarted OnAdStarted;

        public bool IsLoaded()
        {
            return houseAdData != null;
        }

        public AdMediatorRewardedAd(string adId)
        {
            Debug.Log("AdMediatorRewardedAd(" + adId + ")");
            AdId = adId;
        }

        public void Destroy()
        {

        }

        public void Show()
        {
            if (IsLoaded())
            {
                AdMediatorRewardedAdView.Show(this);
            }
        }

        internal Sprite GetSprite()
        {
            return houseAdData != null ? houseAdData.Sprite : null;
        }

        /// <summary>
        /// Guards against stacking coroutines: LoadAd calls made while one is still pending are
        /// ignored.
        /// </summary>
        private bool loading;

        public void LoadAd()
        {
            Debug.Log("AdMediatorRewardedAd.LoadAd(" + AdId + ")");

            if (!loading)
            {
                loading = true;
                CoroutineCreator.MakeCoroutine(LoadHouseAd());
            }
        }

        private IEnumerator LoadHouseAd()
        {
            Debug.Log("AdMediatorRewardedAd.LoadHouseAd(" + AdId + ")");

            yield return new WaitForSeconds(1);

            // Cleared before the request and the events so a failure handler can call LoadAd again
            // straight away.
            loading = false;

            houseAdData = HouseAdMediator.Instance.RequestAd(AdId);

            // Inform pipeline of fail or success
            if (houseAdData != null)
            {
                Debug.Log("AdMediatorRewardedAd houseAdData found: " + AdId);

                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, houseAdData.adId);
                }
            }
            else
            {
                Debug.Log("AdMediatorRewardedAd houseAdData not found: " + AdId);

                if (OnAdFailedToLoad != null)
                {
                    OnAdFailedToLoad(this, AdId, "No fill");
                }
            }
        }

        public void FireOnAdClosed()
        {
            houseAdData = null;

            if (OnAdClosed != null)
            {
                OnAdClosed(this, AdId);
            }
        }

        /// <summary>
        /// Clicked on ad content
        /// </summary>
        public void FireOnAdClicked()
        {
            // Expects data to be held, so this is only valid between a successful load and the ad
            // being clicked or closed. A non-empty AppId opens the store page; otherwise AppUrl
            // opens the developer page.
            if (!string.IsNullOrEmpty(houseAdData.adLink.AppId))
            {
                Mediator.OpenStore(houseAdData.adLink.AppId);
            }
            else
            {
                Mediator.OpenDeveloperPage(houseAdData.adLink.AppUrl);
            }

            // Reset current and notify pipeline
            houseAdData = null;

            if (OnAdClicked != null)
            {
                OnAdClicked(this, AdId);
            }
        }

        /// <summary>
        /// Ad video is playing
        /// </summary>
        public void FireOnAdOpening()
        {
            if (OnAdOpening != null)
            {
                OnAdOpening(this, AdId);
            }
        }

        /// <summary>
        /// User has Earned gift
        /// </summary>
        public void FireOnAdRewarded()
        {
            if (OnAdRewarded != null)
            {
                // Reads the reward type and amount from the held data, so this must fire before
                // any click or close clears it.
                OnAdRewarded(
                        this,
                        AdId,
                        new MediatorReward() 
                        { 
                            Type = houseAdData.RewardType,
                            Amount = houseAdData.RewardAmount
                        }
                    );
            }
        }

        /// <summary>
        /// Video is starting
        /// </summary>
        public void FireOnAdStarted()
        {
            if (OnAdStarted != null)
            {
                OnAdStarted(this, AdId);
            }
        }
    }
}
