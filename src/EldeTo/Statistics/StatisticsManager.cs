/*
 * Declares a result that maps statistic names to integers, and an empty statistics service facade.
 */
using System.Collections.Generic;

namespace EldeTo.Statistics
{
    public class UserStatisticsResult
    {
        public Dictionary<string, int> UserStatistics;
    }

    public class StatisticsService : BaseService<IStatisticsService>
    {

    }
}
