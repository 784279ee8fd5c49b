/*
 * Declares a social service: login plus renaming, and invites and shares whose content comes as a
 * string dictionary. Each of these answers through a result callback or an error callback.
 */
using System;
using System.Collections.Generic;

namespace EldeTo.Social
{
    public interface ISocialService : IBaseService, ILoginService
    {
        void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback);
        void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback);
        void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback);
    }

    public delegate void ProfileUpdated(UserProfile profile);
}
