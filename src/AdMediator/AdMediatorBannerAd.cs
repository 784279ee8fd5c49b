/*
 * A house-ad banner laid over the screen. Create makes it inactive and persistent across scene
 * loads, a full screen width wide and 150 high, and centred 75 from the top or bottom edge. LoadAd
 * starts a coroutine that waits one second and then asks HouseAdMediator for an ad. On a fill it
 * sets the sprite and raises OnAdLoaded; otherwise it raises OnAdFailedToLoad with "No fill". Show
 * activates the banner and raises OnAdOpening.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AdMediator
{
    /// <summary>
    /// A house banner: an image at its position on the screen, filled from the house ads; a click
    /// opens the promoted app.
    /// </summary>
    public class AdMediatorBannerAd : MonoBehaviour
    {
        public static AdMediatorBannerAd Create(string adId, GoogleMobileAds.Api.AdPosition position)
        {
            GameObject banner = new GameObject("AdMediatorBannerAd " + adId);
            DontDestroyOnLoad(banner);
            banner.SetActive(false);
            AdMediatorBannerAd ad = banner.AddComponent<AdMediatorBannerAd>();
            ad.AdId = adId;
            ad.AdImage = banner.AddComponent<Image>();
            ((RectTransform)banner.transform).sizeDelta = new Vector2(Screen.width, 150);
            // With a 1920-high screen, a Top banner is centred at y 1845 and any other position at
            // y 75.
            banner.transform.position = new Vector3(Screen.width / 2, position == GoogleMobileAds.Api.AdPosition.Top ? Screen.height - 75 : 75, 0);
            return ad;
        }

        public string AdId;

        public Image AdImage;

        private HouseAdData houseAdData;

        private bool loading;

        public event OnAdFailedToLoad OnAdFailedToLoad;

        public event OnAdLoaded OnAdLoaded;

        public event OnAdClicked OnAdClicked;

        public event OnAdClosed OnAdClosed;

        public event OnAdOpening OnAdOpening;

        public void LoadAd()
        {
            // The loading flag lets only one load coroutine run at a time. Calls made while one is
            // pending are ignored.
            if (!loading)
            {
                loading = true;
                CoroutineCreator.MakeCoroutine(LoadHouseAd());
            }
        }

        private IEnumerator LoadHouseAd()
        {
            yield return new WaitForSeconds(1);
            // The flag is cleared before the request, so a handler of either event may call LoadAd
            // again.
            loading = false;
            houseAdData = HouseAdMediator.Instance.RequestAd(AdId);
            if (houseAdData != null)
            {
                AdImage.sprite = houseAdData.Sprite;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, houseAdData.adId);
            }
            else if (OnAdFailedToLoad != null)
            {
                OnAdFailedToLoad(this, AdId, "No fill");
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            if (OnAdOpening != null)
                OnAdOpening(this, AdId);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// The banner's button: opens the promoted app's store page, else its page.
        /// </summary>
        public void Clicked()
        {
            // A click before any ad has loaded does nothing and raises no event.
            if (houseAdData != null)
            {
                if (!string.IsNullOrEmpty(houseAdData.adLink.AppId))
                    Mediator.OpenStore(houseAdData.adLink.AppId);
                else
                    Mediator.OpenDeveloperPage(houseAdData.adLink.AppUrl);
                if (OnAdClicked != null)
                    OnAdClicked(this, AdId);
            }
        }
    }
}
