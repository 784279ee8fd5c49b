/*
 * Declares a versioned string-to-string user data result and an empty user data service facade.
 */
using System.Collections.Generic;

namespace EldeTo.UserData
{
    public class UserDataResult
    {
        public int Version;
        public Dictionary<string, string> Data;
    }

    public class UserDataService : BaseService<IUserDataService>
    {

    }
}
