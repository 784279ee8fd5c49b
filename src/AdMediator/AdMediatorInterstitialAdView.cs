/*
 * Displays a house interstitial by cloning a prefab loaded from Resources, binding it to its
 * AdMediatorInterstitialAd and routing the view's button actions back to that ad. Show caches the
 * prefab, creates the copy, assigns Ad (which fills the image from the ad's sprite) and then
 * raises the opening event; Close reports closing before removing the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdMediator
{
    /// <summary>
    /// MonoBehaviour Component to manage HouseAd versions of 
    /// AdMediatorInterstitialAd
    /// </summary>
    public class AdMediatorInterstitialAdView : MonoBehaviour
    {
        /// <summary>
        /// Loaded once on the first Show and reused for every later instance.
        /// </summary>
        private static AdMediatorInterstitialAdView adPrefab;

        /// <summary>
        /// Static creation method
        /// </summary>
        /// <param name="ad"></param>
        public static void Show(AdMediatorInterstitialAd ad)
        {
            if (adPrefab == null)
            {
                adPrefab = Resources.Load<AdMediatorInterstitialAdView>("AdMediatorInterstitialAdView");
            }

            ad.AdView = Instantiate(adPrefab);
            ad.AdView.Ad = ad;
            // Ad is set before the opening event so handlers see a view whose image already holds
            // the sprite.
            ad.FireOnAdOpening();
        }

        public Image AdImage;

        private AdMediatorInterstitialAd mAd;

        /// <summary>
        /// The ad that owns and can control this behaviour
        /// </summary>
        public AdMediatorInterstitialAd Ad 
        { 
            get { return mAd; }
            private set 
            {
                mAd = value;
                // Requires AdImage to be assigned on the prefab, since the setter writes to it
                // directly.
                AdImage.sprite = mAd.GetSprite();
            }
        }

        void Start()
        {
            // Keeps the ad on screen across scene changes until Close or Destroy removes it.
            DontDestroyOnLoad(this.gameObject);
        }

        public void Close()
        {
            Debug.Log ("AdMediatorInterstitialAdView.Close()");

            if (Ad != null) 
            {
                Ad.FireOnAdClosed();
            }

            Destroy();
        }

        public void Destroy()
        {
            Debug.Log ("AdMediatorInterstitialAdView.Destroy()");

            Destroy(gameObject);
        }

        public void Clicked()
        {
            Debug.Log ("AdMediatorInterstitialAdView.Clicked()");

            if (Ad != null) 
            {
                Ad.FireOnAdClicked();
            }
        }
    }
}
