/*
 * Plain result holder for string user data keyed by string, plus a version number.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    public class UserDataResult
    {
        public Dictionary<string, string> Data;
        public int Version;
    }
}
