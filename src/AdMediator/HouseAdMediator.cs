/*
 * Serves ad slots from locally configured house creatives rather than from an ad network. Init
 * reads the settings, and RegisterAdContents groups each house content that passes the store and
 * mediator filters into one ContentState per ad id, plus a list of Content creatives for that id.
 * Load creates a wrapper ad object for the slot on first use, hooks its events and asks it to
 * load; Show and Hide then act on that wrapper. Each wrapper event is matched back to its slot by
 * sender, updates the slot's State and is forwarded to every registered listener, along with the
 * viewId saved by Show. RequestAd is a separate path that hands out one randomly chosen creative
 * for an ad id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// Unity component that acts as one mediator. Init must run before the other members, since
    /// mediatorSettings stays null until then and IsSupportAdType and RequestAd read it.
    /// </summary>
    public class HouseAdMediator : MonoBehaviour, IAdMediator
    {
        /// <summary>
        /// Runtime state of one ad slot, one per ad id. RegisterAdContents creates it; the public
        /// API finds it by adId and wrapper events find it by AdView.
        /// </summary>
        internal class ContentState
        {
            public string adId;
            public AdType Type;
            /// <summary>
            /// Wrapper created lazily by LoadAd. Its runtime class follows Type: a banner, an
            /// interstitial for both Interstitial and Video, or a rewarded ad, and every cast below
            /// relies on that pairing. It is null before the first load and again after Destroy.
            /// </summary>
            public object AdView;
            public GoogleMobileAds.Api.AdPosition Position;
            public HouseAdMediator.State State;
            /// <summary>
            /// Starts true; Hide clears it and Show sets it back. Banner_OnAdLoaded reads it to
            /// show or hide a freshly loaded banner, so a banner hidden before its load finishes
            /// stays hidden.
            /// </summary>
            public bool Visible;
            /// <summary>
            /// Set by Show just before displaying, then passed to the Opening, Closed, Began and
            /// Rewarded listener events that follow.
            /// </summary>
            public string viewId;

            /// <summary>
            /// Only forwards to the wrapper; the mediator's LoadAd does the state bookkeeping. With
            /// no AdView, as for Native, nothing happens.
            /// </summary>
            public void LoadAd()
            {
                Debug.Log("HouseAdMediator.ContentState.LoadAd(" + adId + ")");

                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:
                            (AdView as AdMediatorBannerAd).LoadAd();
                            break;
                        case AdType.Interstitial:
                        case AdType.Video:
                            (AdView as AdMediatorInterstitialAd).LoadAd();
                            break;
                        case AdType.Rewarded:
                            (AdView as AdMediatorRewardedAd).LoadAd();
                            break;
                        case AdType.Native:
                            break;
                    }
                }
            }

            /// <summary>
            /// A banner counts as loaded as soon as its wrapper exists, whatever State says.
            /// Interstitial, video and rewarded slots ask the wrapper. Native, or a missing
            /// wrapper, gives false.
            /// </summary>
            public bool IsLoaded()
            {
                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:
                            return true;
                        case AdType.Interstitial:
                        case AdType.Video:
                            return (AdView as AdMediatorInterstitialAd).IsLoaded();
                        case AdType.Rewarded:
                            return (AdView as AdMediatorRewardedAd).IsLoaded();
                        case AdType.Native:
                            return false;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// One creative for an ad id. Several house contents that share an AdId become several
        /// entries in the same list, and RequestAd picks one of them.
        /// </summary>
        internal class Content
        {
            public string adId;
            public Sprite adSprite;
            public HouseAdLink adLink;
            public AdContent adContent;
            public string RewardType;
            public int RewardAmount;
        }

        /// <summary>
        /// Slot lifecycle, set by LoadAd and the event handlers. LoadAd starts a load only from
        /// None, Failed or Closed, so Load, Loaded, Opening, Clicked and Rewarded all block a new
        /// load until the ad closes or fails.
        /// </summary>
        public enum State
        {
            None,
            Load,
            Loaded,
            Failed,
            Closed,
            Opening,
            Clicked,
            Rewarded
        }

        public int priority;
        /// <summary>
        /// Chance in percent that RequestAd returns null in HouseAdsOnly mode. With 25,
        /// Random.Range(0, 100) yields 0..99 and the 25 values 0..24 fail; 0 never fails and 100
        /// always does.
        /// </summary>
        public int FailPercentage = 0;

        private MediatorSettings mediatorSettings = null;
        private HouseAdSettings houseSettings = null;
        /// <summary>
        /// One ContentState per registered ad id, searched linearly by the Find methods.
        /// </summary>
        private List<ContentState> contentList = new List<ContentState>();
        /// <summary>
        /// Maps an ad id to its creatives. A key is added only together with its first Content, so
        /// every list is non-empty and RequestAd's random index is always valid.
        /// </summary>
        private Dictionary<string, List<Content>> adServiceContents = new Dictionary<string, List<Content>>();
        private List<IAdMediatorListener> listeners = new List<IAdMediatorListener>();

        public static HouseAdMediator Instance { get; private set; }

        void IAdMediator.SetVolume(float volume) { }

        void IAdMediator.SetMuted(bool muted) { }

        /// <summary>
        /// Matches by reference against each slot's AdView, which is how wrapper events find their
        /// slot. A null sender, or a wrapper the slot no longer holds after Destroy, gives null,
        /// and the handlers then skip state and listener updates.
        /// </summary>
        private ContentState FindContent(object ad)
        {
            if (ad != null)
            {
                foreach (var content in contentList)
                {
                    if (content.AdView == ad)
                        return content;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first slot with this id; RegisterAdContents creates at most one slot per id.
        /// </summary>
        private ContentState FindContentWithId(string adId)
        {
            if (adId != null)
            {
                foreach (var content in contentList)
                {
                    if (content.adId == adId)
                        return content;
                }
            }

            return null;
        }

        public string Name
        {
            // Type name plus priority; for example, priority 3 gives "HouseAdMediator 3".
            get { return this.GetType().Name + " " + Priority.ToString(); }
        }

        public int Priority
        {
            get { return priority; }
        }

        bool IAdMediator.IsSupportedPlatform()
        {
            return true;
        }

        /// <summary>
        /// Each test is true when every bit of type lies within the named flag, so a value
        /// combining two types fails all four tests. Rewarded is accepted only in HouseAdsOnly view
        /// mode, the same rule RegisterAdContents applies.
        /// </summary>
        public bool IsSupportAdType(AdType type)
        {
            if ((AdType.Banner & type) == type) return true;
            if ((AdType.Interstitial & type) == type) return true;
            if ((AdType.Video & type) == type) return true;
            if ((AdType.Rewarded & type) == type && mediatorSettings.ViewMode == ViewMode.HouseAdsOnly) return true;
            return false;
        }

        public void Init()
        {
            Debug.Log("HouseAdMediator.Init()");

            Instance = this;
            // The coroutine host is made here on the main thread, before an ad callback from
            // another thread asks for it.
            _ = CoroutineCreator.Instance;
            // Both settings must be read before RegisterAdContents, which takes the store from
            // mediatorSettings and iterates houseSettings.contents. The first access to
            // HouseAdSettings.Settings also applies remote overrides.
            mediatorSettings = MediatorSelector.Selector.Settings;
            houseSettings = HouseAdSettings.Settings;

            // サービスコンテンツを作成
            RegisterAdContents(mediatorSettings.Store);
        }

        /// <summary>
        /// For each house content, takes its first enabled link for the store and its mediator
        /// entry by AdId. The content is kept only if that entry exists, is enabled, its type is
        /// not removed and the type passes the check below.
        /// </summary>
        private void RegisterAdContents(MediatorStore store)
        {
            Debug.Log("HouseAdMediator.RegisterAdContents()");

            // サービスコンテンツを作成
            foreach (var adContent in houseSettings.contents)
            {
                var adLink = adContent.GetLinkForStore(store);
                if (adLink != null)
                {
                    var mediatorContent = (mediatorSettings != null) ? mediatorSettings.GetContent(adContent.AdId) : null;
                    if (mediatorContent != null)
                    {
                        if (mediatorContent.Enabled && !Mediator.IsAdTypeRemoved(mediatorContent.Type))
                        {
                            // && binds tighter than ||, so the HouseAdsOnly test applies to
                            // Rewarded alone; Banner, Interstitial and Video pass in any view
                            // mode.
                            if (mediatorContent.Type == AdType.Banner || mediatorContent.Type == AdType.Interstitial ||
                                mediatorContent.Type == AdType.Video || mediatorContent.Type == AdType.Rewarded && mediatorSettings.ViewMode == ViewMode.HouseAdsOnly)
                            {
                                // The first content for an id creates both the creative list and
                                // the slot, taking Position and Type from that content's mediator
                                // entry. Later contents with the same id only add creatives.
                                if (!adServiceContents.ContainsKey(adContent.AdId))
                                {
                                    adServiceContents.Add(adContent.AdId, new List<Content>());

                                    contentList.Add(new ContentState()
                                    {
                                        adId = adContent.AdId,
                                        Position = mediatorContent.Position,
                                        State = State.None,
                                        Visible = true,
                                        Type = mediatorContent.Type
                                    });
                                }

                                adServiceContents[adContent.AdId].Add(new Content()
                                {
                                    adSprite = adContent.AdSprite,
                                    adId = adContent.AdId,
                                    adLink = adLink,
                                    adContent = mediatorContent,

                                    RewardType = adContent.RewardType,
                                    RewardAmount = adContent.RewardAmount
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns data for one creative, or null when the simulated failure fires or the id has no
        /// creatives. It does not read or change slot state, so it works without Load or Show.
        /// </summary>
        public HouseAdData RequestAd(string adId)
        {
            Debug.Log("HouseAdMediator.RequestAd(" + adId + ")");

            if (mediatorSettings.ViewMode == ViewMode.HouseAdsOnly && Random.Range(0, 100) < FailPercentage)
                return null;

            if (adServiceContents.ContainsKey(adId))
            {
                var contents = adServiceContents[adId];
                // The int overload of Random.Range excludes its upper bound, so with 3 creatives
                // select is 0, 1 or 2, each equally likely.
                int select = Random.Range(0, contents.Count);
                var content = contents[select];
                return new HouseAdData()
                {
                    adId = adId,
                    Sprite = content.adSprite,
                    adLink = content.adLink,
                    RewardType = content.RewardType,
                    RewardAmount = content.RewardAmount
                };
            }

            return null;
        }

        /// <summary>
        /// Releases the wrapper and resets State to None, so the next Load builds a fresh wrapper
        /// with new event hooks. A slot without a wrapper is left untouched, including its State.
        /// </summary>
        public void Destroy(string adId)
        {
            Debug.Log("HouseAdMediator.Destroy(" + adId + ")");

            var content = FindContentWithId(adId);
            if (content != null)
            {
                if (content.AdView != null)
                {
                    switch (content.Type)
                    {
                        case AdType.Banner:
                            (content.AdView as AdMediatorBannerAd).Destroy();
                            break;
                        case AdType.Interstitial:
                        case AdType.Video:
                            (content.AdView as AdMediatorInterstitialAd).Destroy();
                            break;
                        case AdType.Rewarded:
                            (content.AdView as AdMediatorRewardedAd).Destroy();
                            break;
                        case AdType.Native:
                            break;
                    }

                    content.AdView = null;
                    content.State = State.None;
                }
            }
        }

        /// <summary>
        /// Acts on banners only. Visible is cleared even when no wrapper exists yet, so a load that
        /// completes later leaves the banner hidden.
        /// </summary>
        public void Hide(string adId)
        {
            Debug.Log("HouseAdMediator.Hide(" + adId + ")");

            var content = FindContentWithId(adId);
            if (content != null && content.Type == AdType.Banner && content.Visible)
            {
                content.Visible = false;
                if (content.AdView != null)
                {
                    (content.AdView as AdMediatorBannerAd).Hide();
                }
            }
        }

        /// <summary>
        /// Unknown ids give false; otherwise the result follows ContentState.IsLoaded.
        /// </summary>
        public bool IsLoaded(string adId)
        {
            var content = FindContentWithId(adId);
            if (content != null)
            {
                return content.IsLoaded();
            }

            return false;
        }

        public void Load(string adId)
        {
            Debug.Log("HouseAdMediator.Load(" + adId + ")");
            LoadAd(adId);
        }

        /// <summary>
        /// Acts only from None, Failed or Closed; any other State makes the call a no-op, so
        /// repeated Load calls while a load is pending do nothing.
        /// </summary>
        private void LoadAd(string adId)
        {
            Debug.Log("HouseAdMediator.LoadAd(" + adId + ")");
            var content = FindContentWithId(adId);
            if (content != null)
            {
                if (content.State == State.None || content.State == State.Failed || content.State == State.Closed)
                {
                    switch (content.Type)
                    {
                        case AdType.Banner:
                            {
                                // The wrapper and its handler subscriptions are made once and
                                // reused for every later load, so handlers are never attached
                                // twice.
                                if (content.AdView == null)
                                {
                                    var ad = AdMediatorBannerAd.Create(adId, content.Position);
                                    ad.OnAdClicked += Banner_OnAdClicked;
                                    ad.OnAdClosed += Banner_OnAdClosed;
                                    ad.OnAdFailedToLoad += Banner_OnAdFailedToLoad;
                                    ad.OnAdLoaded += Banner_OnAdLoaded;
                                    ad.OnAdOpening += Banner_OnAdOpening;

                                    content.AdView = ad;
                                }

                                // State is set to Load before the request starts, so a result
                                // event raised during the call overwrites it rather than being
                                // overwritten by it.
                                content.State = State.Load;
                                content.LoadAd();
                            }
                            break;
                        case AdType.Interstitial:
                        case AdType.Video:
                            {
                                Debug.Log("HouseAdMediator.LoadAd(" + adId + ") - Interstitial");
                                if (content.AdView == null)
                                {
                                    var ad = new AdMediatorInterstitialAd(adId);
                                    ad.OnAdClicked += Interstitial_OnAdClicked;
                                    ad.OnAdClosed += Interstitial_OnAdClosed;
                                    ad.OnAdFailedToLoad += Interstitial_OnAdFailedToLoad;
                                    ad.OnAdLoaded += Interstitial_OnAdLoaded;
                                    ad.OnAdOpening += Interstitial_OnAdOpening;

                                    content.AdView = ad;
                                }

                                content.State = State.Load;
                                content.LoadAd();
                            }
                            break;
                        case AdType.Rewarded:
                            {
                                Debug.Log("HouseAdMediator.LoadAd(" + adId + ") - Rewarded");

                                if (content.AdView == null)
                                {
                                    var ad = new AdMediatorRewardedAd(adId);
                                    ad.OnAdClicked += Rewarded_OnAdClicked;
                                    ad.OnAdClosed += Rewarded_OnAdClosed;
                                    ad.OnAdFailedToLoad += Rewarded_OnAdFailedToLoad;
                                    ad.OnAdLoaded += Rewarded_OnAdLoaded;
                                    ad.OnAdOpening += Rewarded_OnAdOpening;
                                    ad.OnAdRewarded += Rewarded_OnAdRewarded;
                                    ad.OnAdStarted += Rewarded_OnAdStarted;

                                    content.AdView = ad;
                                }

                                content.State = State.Load;
                                content.LoadAd();
                            }
                            break;
                        // Native has no wrapper, so State moves to Load and stays there; later
                        // Load calls for this slot then do nothing.
                        case AdType.Native:
                            {
                                content.State = State.Load;
                                content.LoadAd();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false on every path. Interstitial, video and rewarded slots show nothing unless
        /// the wrapper exists and reports loaded, and viewId is stored only when a show is actually
        /// requested.
        /// </summary>
        public bool Show(string adId, string viewId)
        {
            Debug.Log("HouseAdMediator.Show(" + adId + ")");

            var content = FindContentWithId(adId);
            if (content != null)
            {
                switch (content.Type)
                {
                    // A hidden banner is made visible again and shown at once if its wrapper
                    // exists. An already visible banner instead triggers LoadAd, which acts only
                    // after None, Failed or Closed.
                    case AdType.Banner:
                        {
                            if (!content.Visible)
                            {
                                content.Visible = true;
                                var ad = content.AdView as AdMediatorBannerAd;
                                if (ad != null)
                                {
                                    content.viewId = viewId;
                                    ad.Show();
                                }
                            }
                            else
                            {
                                LoadAd(adId);
                            }
                        }
                        break;
                    case AdType.Interstitial:
                    case AdType.Video:
                        {
                            var ad = content.AdView as AdMediatorInterstitialAd;
                            if (ad != null)
                            {
                                if (ad.IsLoaded())
                                {
                                    content.viewId = viewId;
                                    ad.Show();
                                }
                            }
                        }
                        break;
                    case AdType.Rewarded:
                        {
                            var ad = content.AdView as AdMediatorRewardedAd;
                            if (ad != null)
                            {
                                if (ad.IsLoaded())
                                {
                                    content.viewId = viewId;
                                    ad.Show();
                                }
                            }
                        }
                        break;
                    case AdType.Native:
                        {
                        }
                        break;
                }
            }

            return false;
        }

        //バナー
        private void Banner_OnAdOpening(object sender, string adId)
        {
            // Unlike the other handlers, this one forwards the adId from the event rather than the
            // slot's own adId.
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(adId, content.viewId);
            }
        }

        private void Banner_OnAdLoaded(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Loaded;
                // sender is this slot's AdView, which LoadAd created as a banner, so the cast
                // yields the same wrapper.
                AdMediatorBannerAd ad = sender as AdMediatorBannerAd;
                // Applies the Visible flag on each load, so Hide and Show calls made before the
                // load completes take effect.
                if (content.Visible)
                {
                    ad.Show();
                }
                else
                {
                    ad.Hide();
                }

                ListenerOnAdLoaded(adId);
            }
        }

        private void Banner_OnAdFailedToLoad(object sender, string adId, string error)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;
                ListenerOnAdFailed(adId, error);
            }
        }

        private void Banner_OnAdClosed(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;
                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }

        private void Banner_OnAdClicked(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }
        }

        //インタースティシャル
        private void Interstitial_OnAdOpening(object sender, string adId)
        {
            Debug.Log("HouseAdMediator.Interstitial_OnAdOpening(" + adId + ")");

            // The interstitial handlers log when the sender is not a known wrapper; the banner and
            // rewarded handlers ignore it silently.
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(content.adId, content.viewId);
            }
            else
            {
                Debug.Log("HouseAdMediator.Interstitial_OnAdOpening(" + adId + ") - content not found");
            }
        }

        private void Interstitial_OnAdLoaded(object sender, string adId)
        {
            Debug.Log("HouseAdMediator.Interstitial_OnAdLoaded(" + adId + ")");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Loaded;
                ListenerOnAdLoaded(content.adId);
            }
            else
            {
                Debug.Log("HouseAdMediator.Interstitial_OnAdLoaded(" + adId + ") - content not found");
            }
        }

        private void Interstitial_OnAdClicked(object sender, string adId)
        {
            Debug.Log("HouseAdMediator.Interstitial_OnAdClicked(" + adId + ")");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }
            else
            {
                Debug.Log("HouseAdMediator.Interstitial_OnAdClicked(" + adId + ") - content not found");
            }
        }

        private void Interstitial_OnAdFailedToLoad(object sender, string adId, string error)
        {
            Debug.Log("HouseAdMediator.Interstitial_OnAdFailedToLoad(" + adId + ") - error: " + error);

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;
                ListenerOnAdFailed(content.adId, error);
            }
            else
            {
                Debug.Log("HouseAdMediator.Interstitial_OnAdFailedToLoad(" + adId + ") - content not found");
            }
        }

        private void Interstitial_OnAdClosed(object sender, string adId)
        {
            Debug.Log("HouseAdMediator.Interstitial_OnAdClosed(" + adId + ")");

            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;
                ListenerOnAdClosed(content.adId, content.viewId);
            }
            else
            {
                Debug.Log("HouseAdMediator.Interstitial_OnAdClosed(" + adId + ") - content not found");
            }
        }

        //リワード
        private void Rewarded_OnAdStarted(object sender, string adId)
        {
            // Started and Opening both set State to Opening but notify different listener methods:
            // OnAdBegan here and OnAdOpening in Rewarded_OnAdOpening.
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdBegan(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// The reward passed on is the one carried by the wrapper event; the RewardType and
        /// RewardAmount stored in Content are not used on this path.
        /// </summary>
        private void Rewarded_OnAdRewarded(object sender, string adId, MediatorReward reward)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Rewarded;
                ListenerOnAdRewarded(content.adId, content.viewId, reward);
            }
        }

        private void Rewarded_OnAdOpening(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;
                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        private void Rewarded_OnAdLoaded(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Loaded;
                ListenerOnAdLoaded(content.adId);
            }
        }

        private void Rewarded_OnAdFailedToLoad(object sender, string adId, string error)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;
                ListenerOnAdFailed(content.adId, error);
            }
        }

        private void Rewarded_OnAdClosed(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;
                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }

        private void Rewarded_OnAdClicked(object sender, string adId)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;
                ListenerOnAdClicked(content.adId);
            }
        }

        //リスナー
        public bool HasListener(IAdMediatorListener listener)
        {
            // Compares by reference; null is never reported as registered.
            if (listener != null)
            {
                foreach (var item in listeners)
                {
                    if (item == listener)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null and duplicates are ignored, so each listener receives each event once.
        /// </summary>
        public void AddListener(IAdMediatorListener listener)
        {
            if (listener != null && !HasListener(listener))
            {
                Debug.Log("HouseAdMediator.AddListener() - listener add: " + listener.ToString());
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Unregistered or null listeners are ignored.
        /// </summary>
        public void DelListener(IAdMediatorListener listener)
        {
            if (listener != null && HasListener(listener))
            {
                Debug.Log("HouseAdMediator.AddListener() - listener del: " + listener.ToString());
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Each dispatcher calls listeners in registration order using foreach. A listener that
        /// calls AddListener or DelListener from inside a callback therefore makes List&lt;T&gt;
        /// throw InvalidOperationException.
        /// </summary>
        private void ListenerOnAdOpening(string adId, string viewId)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdOpening(adId, viewId);
            }
        }

        private void ListenerOnAdBegan(string adId, string viewId)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdBegan(adId, viewId);
            }
        }

        private void ListenerOnAdClicked(string adId)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdClicked(adId);
            }
        }

        private void ListenerOnAdClosed(string adId, string viewId)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdClosed(adId, viewId);
            }
        }

        private void ListenerOnAdEnded(string adId, string viewId)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdEnded(adId, viewId);
            }
        }

        private void ListenerOnAdFailed(string adId, string error)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdFailed(adId, error);
            }
        }

        private void ListenerOnAdLoaded(string adId)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdLoaded(adId);
            }
        }

        private void ListenerOnAdRewarded(string adId, string viewId, MediatorReward reward)
        {
            foreach (var listener in listeners)
            {
                listener.OnAdRewarded(adId, viewId, reward);
            }
        }
    }
}
