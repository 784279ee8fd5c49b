namespace AdMediator
{
    /// <summary>
    /// An ad network behind the Mediator front.
    /// </summary>
    public interface IAdMediator
    {
        int Priority { get; }
        bool IsSupportAdType(AdType type);
        void Init();
        void SetVolume(float volume);
        void SetMuted(bool muted);
        bool IsSupportedPlatform();
        void Hide(string adId);
        void Load(string adId);
        bool Show(string adId, string viewId);
        bool IsLoaded(string adId);
        void Destroy(string adId);
        void AddListener(IAdMediatorListener listener);
    }

    /// <summary>
    /// Hears what the ads do, by ad id and view id.
    /// </summary>
    public interface IAdMediatorListener
    {
        void OnInitialized();
        void OnAdOpening(string adId, string viewId);
        void OnAdBegan(string adId, string viewId);
        void OnAdClicked(string adId);
        void OnAdClosed(string adId, string viewId);
        void OnAdEnded(string adId, string viewId);
        void OnAdFailed(string adId, string error);
        void OnAdLoaded(string adId);
        void OnAdRewarded(string adId, string viewId, MediatorReward reward);
    }
}
