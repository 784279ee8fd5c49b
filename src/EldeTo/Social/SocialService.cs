/*
 * Static facade over the social service currently selected in the base class's Current. Each
 * property and method forwards to Current when one is set. Without one, the properties return
 * "None", false or null, and Login, Rename, Invite and Share report a ServiceNotAvailable error
 * through errorCallback. If errorCallback is also null, those calls do nothing at all. Logout is
 * simply skipped when no service is set. Profile-change notifications reach subscribers through
 * the static ProfileUpdated event, which other code in the same assembly raises through
 * CallProfileUpdated.
 */
using System;
using System.Security.AccessControl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace EldeTo.Social
{
    public class SocialService : BaseService<ISocialService>
    {
        /// <summary>
        ///  Get/Sets service name
        /// </summary>
        public static string ServiceName
        {
            // "None" is returned instead of null, so callers can show or log the name without
            // checking for a missing service.
            get { return (Current != null) ? Current.ServiceName : "None"; }
        }

        /// <summary>
        /// Gets login status
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return (Current != null) ? Current.IsLoggedIn : false; }
        }

        /// <summary>
        /// Gets/Sets whether authenticating process is in progress
        /// </summary>
        public static bool Authenticating
        {
            get { return (Current != null) ? Current.Authenticating : false; }
        }

        /// <summary>
        /// Login to service
        /// </summary>
        /// <param name="resultCallback"></param>
        /// <param name="errorCallback"></param>
        public static void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                // Both callbacks are passed straight through, so when and how often they run is up
                // to the selected service.
                Current.Login(resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                // The error is delivered synchronously inside this call, before Login returns.
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Service not selected." });
            }
        }

        /// <summary>
        /// Rename player
        /// </summary>
        public static void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                Current.Rename(name, resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Service not selected." });
            }
        }

        /// <summary>
        /// Logout from service
        /// </summary>
        public static void Logout()
        {
            if (Current != null)
            {
                Current.Logout();
            }
        }

        /// <summary>
        /// Gets user profile
        /// </summary>
        public static IUserProfile Profile
        {
            get { return (Current != null) ? Current.Profile : null; }
        }

        /// <summary>
        /// Gets user id
        /// </summary>
        public static string UserId
        {
            // Returns null when no service is selected; otherwise the id is read from the
            // service's current profile.
            get { return (Current != null) ? Current.Profile.UserId : null; }
        }

        /// <summary>
        /// Invites another player
        /// </summary>
        /// <param name="data"></param>
        public static void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                Current.Invite(data, resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Service not selected." });
            }
        }

        /// <summary>
        /// Raised after profile updated
        /// </summary>
        public static event ProfileUpdated ProfileUpdated;
        /// <summary>
        /// Internal, so only code in this assembly can raise the event; the null check skips the
        /// call when nobody has subscribed.
        /// </summary>
        internal static void CallProfileUpdated(UserProfile profile)
        {
            if (ProfileUpdated != null)
            {
                ProfileUpdated(profile);
            }
        }

        /// <summary>
        /// Share post
        /// </summary>
        /// <param name="data"></param>
        public static void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                Current.Share(data, resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                // Same failure path as Login: the caller hears about the missing service only if
                // it supplied an error callback.
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Service not selected." });
            }
        }
    }
}
