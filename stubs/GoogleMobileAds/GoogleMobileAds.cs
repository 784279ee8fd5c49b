// Stand-in for the Google Mobile Ads SDK (AdMob): ads load, show, close and reward through the
// SDK's events, on the main thread, with the SDK object as sender. A shown ad is an object on the
// screen: a banner while visible; an interstitial or rewarded video until the player presses
// AdScreen.Close (a video rewards once it has played VideoSeconds). MobileAds.LoadFails makes
// every load fail with "No fill". Compiled into the game, since the SDK's
// AdFailedToLoadEventArgs is part of the game's sources.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize IABBanner = new AdSize(468, 60);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize SmartBanner = new AdSize(Screen.width, 150);

        public int Width { get; private set; }
        public int Height { get; private set; }

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        /// <summary>Every load fails with "No fill" while set.</summary>
        public static bool LoadFails { get; set; }

        /// <summary>How long a rewarded video plays before it rewards.</summary>
        public static float VideoSeconds { get; set; } = 5;

        /// <summary>The reward the ad units give.</summary>
        public static string RewardType { get; set; } = "coins";
        public static double RewardAmount { get; set; } = 1;

        public static void Initialize(string appId)
        {
        }

        public static void SetApplicationVolume(float volume)
        {
        }

        public static void SetApplicationMuted(bool muted)
        {
        }
    }

    /// <summary>What every ad of the SDK shares: loading and its events, and its object on screen.</summary>
    public abstract class Ad
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected bool loaded;
        protected GameObject view;

        protected void Load()
        {
            loaded = !MobileAds.LoadFails;
            if (loaded)
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public string MediationAdapterClassName()
        {
            return GetType().Name;
        }

        protected void Open(string name)
        {
            view = new GameObject(name);
            UnityEngine.Object.DontDestroyOnLoad(view);
            view.AddComponent<AdScreen>().ad = this;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void Close()
        {
            UnityEngine.Object.Destroy(view);
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        internal void Click()
        {
            OnAdLeavingApplication?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            if (view != null)
                UnityEngine.Object.Destroy(view);
            loaded = false;
        }
    }

    /// <summary>A banner: shown at its position while visible.</summary>
    public class BannerView : Ad
    {
        private readonly string unitId;
        private readonly AdSize size;
        private readonly AdPosition position;
        private bool visible = true;

        public BannerView(string unitId, AdSize size, AdPosition position)
        {
            this.unitId = unitId;
            this.size = size;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Load();
            Show(visible);
        }

        public void Show()
        {
            Show(true);
        }

        public void Hide()
        {
            Show(false);
        }

        private void Show(bool show)
        {
            visible = show;
            if (view == null && loaded)
            {
                view = new GameObject("AdMob banner " + unitId);
                UnityEngine.Object.DontDestroyOnLoad(view);
                ((RectTransform)view.transform).sizeDelta = new Vector2(size.Width, size.Height);
                bool top = position == AdPosition.Top || position == AdPosition.TopLeft || position == AdPosition.TopRight;
                view.transform.position = new Vector3(Screen.width / 2, top ? Screen.height - size.Height / 2 : size.Height / 2, 0);
            }
            if (view != null)
                view.SetActive(visible);
        }
    }

    public class NativeExpressAdView : BannerView
    {
        public NativeExpressAdView(string unitId, AdSize size, AdPosition position) : base(unitId, size, position)
        {
        }
    }

    public class InterstitialAd : Ad
    {
        private readonly string unitId;

        public InterstitialAd(string unitId)
        {
            this.unitId = unitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            if (loaded)
                Open("AdMob interstitial " + unitId);
        }
    }

    /// <summary>The one rewarded video ad of the app.</summary>
    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        private string unitId;
        private float played;
        private bool rewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            unitId = adUnitId;
            Load();
        }

        public void Show()
        {
            if (loaded)
            {
                played = 0;
                rewarded = false;
                Open("AdMob rewarded video " + unitId);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void Play(float seconds)
        {
            played += seconds;
            if (!rewarded && played >= MobileAds.VideoSeconds)
            {
                rewarded = true;
                OnAdRewarded?.Invoke(this, new Reward { Type = MobileAds.RewardType, Amount = MobileAds.RewardAmount });
            }
        }
    }

    /// <summary>A full-screen ad on the screen: a video plays on, Close closes it, Click opens the advertiser.</summary>
    public class AdScreen : MonoBehaviour
    {
        internal Ad ad;

        void Update()
        {
            (ad as RewardBasedVideoAd)?.Play(Time.deltaTime);
        }

        public void Close()
        {
            ad.Close();
        }

        public void Click()
        {
            ad.Click();
        }
    }
}
