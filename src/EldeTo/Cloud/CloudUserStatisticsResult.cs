/*
 * Plain result holder pairing a user id with integer statistics keyed by string.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    public class CloudUserStatisticsResult
    {
        public string UserId { get; set; }
        public Dictionary<string, int> UserStatistics;
    }
}
