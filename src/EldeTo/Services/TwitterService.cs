/*
 * Provides a Twitter entry for the social service interface that can be initialized and registered
 * but never logs anyone in. IsLoggedIn and Authenticating are hard-wired to false, Login and
 * Logout do nothing, and no profile is ever assigned. Invite, Share and Rename answer only through
 * the error callback.
 */
using System;
using System.Collections.Generic;
using EldeTo.Social;
using UnityEngine;

namespace EldeTo.Services {
    public class TwitterService : MonoBehaviour, ISocialService {
        public const string Name = "TwitterService";

        bool isReady = false;
        bool isInitialized = false;

        UserProfile currentProfile = null;

        /// <summary>
        /// currentProfile is never assigned here, so this returns false for every profile.
        /// </summary>
        public bool IsUserLoggedIn(IUserProfile profile) {
            return profile != null && currentProfile == profile;
        }

        public bool IsLoggedIn {
            get { return false; }
        }

        public bool IsReady {
            get { return isReady; }
        }

        public bool IsInitialized {
            get { return isInitialized; }
        }

        public IUserProfile Profile {
            get { return currentProfile; }
        }

        public bool Authenticating {
            get { return false; }
        }

        public string ServiceName {
            get { return Name; }
        }

        /// <summary>
        /// Only the first call sets the flag and notifies the social registry; isReady stays false.
        /// </summary>
        public void Initialize(Type type, Dictionary<string, string> setup = null) {
            if (!isInitialized) {
                isInitialized = true;
                BaseService<ISocialService>.CallInitializeSucceeded (this);
            }
        }

        /// <summary>
        /// Neither callback is called, so a caller waiting for a login result gets no answer.
        /// </summary>
        public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback) {
            // not implemented
        }

        public void Logout() {
            // not implemented
        }

        /// <summary>
        /// Reports UnknownError with a "Feature not supported." message; resultCallback is never
        /// invoked.
        /// </summary>
        public void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback) {
            if (errorCallback != null)
                errorCallback (new ServiceError () { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
        }

        public void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback) {
            if (errorCallback != null)
                errorCallback (new ServiceError () { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
        }

        public void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback) {
            if (errorCallback != null)
                errorCallback (new ServiceError () { ErrorCode = ServiceErrorCode.UnknownError, ErrorMessage = "Not supported feature." });
        }
    }
}
