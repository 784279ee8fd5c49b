/*
 * Event arguments that carry a single settable Message string.
 */
namespace GoogleMobileAds.Api
{
    using System;

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdFailedToLoadEventArgs() : base() { }

        public string Message { get; set; }
    }
}
