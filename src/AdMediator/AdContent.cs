using System;

namespace AdMediator
{
    /// <summary>
    /// An AdContent item represents a single placement in your app, and how it will be loaded.
    /// HouseAd versions replace the unit ids with ad and image links to your external url, but 
    /// are otherwise treated as an Admob Ad.
    /// </summary>
    [Serializable]
    public class AdContent
    {
        /// <summary>
        /// HouseAd ids use:
        /// XXXXXXXXXXXXXXXX~YYYYYYYYY
        /// where X is the counter, and Y is optionally used to return more than one ad
        /// </summary>
        public string Id = string.Empty;

        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public string UnitId = string.Empty;

        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public string TestUnitId = string.Empty;

        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public AdType Type = AdType.Banner;

        /// <summary>
        /// Informational in Admob - Use Backup Sprite for HouseAd
        /// </summary>
        public GoogleMobileAds.Api.AdPosition Position;
        
        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public AdIntervalType IntervalType;

        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public int Interval;
        
        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public bool ViewOnIntervalStart;
        
        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public ViewType ViewType;
        
        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public int AdSizeWidth;
        
        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public int AdSizeHeight;
        
        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public bool AutoLoadNextAd;

        /// <summary>
        /// Pass through to Admob
        /// </summary>
        public bool InitiallyHidden;

        /// <summary>
        /// Debug
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Position is an enum, so ToString gives its name. Id, UnitId and the other fields are
            // never null by default, but a serializer or caller may still assign null; string
            // concatenation then prints an empty segment instead of throwing.
            return "AdContent Id: " + Id + " UnitId: " + UnitId + " Enabled: " + Enabled + " Type: " + Type.ToString() + " Position: " + Position.ToString();
        }
    }
}
