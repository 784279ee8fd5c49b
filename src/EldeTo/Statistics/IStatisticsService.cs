/*
 * Declares a statistics service that has only the IBaseService members.
 */
namespace EldeTo.Statistics
{
    public interface IStatisticsService : IBaseService
    {
    }
}
