using UnityEngine;
using UnityEngine.UI;

namespace AdMediator
{
    /// <summary>
    /// MonoBehaviour Component to manage HouseAd versions of 
    /// AdMediatorRewardedAd
    /// </summary>
    public class AdMediatorRewardedAdView : MonoBehaviour
    {
        private static AdMediatorRewardedAdView adPrefab;

        /// <summary>
        /// Static creation method
        /// </summary>
        /// <param name="ad"></param>
        public static void Show(AdMediatorRewardedAd ad)
        {
            if (adPrefab == null)
            {
                adPrefab = Resources.Load<AdMediatorRewardedAdView>("AdMediatorRewardedAdView");
            }

            ad.AdView = Instantiate(adPrefab);
            // Opening and started fire later in Start, not here, unlike the interstitial view.
            ad.AdView.Ad = ad;
        }

        public Image AdImage;

        /// <summary>
        /// The ad that owns and can control this behaviour
        /// </summary>
        AdMediatorRewardedAd mAd;
        public AdMediatorRewardedAd Ad
        {
            get { return mAd; }
            private set
            {
                mAd = value;
                AdImage.sprite = mAd.GetSprite();
            }
        }

        void Start()
        {
            // Start runs after Show has set Ad, so both events fire once, opening first.
            if (Ad != null)
            {
                Ad.FireOnAdOpening();

                // Notify Video has started
                Ad.FireOnAdStarted();
            }
        }

        /// <summary>
        /// Attached to UI Button
        /// </summary>
        public void Close()
        {
            // Closed clears the ad data, so a reward after this would throw.
            Ad.FireOnAdClosed();
            Destroy();
        }

        /// <summary>
        /// Destory in this way so we can remote close from non-Monobehaviours
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Mimic behaviour from external framework implementations
        /// </summary>
        public void Closed()
        {
            // Alias for Close, matching the callback name used by other ad frameworks.
            Close();
        }

        public void Reward()
        {
            Ad.FireOnAdRewarded();
        }
    }
}
