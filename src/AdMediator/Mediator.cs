using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace AdMediator
{
    /// <summary>
    /// The game's front to its ads. It starts the scene's mediators in order of priority, loads
    /// every enabled content that is not removed, shows an ad through the first mediator that has
    /// it loaded, and hands every ad event on to the scene's listeners. Removed ad types persist
    /// across runs and are refused at show time.
    /// </summary>
    public static class Mediator
    {
        private const string RemovedKey = "AdMediator.Removed";
        private const float RetryTime = 30;

        private static IAdMediator[] mediators = new IAdMediator[0];

        public static event Action<string, string, MediatorReward> OnAdRewarded;

        private static MediatorSettings Settings
        {
            get { return MediatorSelector.Selector.Settings; }
        }

        public static AdType AdsRemoved
        {
            get { return (AdType)PlayerPrefs.GetInt(RemovedKey, 0); }
        }

        public static bool IsAdTypeRemoved(AdType type)
        {
            return (AdsRemoved & type) != 0;
        }

        public static void Init()
        {
            mediators = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<IAdMediator>()
                .Where(m => m.IsSupportedPlatform()).OrderBy(m => m.Priority).ToArray();
            foreach (IAdMediator mediator in mediators)
            {
                mediator.Init();
                mediator.AddListener(new Listener(mediator));
            }
            foreach (IAdMediatorListener gameListener in Listeners())
            {
                gameListener.OnInitialized();
            }
            foreach (AdContent content in Settings.Contents)
            {
                if (content.Enabled && !IsAdTypeRemoved(content.Type))
                {
                    if (content.InitiallyHidden)
                        Hide(content.Id);
                    Load(content);
                }
            }
        }

        private static IAdMediatorListener[] Listeners()
        {
            return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<IAdMediatorListener>().ToArray();
        }

        private static void Load(AdContent content)
        {
            foreach (IAdMediator mediator in mediators)
            {
                if (mediator.IsSupportAdType(content.Type))
                    mediator.Load(content.Id);
            }
        }

        /// <summary>
        /// Shows the ad through the first mediator that has it loaded; false when its type is
        /// removed or none has it.
        /// </summary>
        public static bool Show(string adId, string viewId = null)
        {
            AdContent content = Settings.GetContent(adId);
            if (content == null || IsAdTypeRemoved(content.Type))
                return false;
            foreach (IAdMediator mediator in mediators)
            {
                if (mediator.IsSupportAdType(content.Type) && mediator.IsLoaded(adId))
                {
                    mediator.Show(adId, viewId);
                    return true;
                }
            }
            return false;
        }

        public static void Hide(string adId)
        {
            foreach (IAdMediator mediator in mediators)
            {
                mediator.Hide(adId);
            }
        }

        public static bool IsLoaded(string adId)
        {
            AdContent content = Settings.GetContent(adId);
            return content != null && !IsAdTypeRemoved(content.Type) && mediators.Any(m => m.IsLoaded(adId));
        }

        /// <summary>
        /// Removes the ad types for good: their ads showing now are hidden and dropped.
        /// </summary>
        public static void RemoveAdType(AdType types)
        {
            PlayerPrefs.SetInt(RemovedKey, (int)(AdsRemoved | types));
            foreach (AdContent content in Settings.Contents)
            {
                if (IsAdTypeRemoved(content.Type))
                {
                    foreach (IAdMediator mediator in mediators)
                    {
                        mediator.Hide(content.Id);
                        mediator.Destroy(content.Id);
                    }
                }
            }
        }

        public static void OpenStore(string appId)
        {
            switch (Settings.Store)
            {
                case MediatorStore.AppleStore:
                    Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appId);
                    break;
                case MediatorStore.Amazon:
                    Application.OpenURL("amzn://apps/android?p=" + appId);
                    break;
                default:
                    Application.OpenURL("market://details?id=" + appId);
                    break;
            }
        }

        public static void OpenDeveloperPage(string url)
        {
            Application.OpenURL(url);
        }

        private static void Rewarded(string adId, string viewId, MediatorReward reward)
        {
            if (OnAdRewarded != null)
                OnAdRewarded(adId, viewId, reward);
        }

        private static IEnumerator LoadLater(AdContent content)
        {
            yield return new WaitForSeconds(RetryTime);
            Load(content);
        }

        /// <summary>
        /// Hears one mediator: loads again after a close, or a while after a failure, when the
        /// content asks for it, and hands each event on to the scene's listeners.
        /// </summary>
        private class Listener : IAdMediatorListener
        {
            private readonly IAdMediator mediator;

            public Listener(IAdMediator mediator)
            {
                this.mediator = mediator;
            }

            public void OnInitialized()
            {
            }

            private static void Reload(string adId, bool later)
            {
                AdContent content = Settings.GetContent(adId);
                if (content != null && content.AutoLoadNextAd && !IsAdTypeRemoved(content.Type))
                {
                    if (later)
                        CoroutineCreator.MakeCoroutine(LoadLater(content));
                    else
                        Load(content);
                }
            }

            public void OnAdOpening(string adId, string viewId)
            {
                foreach (IAdMediatorListener l in Listeners()) l.OnAdOpening(adId, viewId);
            }

            public void OnAdBegan(string adId, string viewId)
            {
                foreach (IAdMediatorListener l in Listeners()) l.OnAdBegan(adId, viewId);
            }

            public void OnAdClicked(string adId)
            {
                foreach (IAdMediatorListener l in Listeners()) l.OnAdClicked(adId);
            }

            public void OnAdClosed(string adId, string viewId)
            {
                foreach (IAdMediatorListener l in Listeners()) l.OnAdClosed(adId, viewId);
                Reload(adId, false);
            }

            public void OnAdEnded(string adId, string viewId)
            {
                foreach (IAdMediatorListener l in Listeners()) l.OnAdEnded(adId, viewId);
            }

            /// <summary>
            /// A banner that failed to load is dropped, so that it no longer counts as loaded and
            /// Show picks the next mediator's banner.
            /// </summary>
            public void OnAdFailed(string adId, string error)
            {
                AdContent content = Settings.GetContent(adId);
                if (content != null && content.Type == AdType.Banner)
                    mediator.Destroy(adId);
                foreach (IAdMediatorListener l in Listeners()) l.OnAdFailed(adId, error);
                Reload(adId, true);
            }

            /// <summary>
            /// One banner shows: a mediator's banner loaded after one of higher priority is hidden.
            /// </summary>
            public void OnAdLoaded(string adId)
            {
                AdContent content = Settings.GetContent(adId);
                if (content != null && content.Type == AdType.Banner)
                {
                    bool showing = false;
                    foreach (IAdMediator mediator in mediators.Where(m => m.IsLoaded(adId)))
                    {
                        if (showing)
                            mediator.Hide(adId);
                        showing = true;
                    }
                }
                foreach (IAdMediatorListener l in Listeners()) l.OnAdLoaded(adId);
            }

            public void OnAdRewarded(string adId, string viewId, MediatorReward reward)
            {
                Rewarded(adId, viewId, reward);
                foreach (IAdMediatorListener l in Listeners()) l.OnAdRewarded(adId, viewId, reward);
            }
        }
    }
}
