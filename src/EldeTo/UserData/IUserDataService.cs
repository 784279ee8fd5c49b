/*
 * Declares a user data service that has only the IBaseService members.
 */
namespace EldeTo.UserData
{
    public interface IUserDataService : IBaseService
    {
    }
}
