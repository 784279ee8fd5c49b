/*
 * Social service that needs no outside backend. Initialize marks it initialized once and reports
 * success to SocialService. Login opens the GSLoginPanel with title, sign-up, forgotten-email,
 * info and close fields, pointed back at this service, so the panel carries on the login from
 * there. Invite, Share and Rename only report an unsupported-feature error, and Logout only logs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EldeTo;
using EldeTo.Social;

namespace EldeTo.Services
{
	public class LocalAutoService: MonoBehaviour, ISocialService
	{
		public const string Name = "LocalAutoService";
		private UserProfile currentProfile = null;
		private bool isReady = false;
		private bool isInitialized = false;
		private bool isLoggedIn = false;
		public IUserProfile Profile
		{
			get { return currentProfile; }
		}

		public string ServiceName
		{
			get { return Name; }
		}

		public bool IsReady
		{
			get { return isReady; }
		}
        public bool IsInitialized
		{
			get { return isInitialized; }
		}
        public bool IsUserLoggedIn(IUserProfile profile)
        {
            // Compares references, so only this exact profile object counts, and a null profile is
            // never logged in.
            return (profile != null && currentProfile == profile);
        }
        public bool IsLoggedIn
		{
			get { return isLoggedIn; }
		}

		public bool Authenticating
		{
			// Always false, because no login is waited on inside this class.
			get { return false; }
		}

		public void Initialize(Type type, Dictionary<string, string> setup = null)
		{
			Debug.Log("LocalAutoService.Initialize() - type: " + type);
			// Repeated calls do nothing, so success is reported only once.
			if (!isInitialized)
			{
				isInitialized = true;
				// Now success
				SocialService.CallInitializeSucceeded(this);
			}
		}

		public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			Debug.Log("LocalAutoService.Login()");
            // The flags are combined bitwise to choose which parts of the panel are shown.
            GSLoginPanel.Fields = GSLoginPanelFields.Title | GSLoginPanelFields.SignUp | GSLoginPanelFields.ForgetEmail | GSLoginPanelFields.Info | GSLoginPanelFields.Close;
            GSLoginPanel.SocialService = this;
            GSLoginPanel.Show();
		}

		public void Logout()
		{
			Debug.Log("LocalAutoService.Logout() - empty");
		}

		public void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
			// Without an error callback the request ends without any reply.
			if (errorCallback != null)
				errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
		}

		public void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
		}

		public void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.UnknownError, ErrorMessage = "Feature not supported." });
		}
	}
}
