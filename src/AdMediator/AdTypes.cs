/*
 * The ad types, view kinds, modes, interval kinds and stores the mediators share, plus the reward
 * record and the event delegates. AdType is a flag set: each value is its own bit, so types
 * combine with |. For example, Banner | Rewarded is 5, and Mediator.IsAdTypeRemoved tests a stored
 * set with &.
 */
using System;

namespace AdMediator
{
    [Flags]
    public enum AdType
    {
        /// <summary>
        /// None has no bits set, so testing it against any removed set always gives 0, meaning "not
        /// removed".
        /// </summary>
        None = 0,
        Banner = 1,
        Interstitial = 2,
        Rewarded = 4,
        Native = 8,
        Video = 16
    }

    public enum ViewType
    {
        Banner,
        IABBanner,
        Leaderboard,
        MediumRectangle,
        SmartBanner,
        Custom
    }

    public enum ViewMode
    {
        PublishMode,
        TestMode,
        UnitMode,
        AdMobTestUnits,
        HouseAdsOnly
    }

    public enum AdIntervalType
    {
        None,
        Seconds,
        Views
    }

    public enum MediatorStore
    {
        GooglePlay,
        AppleStore,
        Amazon
    }

    public struct BannerSize
    {
        public int Width;
        public int Height;

        public BannerSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class MediatorReward
    {
        public string Type { get; set; }
        public double Amount { get; set; }

        /// <summary>
        /// Gives the amount followed by the type, such as "10 coins" for an Amount of 10 and a Type
        /// of "coins".
        /// </summary>
        public override string ToString()
        {
            return Amount + " " + Type;
        }
    }

    /// <summary>
    /// Each event delegate passes the sender and the ad id; a failure also carries an error text,
    /// and a reward carries the MediatorReward.
    /// </summary>
    public delegate void OnAdFailedToLoad(object sender, string adId, string error);
    public delegate void OnAdLoaded(object sender, string adId);
    public delegate void OnAdClicked(object sender, string adId);
    public delegate void OnAdClosed(object sender, string adId);
    public delegate void OnAdOpening(object sender, string adId);
    public delegate void OnAdRewarded(object sender, string adId, MediatorReward reward);
    public delegate void OnAdStarted(object sender, string adId);
}
