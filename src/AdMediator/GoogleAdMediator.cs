/*
 * Connects the generic ad-mediator interface to the Google Mobile Ads SDK for Unity. Init reads
 * the shared MediatorSettings, initializes the SDK and turns each enabled, non-removed ad content
 * into a ContentState keyed by its ad id. Load, Show, Hide, IsLoaded and Destroy look up a
 * ContentState by that id, create the SDK view object on the first load and attach this
 * component's handlers to its events. SDK callbacks arrive with the view object as sender, are
 * matched back to their ContentState by reference, update its State and are passed on to every
 * registered IAdMediatorListener. Init must run before any other call, because Settings and
 * contentList are empty until it does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

namespace AdMediator
{
    /// <summary>
    /// Runs as a Unity component so OnDestroy can detach the handlers from the shared
    /// rewarded-video instance. The inspector-set priority is exposed through Priority and Name.
    /// </summary>
    public class GoogleAdMediator : MonoBehaviour, IAdMediator
    {
        /// <summary>
        /// Runtime record for one ad content. It holds the configuration copied in
        /// RegisterAdContents, the SDK object in AdView and the lifecycle State driven by the event
        /// handlers. API calls find records by adId; SDK events find them by AdView reference.
        /// </summary>
        public class ContentState
        {
            public string  adId;
            public string  UnitId;
            public AdType  Type;
            /// <summary>
            /// Holds a BannerView, InterstitialAd, RewardBasedVideoAd or NativeExpressAdView
            /// according to Type. It is null until the outer LoadAd creates one, and again after
            /// Destroy or an interstitial close. Every cast in this file assumes the object matches
            /// Type.
            /// </summary>
            public System.Object AdView = null;
            public AdSize Size;
            public AdPosition Position;
            /// <summary>
            /// Gates loading: the outer LoadAd only acts in None, Failed or Closed. A content in
            /// Load, Loaded, Opening, Clicked or Rewarded is not reloaded until an event or Destroy
            /// moves it back.
            /// </summary>
            public State State;
            public int IntervalValue = 0;

            // visibility control
            public bool Visible    = false;
            /// <summary>
            /// Visible is the banner state the caller wants, set by Show and Hide; Visibility
            /// records whether Show or Hide was last called on the BannerView itself. The two
            /// differ while no view exists: Show on an unloaded banner sets Visible but not
            /// Visibility, and BannerView_OnAdLoaded applies Visible later.
            /// </summary>
            public bool Visibility = false;

            public bool AutoLoadNextAd = false;
            /// <summary>
            /// Caller-supplied view id stored by Show and handed back with the opening, began,
            /// closed and rewarded notifications. Clicked, loaded and failed notifications carry
            /// only adId.
            /// </summary>
            public string viewId = null;

            /// <summary>
            /// Forwards an already-built request to whatever SDK object AdView holds. It does
            /// nothing while AdView is null, so the outer LoadAd must create the view first.
            /// </summary>
            public void LoadAd(AdRequest request)
            {
                Debug.Log("GoogleAdMediator.LoadAd()");

                if (AdView != null)
                {
                    switch (Type)
                    {
                        //-------------------------------------------
                        case AdType.Banner:
                        //-------------------------------------------
                        Debug.Log("GoogleAdMediator.LoadAd() - banner: " + UnitId);

                        ((BannerView)AdView).LoadAd(request);

                        break;

                        //-------------------------------------------
                        case AdType.Interstitial:
                        //-------------------------------------------
                        Debug.Log("GoogleAdMediator.LoadAd() - interstitial: " + UnitId);
                        ((InterstitialAd)AdView).LoadAd(request);
                        break;

                        //-------------------------------------------
                        case AdType.Rewarded:
                        //-------------------------------------------
                        Debug.Log("GoogleAdMediator.LoadAd() - rewarded: " + UnitId);
                        ((RewardBasedVideoAd)AdView).LoadAd(request, UnitId);
                        break;

                        //-------------------------------------------
                        case AdType.Native:
                        //-------------------------------------------
                            Debug.Log("GoogleAdMediator.LoadAd() - native: " + UnitId);
                            ((NativeExpressAdView)AdView).LoadAd(request);
                        break;
                    }
                }
            }

            /// <summary>
            /// Banner and native report loaded as soon as a view object exists, whatever State
            /// says; interstitial and rewarded ask the SDK. Returns false when AdView is null or
            /// Type is none of the four.
            /// </summary>
            public bool IsLoaded()
            {
                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:      return true;
                        case AdType.Interstitial:return ((InterstitialAd)AdView).IsLoaded();
                        case AdType.Rewarded:    return ((RewardBasedVideoAd)AdView).IsLoaded();
                        case AdType.Native:      return true;
                    }
                }
                return false;
            }
        }

        //================================================================
        // Content states
        //================================================================
        public enum State
        {
            /// <summary>
            /// None is the state of a new or destroyed content. LoadAd accepts only None, Failed
            /// and Closed; every other value means a load is pending or an ad is in use.
            /// </summary>
            None     = 0,
            Load     = 1,
            Loaded   = 2,
            Failed   = 3,
            Closed   = 4,
            Opening  = 5,
            /// <summary>
            /// Set by the leaving-application events. Like Opening and Rewarded, it blocks LoadAd
            /// until a closed or failed event follows.
            /// </summary>
            Clicked  = 6,
            Rewarded = 7,
        }

        //================================================================
        // Google AdMediator class
        //================================================================
        bool HasRewardedAds = false;

        //====================================================================
        // Sound consts
        [Header("INCLUDED")]
        [Space]
        [Range(0.0f, 1.0f)]
        public float SoundMinLevel = 0.0f;
        /// <summary>
        /// SetVolume clamps every requested volume into the range from SoundMinLevel to
        /// SoundMaxLevel set in the inspector.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float SoundMaxLevel = 1.0f;


        //====================================================================
        // Ad Contents
        List<ContentState> contentList = new List<ContentState>();
        // Listeners
        List<IAdMediatorListener> listeners = new List<IAdMediatorListener>();

        //====================================================================
        // Banner VISIBILITY (HIDDEN/VISIBLE)
        bool BannerVisibile = true;

        /// <summary>
        /// Set in the inspector and exposed read-only through Priority and Name.
        /// </summary>
        public int priority;
        /// <summary>
        /// True while this component's handlers are attached to the shared rewarded-video instance.
        /// It guards the register and remove methods so neither subscribes twice nor unsubscribes
        /// handlers that were never added.
        /// </summary>
        bool eventsRegistered;


        //-------------------------------------------
        //-------------------------------------------
        public static BannerSize GetBannerSize(ViewType type)
        {
            // Static helper that does not depend on Settings. It copies the SDK's fixed width and
            // height for the four standard sizes. SmartBanner and any unlisted view type fall
            // through to a default-constructed BannerSize.
            switch(type)
            {
                case ViewType.Banner:
                return new BannerSize(AdSize.Banner.Width, AdSize.Banner.Height);

                case ViewType.IABBanner:
                return new BannerSize(AdSize.IABBanner.Width, AdSize.IABBanner.Height);

                case ViewType.Leaderboard:
                return new BannerSize(AdSize.Leaderboard.Width, AdSize.Leaderboard.Height);

                case ViewType.MediumRectangle:
                return new BannerSize(AdSize.MediumRectangle.Width, AdSize.MediumRectangle.Height);

                case ViewType.SmartBanner:
                return new BannerSize();
            }

            return new BannerSize();
        }


        //====================================================================
        // properties
        //-------------------------------------------
        public MediatorSettings Settings { get; private set; }
        /// <summary>
        /// Built from the runtime type name and priority; for example, priority 2 on this class
        /// gives "GoogleAdMediator 2".
        /// </summary>
        public string           Name     { get { return GetType().Name + " " + Priority; }}
        public int              Priority { get { return priority; }}

        //====================================================================
        //-------------------------------------------
        // IAdMediator ::	IsSupportAdType()
        //-------------------------------------------

        public bool IsSupportAdType(AdType type)
        {
            // check support banner ad
            if ((type & AdType.Banner) == type) return true;

            // check support interstitial ad
            if ((type & AdType.Interstitial) == type) return true;

            // check support rewarded video
            if ((type & AdType.Rewarded) == type) return true;
            // Reached when type has a bit outside each of Banner, Interstitial and Rewarded. Each
            // check is a subset test, so a combined value spanning two of them fails all three.
            // Native is not among the tested values.
            return false;
        }

        //-------------------------------------------
        //-------------------------------------------
        public void Init()
        {
            // Any exception, such as a missing application id, is logged and swallowed, and the
            // remaining steps are skipped. If it happens before RegisterAdContents, contentList
            // stays empty and later Load and Show calls find no content.
            try
            {
                // check mediator settings
                Settings = MediatorSelector.Selector.Settings;
                Debug.Log("GoogleAdMediator.Init() - with settings: " + Settings.name);

                // initialize SDK via application ID...
                Debug.Log("GoogleAdMediator.Init() - MobileAds.Initialize(" + Settings.ApplicationId + ")");
                // Checked before MobileAds.Initialize so the SDK is never initialized with an
                // empty id; the thrown exception goes to the catch below.
                if (string.IsNullOrEmpty(Settings.ApplicationId)) throw new Exception("GoogleAdMediator.Init() - failed because AdMob application id is not set.");

                // Contents are registered before the rewarded check because RegisterAdContents is
                // what sets HasRewardedAds. Each Init call appends to contentList without clearing
                // it, so a second call adds duplicates that FindContentWithId never reaches.
                MobileAds.Initialize(Settings.ApplicationId);

                // register ad contents
                RegisterAdContents();

                // rewarded event listener
                if (HasRewardedAds) RegisterRewardVideoAdsEvents();
            }
            catch (Exception e)
            {
                Debug.Log("GoogleAdMediator.Init() - failed for reason: " + e.Message);
            }
        }

        //-------------------------------------------
        //-------------------------------------------
        void IAdMediator.SetVolume(float volume)
        {
            Debug.Log("GoogleAdMediator.SetVolume() - volume: " + volume);
            // For example, with SoundMinLevel 0.2 and SoundMaxLevel 0.8, a request of 1.0 reaches
            // the SDK as 0.8 and a request of 0.1 reaches it as 0.2.
            MobileAds.SetApplicationVolume(Mathf.Clamp(volume, SoundMinLevel, SoundMaxLevel));
        }

        //-------------------------------------------
        //-------------------------------------------
        void IAdMediator.SetMuted(bool muted)
        {
            Debug.Log("GoogleAdMediator.SetMuted() - muted: " + muted);
            MobileAds.SetApplicationMuted(muted);
        }


        //-------------------------------------------
        //-------------------------------------------
        bool IAdMediator.IsSupportedPlatform() { return true; }


        //-------------------------------------------
        // Find content by ad member
        //-------------------------------------------
        ContentState FindContent(System.Object ad)
        {
            // Matches by reference against AdView, which is how SDK events map back to a content.
            // All rewarded contents share RewardBasedVideoAd.Instance, so rewarded events resolve
            // to the first rewarded content in contentList holding it. A null sender, or a view
            // already cleared by Destroy, yields null and the handler does nothing.
            if (ad != null)
            {
                foreach(var content in contentList)
                {
                    if (content.AdView == ad) return content;
                }
            }
            return null;
        }

        //-------------------------------------------
        // Find content with Id
        //-------------------------------------------
        ContentState FindContentWithId(string adId)
        {
            // Linear search that returns the first content with this id. A null id, as when Hide
            // or Show is called with its default, returns null and the caller does nothing.
            if (adId != null)
            {
                foreach(var content in contentList)
                {
                    if (content.adId == adId) return content;
                }
            }
            return null;
        }

        //-------------------------------------------
        //-------------------------------------------
        void OnDestroy()
        {
            // remove listeners for rewarded video ads
            RemoveRewardedVideoAdsEvents();
        }

        //-------------------------------------------
        // Remove listeners for rewarded video ads
        //-------------------------------------------
        void RemoveRewardedVideoAdsEvents()
        {
            Debug.Log("GoogleAdMediator.RemoveRewardVideoAdsEvents()");

            // Runs from OnDestroy so the shared rewarded instance keeps no handlers of a destroyed
            // component. The flag makes the call harmless when Init never registered them.
            if (eventsRegistered)
            {
                eventsRegistered = false;
                RewardBasedVideoAd.Instance.OnAdFailedToLoad -= RewardAd_OnAdFailedToLoad;
                RewardBasedVideoAd.Instance.OnAdLeavingApplication -= RewardAd_OnAdLeavingApplication;
                RewardBasedVideoAd.Instance.OnAdLoaded -= RewardAd_OnAdLoaded;
                RewardBasedVideoAd.Instance.OnAdOpening -= RewardAd_OnAdOpening;
                RewardBasedVideoAd.Instance.OnAdRewarded -= RewardAd_OnAdRewarded;
                RewardBasedVideoAd.Instance.OnAdStarted -= RewardAd_OnAdStarted;
                RewardBasedVideoAd.Instance.OnAdClosed -= RewardAd_OnAdClosed;
            }
        }


        //-------------------------------------------
        // Register listeners for rewarded video ads
        //-------------------------------------------
        void RegisterRewardVideoAdsEvents()
        {
            Debug.Log("GoogleAdMediator.RegisterRewardVideoAdsEvents()");

            // Called only from Init, and only when at least one rewarded content was seen. Banner,
            // interstitial and native handlers are attached to each view as LoadAd creates it.
            if (!eventsRegistered)
            {
                eventsRegistered = true;
                RewardBasedVideoAd.Instance.OnAdFailedToLoad        += RewardAd_OnAdFailedToLoad;
                RewardBasedVideoAd.Instance.OnAdLeavingApplication  += RewardAd_OnAdLeavingApplication;
                RewardBasedVideoAd.Instance.OnAdLoaded              += RewardAd_OnAdLoaded;
                RewardBasedVideoAd.Instance.OnAdOpening             += RewardAd_OnAdOpening;
                RewardBasedVideoAd.Instance.OnAdRewarded            += RewardAd_OnAdRewarded;
                RewardBasedVideoAd.Instance.OnAdStarted             += RewardAd_OnAdStarted;
                RewardBasedVideoAd.Instance.OnAdClosed              += RewardAd_OnAdClosed;
            }
        }


        //====================================================================
        // AD management functions
        //-------------------------------------------
        // content to ad size
        //-------------------------------------------
        AdSize ContentAdSize(AdContent content)
        {
             // Unlisted view types fall through to a custom size built from the content's
             // AdSizeWidth and AdSizeHeight.
             switch (content.ViewType)
            {
                case ViewType.Banner       : return AdSize.Banner;

                case ViewType.IABBanner    : return AdSize.IABBanner;

                case ViewType.Leaderboard  : return AdSize.Leaderboard;

                case ViewType.MediumRectangle : return AdSize.MediumRectangle;

                case ViewType.SmartBanner     : return AdSize.SmartBanner;
            }

            return new AdSize(content.AdSizeWidth, content.AdSizeHeight);
        }

        //-------------------------------------------
        //-------------------------------------------
        string GetUnitId(AdContent content)
        {
            string unitId = string.Empty;

            // PublishMode and TestMode both use UnitId, while UnitMode uses TestUnitId; TestMode
            // differs only by the test devices CreateRequest adds. In AdMobTestUnits, each type
            // gets a fixed unit string. Any unlisted mode or type leaves the empty string, and
            // RegisterAdContents then skips that content.
            switch(Settings.ViewMode)
            {
                case ViewMode.PublishMode    : unitId = content.UnitId; break;
                case ViewMode.TestMode       : unitId = content.UnitId; break;
                case ViewMode.UnitMode       : unitId = content.TestUnitId; break;
                case ViewMode.AdMobTestUnits :
                    // ADMOB TEST AD UNITS
                    //https://developers.google.com/admob/unity/test-ads
                    //---------------------------------------------------
                    switch (content.Type)
                    {
                        case AdType.Banner       : unitId = "ca-app-pub-3940256099942544/6300978111";break;
                        case AdType.Interstitial : unitId = "ca-app-pub-3940256099942544/1033173712";break;
                        case AdType.Rewarded     : unitId = "ca-app-pub-3940256099942544/5224354917";break;
                        case AdType.Native       : unitId = "ca-app-pub-3940256099942544/2247696110";break;
                    }
                    break;
            }
            return unitId;
        }

        //-------------------------------------------
        //-------------------------------------------
        void RegisterAdContents()
        {
            Debug.Log("GoogleAdMediator.RegisterAdContents()");

            if (Settings != null)
            {
                // Disabled contents, and types that Mediator.IsAdTypeRemoved reports as removed,
                // are skipped before any unit id is resolved.
                foreach(var content in Settings.Contents)
                {
                    if (content.Enabled && !Mediator.IsAdTypeRemoved(content.Type))
                    {
                        // rewarded ads check
                        if (content.Type == AdType.Rewarded) HasRewardedAds = true;

                        // get unit id for view mode
                        string unit_id = GetUnitId(content);

                        Debug.Log("GoogleAdMediator.RegisterAdContents() adId: " + content.Id + " unitId: " + unit_id + " enabled: " + content.Enabled);

                        // A rewarded content sets HasRewardedAds even when its unit id turns out
                        // empty and it is not added. Init may then register rewarded events that
                        // no content matches.
                        if (!string.IsNullOrEmpty(unit_id))
                        {
                            // AdView is left null because LoadAd creates views on the first load.
                            // Visible starts as BannerVisibile, which is true here, so a banner
                            // loaded before any Hide is shown as soon as it loads.
                            contentList.Add(new ContentState(){
                                adId  = content.Id,
                                UnitId = unit_id,
                                Type        = content.Type,
                                Size        = ContentAdSize(content),
                                Position    = content.Position,
                                AutoLoadNextAd = content.AutoLoadNextAd,
                                State       = State.None,
                                Visible     = BannerVisibile
                            });
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("AdMediator settings not set in GoogleAdMediator " + "object.");
            }
        }

        //-------------------------------------------
        // HIDE BANNER If content visible
        //-------------------------------------------
        public void Hide(string adId = null)
        {
            Debug.Log("GoogleAdMediator.Hide(" + adId + ")");
            //-----------------------------
            var content = FindContentWithId(adId);

            if (content != null)
            {
                // Only banners respond. Visible is cleared even when no view exists yet, so a
                // later load keeps the banner hidden. Hide on a banner that is already hidden
                // changes nothing.
                if (content.Type == AdType.Banner && content.Visible == true)
                {
                    content.Visible = false;
                    if (content.AdView != null)
                    {
                        ((BannerView)content.AdView).Hide();
                        content.Visibility = false;
                    }
                }
            }
        }

        //-------------------------------------------
        //-------------------------------------------
        public void Load(string adId)
        {
            Debug.Log("GoogleAdMediator.LoadAd(" + adId + ")");
            // Public entry point; the private LoadAd does the state check, view creation and
            // request.
            LoadAd(adId);
        }


        //-------------------------------------------
        //-------------------------------------------
        public bool Show(string adId = null, string    viewId = null)
        {
            Debug.Log("GoogleAdMediator.Show(" + adId + ")");

            var content = FindContentWithId(adId);

            if (content != null)
            {
                // For a banner, the first Show marks it wanted and shows any existing view. A Show
                // on a banner already marked visible calls LoadAd instead. LoadAd reloads only
                // from None, Failed or Closed, so a banner sitting in Loaded stays as it is.
                switch (content.Type)
                {
                    //---------------------------------------------
                    case AdType.Banner:
                    //---------------------------------------------
                    if (content.Visible == false)
                    {
                        Debug.Log("GoogleAdMediator.Show(" + adId + ") - banner: content.Visible = false");
                        //--------------------------------------
                        content.Visible = true;
                        //--------------------------------------
                        var bannerAd = content.AdView as BannerView;
                        // With no view yet, Visible stays true and BannerView_OnAdLoaded shows the
                        // banner once it loads; viewId is recorded only when a view exists.
                        if (bannerAd != null)
                        {
                            // BANNER VIEW ID
                            content.viewId = viewId;

                            // banner visible
                            content.Visibility = true;

                            // show banner
                            bannerAd.Show();
                        }
                        else
                        {
                            Debug.Log("GoogleAdMediator.Show(" + adId + ") - no BannerView");
                        }
                    }
                    else
                    {
                        //---------------------------------------
                        Debug.Log("GoogleAdMediator.Show(" + adId + ") - banner: content.Visible = true");
                        //---------------------------------------
                        // load ad again
                        LoadAd(adId);
                    }
                        break;

                    //---------------------------------------------
                    case AdType.Interstitial:
                    //---------------------------------------------
                    var interstitialAd = content.AdView as InterstitialAd;
                    // Interstitial and rewarded ads are shown only once the SDK reports them
                    // loaded. Otherwise Show does nothing and viewId keeps its earlier value.
                    if (interstitialAd != null && interstitialAd.IsLoaded())
                    {
                        content.viewId = viewId;
                        interstitialAd.Show();
                    }
                        break;

                    //---------------------------------------------
                    case AdType.Rewarded:
                    //---------------------------------------------
                    var rewardedAd = content.AdView as RewardBasedVideoAd;
                    if (rewardedAd != null && rewardedAd.IsLoaded())
                    {
                        content.viewId = viewId;
                        rewardedAd.Show();
                    }
                        break;

                    //---------------------------------------------
                    case AdType.Native:
                    //---------------------------------------------
                    var nativeAd = content.AdView as NativeExpressAdView;
                    // Native is shown whenever a view object exists, with no loaded check, which
                    // matches ContentState.IsLoaded for native.
                    if (nativeAd != null)
                    {
                        content.viewId = viewId;
                        nativeAd.Show();
                    }
                        break;
                }
            }
            // Every path returns false, so the result does not tell callers whether an ad
            // appeared; outcomes arrive through the listener callbacks.
            return false;
        }

        //-------------------------------------------
        //-------------------------------------------
        public bool IsLoaded(string adId)
        {
            var content = FindContentWithId(adId);
            // An unknown id reports false instead of throwing.
            return content != null ? content.IsLoaded() : false;
        }

        //-------------------------------------------
        //-------------------------------------------
        public void Destroy(string adId)
        {
            var content = FindContentWithId(adId);
            // Each type's view is destroyed except the rewarded one, which is the shared instance.
            // Clearing AdView and resetting State to None lets the next LoadAd create a new view
            // or reattach the shared instance.
            if (content != null && content.AdView != null)
            {
                switch (content.Type)
                {
                    case AdType.Banner:
                        ((BannerView)content.AdView).Destroy();
                        break;

                    case AdType.Interstitial:
                        ((InterstitialAd)content.AdView).Destroy();
                        break;

                    case AdType.Rewarded:
                        break;

                    case AdType.Native:
                        ((NativeExpressAdView)content.AdView).Destroy();
                        break;
                }

                // reset ad view
                content.AdView = null;
                content.State   = State.None;
            }
        }


        //-------------------------------------------
        // https://developers.google.com/admob/unity/test-ads
        //-------------------------------------------
        AdRequest CreateRequest()
        {
            Debug.Log("GoogleAdMediator.CreateRequest() - mode: " + Settings.ViewMode.ToString());

            AdRequest.Builder builder = new AdRequest.Builder();

            // Test devices are added only in TestMode: the fixed simulator entry first, then every
            // id from Settings.TestDevices. Other modes build a plain request.
            if (Settings.ViewMode == ViewMode.TestMode)
            {
                Debug.Log("Add test device: SIMULATOR");
                builder.AddTestDevice("SIMULATOR");

                foreach(string device_id in Settings.TestDevices)
                {
                    Debug.Log("Add test device: " + device_id);
                    builder.AddTestDevice(device_id);
                }
            }

            return builder.Build();
        }


        //-------------------------------------------
        // https://developers.google.com/admob/unity/banner
        // https://developers.google.com/admob/unity/interstitial
        //-------------------------------------------
        void LoadAd(string adId)
        {
            Debug.Log("GoogleAdMediator.LoadAd(" + adId + ")");

            var content = FindContentWithId(adId);

            // Proceeds only in None, Failed or Closed. Any other state falls to the else branch
            // and its log line, just like an unknown id, so a load already pending or finished is
            // not repeated.
            if (content != null &&
                (content.State == State.None   ||
                 content.State == State.Failed ||
                 content.State == State.Closed ))
            {
                    switch (content.Type)
                    {
                        //-------------------------------------------
                        case AdType.Banner:
                        //-------------------------------------------
                        if (content.AdView == null)
                        {
                            Debug.Log("GoogleAdMediator.LoadAd(" + adId + ") - new BannerView");
                            // Handlers are attached once, when the view is created. A reused view
                            // keeps them, so reloading a failed or closed banner adds no duplicate
                            // handlers.
                            var bannerAd = new BannerView(content.UnitId, content.Size, content.Position);

                            bannerAd.OnAdClosed         += BannerView_OnAdClosed;
                            bannerAd.OnAdFailedToLoad   += BannerView_OnAdFailedToLoad;
                            bannerAd.OnAdLeavingApplication += BannerView_OnAdLeavingApplication;
                            bannerAd.OnAdLoaded         += BannerView_OnAdLoaded;
                            bannerAd.OnAdOpening        += BannerView_OnAdOpening;
                            // Stored before Hide and before the request so the load events can
                            // find this content by reference. The new banner is then hidden so
                            // nothing shows until it loads, when BannerView_OnAdLoaded applies
                            // Visible.
                            content.AdView = bannerAd;

                            // hide
                            bannerAd.Hide();
                            content.Visibility = false;
                        }
                        // State is set to Load before the request goes out, so a repeated LoadAd,
                        // including Show on a visible banner, is ignored while this load is
                        // pending.
                        content.State = State.Load;
                        content.LoadAd(CreateRequest());

                        break;

                        //-------------------------------------------
                        case AdType.Interstitial:
                        //-------------------------------------------
                        if (content.AdView == null)
                        {
                            // Created again after each close, because InterstitialAd_OnAdClosed
                            // destroys the old object and clears AdView.
                            var interstitialAd = new InterstitialAd(content.UnitId);

                            interstitialAd.OnAdClosed         += InterstitialAd_OnAdClosed;
                            interstitialAd.OnAdFailedToLoad   += InterstitialAd_OnAdFailedToLoad;
                            interstitialAd.OnAdLeavingApplication += InterstitialAd_OnAdLeavingApplication;
                            interstitialAd.OnAdLoaded         += InterstitialAd_OnAdLoaded;
                            interstitialAd.OnAdOpening        += InterstitialAd_OnAdOpening;
                            content.AdView = interstitialAd;

                        }

                        content.State = State.Load;
                        content.LoadAd(CreateRequest());

                            break;

                            //-------------------------------------------
                            case AdType.Rewarded:
                            //-------------------------------------------
                            if (content.AdView == null)
                            {
                                // Every rewarded content takes the same shared instance. Its
                                // handlers were attached once in Init, not here.
                                content.AdView = RewardBasedVideoAd.Instance;
                            }

                            content.State = State.Load;
                            content.LoadAd(CreateRequest());

                            break;

                        //-------------------------------------------
                        case AdType.Native:
                        //-------------------------------------------
                        if (content.AdView == null)
                        {
                            // Built like a banner from unit id, size and position, but not hidden
                            // and without any Visible handling on load.
                            var nativeAd = new NativeExpressAdView(content.UnitId, content.Size, content.Position);

                            nativeAd.OnAdClosed         += NativeAd_OnAdClosed;
                            nativeAd.OnAdFailedToLoad   += NativeAd_OnAdFailedToLoad;
                            nativeAd.OnAdLeavingApplication += NativeAd_OnAdLeavingApplication;
                            nativeAd.OnAdLoaded         += NativeAd_OnAdLoaded;
                            nativeAd.OnAdOpening        += NativeAd_OnAdOpening;

                            content.AdView = nativeAd;
                        }
                            content.State = State.Load;
                            content.LoadAd(CreateRequest());
                            break;
                    }
            }
            else
            {
                Debug.Log("GoogleAdMediator.LoadAd(" + adId + ") - content not found!");
            }
        }

        //-------------------------------------------
        //-------------------------------------------
        public bool HasListener(IAdMediatorListener listener)
        {
            // Uses reference equality, so two distinct listener objects are both kept; a null
            // listener is never reported as present.
            if (listener != null)
            {
                foreach(var item in listeners)
                {
                    if (item == listener) return true;
                }
            }
            return false;
        }

        //-------------------------------------------
        //-------------------------------------------
        public void AddListener(IAdMediatorListener listener)
        {
            // Null and duplicates are ignored, so each listener is notified at most once per
            // event.
            if (listener != null && !HasListener(listener))
            {
                listeners.Add(listener);
            }
        }

        public void DelListener(IAdMediatorListener listener)
        {
            // Removing a null or unregistered listener has no effect.
            if (listener != null && HasListener(listener))
            {
                listeners.Remove(listener);
            }
        }



        //*********************************************************
        //*********************************************************
        void ListenerOnAdOpening(string adId, string viewId)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdOpening(" + adId + ") - viewId: " + viewId);
            // Listeners are called in registration order. A listener must not add or remove
            // listeners from inside a callback, because changing the List while foreach walks it
            // throws.
            foreach(var listener in listeners)
            {
                listener.OnAdOpening(adId, viewId);
            }
        }

        //-------------------------------------------
        void ListenerOnAdBegan(string adId, string viewId)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdBegan(" + adId + ") - viewId: " + viewId);
            foreach(var listener in listeners)
            {
                listener.OnAdBegan(adId, viewId);
            }
        }

        //-------------------------------------------
        void ListenerOnAdClicked(string adId)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdClicked(" + adId + ")");
            foreach(var listener in listeners)
            {
                listener.OnAdClicked(adId);
            }
        }

        //-------------------------------------------
        void ListenerOnAdClosed(string adId, string viewId)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdClosed(" + adId + ") - viewId: " + viewId);
            foreach(var listener in listeners)
            {
                listener.OnAdClosed(adId, viewId);
            }
        }

        //-------------------------------------------
        void ListenerOnAdEnded(string adId, string viewId)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdEnded(" + adId + ") - viewId: " + viewId);
            foreach(var listener in listeners)
            {
                listener.OnAdEnded(adId, viewId);
            }
        }

        //-------------------------------------------
        void ListenerOnAdFailed(string adId, string error)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdFailed(" + adId + ") - error: " + error);
            foreach(var listener in listeners)
            {
                listener.OnAdFailed(adId, error);
            }
        }

        //-------------------------------------------
        void ListenerOnAdLoaded(string adId)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdLoaded(" + adId + ")");
            foreach(var listener in listeners)
            {
                listener.OnAdLoaded(adId);
            }
        }

        //-------------------------------------------
        void ListenerOnAdRewarded(string adId, string viewId, Reward reward)
        {
            Debug.Log("GoogleAdMediator.ListenerOnAdRewarded(" + adId + ") - viewId: " + viewId);
            foreach(var listener in listeners)
            {
                // Builds a new MediatorReward for each listener, copying the SDK reward's Type and
                // Amount, so no two listeners share one reward object.
                listener.OnAdRewarded(adId, viewId, new MediatorReward(){
                    Type   = reward.Type,
                    Amount = reward.Amount
                });
            }
        }

        //-------------------------------------------
        // adView: The adView received the event.
        //-------------------------------------------
        // InterstitialAd
        //-------------------------------------------
        void InterstitialAd_OnAdOpening(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            // Events from a view that FindContent cannot match, such as one already destroyed, are
            // dropped without notifying anyone.
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        //-------------------------------------------
        void InterstitialAd_OnAdLoaded(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.InterstitialAd_OnAdLoaded()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                var unityAd = sender as InterstitialAd;
                // The adapter class name is only logged; it plays no part in the state change.
                Debug.Log("GoogleAdMediator.InterstitialAd_OnAdLoaded() - mediator class: " + unityAd.MediationAdapterClassName());

                content.State = State.Loaded;
                ListenerOnAdLoaded(content.adId);
            }
        }

        //--------------------------------------------------------
        void InterstitialAd_OnAdLeavingApplication(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                // Leaving the application is reported to listeners as a click. State becomes
                // Clicked, which keeps LoadAd from reloading until a closed or failed event.
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }
        }

        //--------------------------------------------------------
        void InterstitialAd_OnAdFailedToLoad(System.Object sender, AdFailedToLoadEventArgs e)
        {
            var unityAd = sender as InterstitialAd;
            Debug.Log("GoogleAdMediator.InterstitialAd_OnAdFailedToLoad() - sender: " + unityAd.MediationAdapterClassName() + " error: " + e.Message);

            ContentState content = FindContent(sender);
            if (content != null)
            {
                // State is set to Failed before listeners run, so a retry that a listener starts
                // from OnAdFailed passes LoadAd's state check.
                content.State = State.Failed;
                ListenerOnAdFailed(content.adId, e.Message);
            }
        }

        //--------------------------------------------------------
        void InterstitialAd_OnAdClosed(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;
                // An interstitial shows once: it is destroyed and AdView cleared before listeners
                // are told, so a load they ask for creates a new one.
                ((InterstitialAd)content.AdView).Destroy();
                content.AdView = null;

                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }

        //--------------------------------------------------------
        // BannerView
        //--------------------------------------------------------
        void BannerView_OnAdOpening(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        //--------------------------------------------------------
        void BannerView_OnAdLoaded(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.BannerView_OnAdLoaded()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                // State becomes Loaded before the visibility step. For example, if Show ran while
                // the load was pending, Visible is true and the banner appears here; after a Hide
                // it loads but stays hidden until the next Show.
                content.State = State.Loaded;

                var unityAd = sender as BannerView;
                Debug.Log("GoogleAdMediator.BannerView_OnAdLoaded() - mediator class: " + unityAd.MediationAdapterClassName());

                // check content is visible => show it
                if (content.Visible == true)
                {
                    unityAd.Show();
                    content.Visibility = true;
                }
                else
                {
                    unityAd.Hide();

                    // banner is hidden
                    content.Visibility = false;
                }

                ListenerOnAdLoaded(content.adId);
            }
        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void BannerView_OnAdLeavingApplication(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }

        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void BannerView_OnAdFailedToLoad(System.Object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("GoogleAdMediator.BannerView_OnAdFailedToLoad() - error: " + e.Message);

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;
                ListenerOnAdFailed(content.adId, e.Message);
            }

        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void BannerView_OnAdClosed(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                // A closed banner keeps its view, so the next LoadAd reuses it and sends only a
                // new request.
                content.State = State.Closed;
                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }


        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdStarted(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.RewardAd_OnAdStarted()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                // Playback start changes no State; it only notifies OnAdBegan.
                ListenerOnAdBegan(content.adId, content.viewId);
            }
        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdRewarded(System.Object sender, Reward e)
        {
            Debug.Log("GoogleAdMediator.RewardAd_OnAdRewarded()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                // Rewarded replaces Opening, and LoadAd stays blocked until RewardAd_OnAdClosed
                // sets Closed. A typical run is None, Load, Loaded, Opening, Rewarded, Closed,
                // after which LoadAd may request again.
                content.State = State.Rewarded;
                ListenerOnAdRewarded(content.adId, content.viewId, e);
            }
        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdOpening(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.RewardAd_OnAdOpening()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }
        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdLoaded(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.RewardAd_OnAdLoaded()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                var unityAd = sender as RewardBasedVideoAd;
                Debug.Log("GoogleAdMediator.RewardAd_OnAdLoaded() - mediator class: " + unityAd.MediationAdapterClassName());

                content.State = State.Loaded;
                ListenerOnAdLoaded(content.adId);
            }
        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdLeavingApplication(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.RewardAd_OnAdLeavingApplication()");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }
        }

        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdFailedToLoad(System.Object sender, AdFailedToLoadEventArgs e)
        {
            var unityAd = sender as RewardBasedVideoAd;
            Debug.Log("GoogleAdMediator.RewardAd_OnAdFailedToLoad() - sender: " + unityAd.MediationAdapterClassName() + " error: " + e.Message);

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;
                ListenerOnAdFailed(content.adId, e.Message);
            }
        }
        //--------------------------------------------------------
        //--------------------------------------------------------
        void RewardAd_OnAdClosed(System.Object sender, System.EventArgs e)
        {
            Debug.Log("GoogleAdMediator.RewardAd_OnAdClosed()");

            ContentState content = FindContent(sender);

            if (content != null)
            {
                // The shared instance is not destroyed on close, unlike an interstitial, so the
                // next LoadAd reuses it with a new request.
                content.State = State.Closed;
                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }

        //-------------------------------------------
        // NativeExpressAdView
        //-------------------------------------------
        void NativeAd_OnAdOpening(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }
        //--------------------------------------------------------
        void NativeAd_OnAdLoaded(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                var unityAd = sender as NativeExpressAdView;
                Debug.Log("GoogleAdMediator.NativeAd_OnAdLoaded() - mediator class: " + unityAd.MediationAdapterClassName());

                // Native content follows the same state steps as a banner, without the show or
                // hide step on load.
                content.State = State.Loaded;
                ListenerOnAdLoaded(content.adId);
            }
        }
        //--------------------------------------------------------
        void NativeAd_OnAdLeavingApplication(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }
        }

        //--------------------------------------------------------
        void NativeAd_OnAdFailedToLoad(System.Object sender, AdFailedToLoadEventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;
                ListenerOnAdFailed(content.adId, e.Message);
            }
        }

        //--------------------------------------------------------
        void NativeAd_OnAdClosed(System.Object sender, System.EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;
                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }
    }
}
