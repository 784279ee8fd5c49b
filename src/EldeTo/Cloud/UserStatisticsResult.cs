/*
 * Plain result holder for integer user statistics keyed by string.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    public class UserStatisticsResult
    {
        public Dictionary<string, int> UserStatistics;
    }
}
