/*
 * Local gamer service that simulates a login without a backend, controlled by inspector flags.
 * Initialize marks it initialized and ready once and reports success to GamerService. Login either
 * answers at once, building and saving a profile for the configured user when LoginSuccess is set
 * or falling back to the last saved user when it is not, or, with LoginResponse off, keeps the
 * callbacks so Update can fall back to the last user after AuthenticationTimedOut seconds. A
 * loaded profile is given the UserImage sprite and announced through SocialService. Leaderboard
 * and achievement calls only log and report success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EldeTo;
using EldeTo.Gamer;
using EldeTo.Social;

namespace EldeTo.Services
{
    public class LocalGamerService : MonoBehaviour, IGamerService
    {
        /// <summary>
        /// Service name
        /// </summary>
        public const string Name = "LocalGamerService";
		/// <summary>
		/// When set, each login assigns this sprite to the profile.
		/// </summary>
		public Sprite UserImage;
        // Base Service implementation
        private bool isReady = false;
        private bool isInitialized = false;
        
		// Login attributes
        private bool mAuthenticating = false;
        /// <summary>
        /// Seconds spent waiting on a pending login, added to in Update and reset to 0 by each new
        /// Login.
        /// </summary>
        private float mLoginTime = 0;
        private Action<LoginResult> mResultCallback;
        private Action<ServiceError> mErrorCallback;

        /// <summary>
        /// Current User profile when successfully logged in.
        /// </summary>
        private UserProfile currentProfile = null;

        [Header("Debug properties")]
        public bool LoginSuccess = true;
        [Tooltip("Testing that gamer service not response at all")]
        public bool LoginResponse = true;
        [Header("Login properties")]
        [Tooltip("How long waited before timed out login process")]
        public int AuthenticationTimedOut = 15; // In seconds

        [Header("Player properties")]
        public string UserName = "PlayerName"; // Local Auto user name
        public string UserId = "LG_00001"; // Local Auto user id

        /// <summary>
        /// The play statistics below always report 0 here.
        /// </summary>
        public int DaysPlayed
        {
            get { return 0; }
        }
        public int TimePlayed
        {
            get { return 0; }
        }
        public int GameStarts
        {
            get { return 0; }
        }

        // IBaseService implementation
        public string ServiceName { get { return Name; } }
        public bool IsReady { get { return isReady; } }
        public bool IsInitialized { get { return isInitialized; } }
        /// <summary>
        /// Reference comparison, so a different profile object with the same id does not count.
        /// </summary>
        public bool IsUserLoggedIn(IUserProfile profile)
        {
            return (profile != null) && (currentProfile == profile);
        }

        // ILoginService implementation
        public bool IsLoggedIn
        {
            // True whenever a profile is held; Logout clears it again.
            get { return currentProfile == null ? false : true; }
        }
        public bool Authenticating
        {
            get { return mAuthenticating; }
        }
        public IUserProfile Profile
        {
            get { return currentProfile; }
        }

        public void Initialize(Type type, Dictionary<string, string> setup = null)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                isReady = true;
                // Now success
                GamerService.CallInitializeSucceeded(this);
            }
        }
        public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // A Login made while one is pending gets LoginProcessNotFinished, and the stored
            // callbacks stay in place.
            if (mAuthenticating)
            {
                Debug.Log("LocalGamerService.Login() - Currently authenticating!");
                if (errorCallback != null)
                    errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.LoginProcessNotFinished, ErrorMessage = "Authentication is not finished yet!." });
            }
            else if (IsLoggedIn)
            {
                // An existing session is reused; with no result callback this branch does nothing
                // at all, not even the image reload.
                if (resultCallback != null)
				{
					LoadUserImage();
                    resultCallback(new LoginResult { Profile = currentProfile });
				}
            }
            else
            {
                // The callbacks are kept for Update. With LoginResponse false nothing answers now;
                // Update falls back to the last user after AuthenticationTimedOut, e.g. on the
                // first frame past 15 s. The timeout counts only while a result callback is
                // given.
                mAuthenticating = true;
                mLoginTime = 0;
                mResultCallback = resultCallback;
                mErrorCallback = errorCallback;
                // To test that login not response
                if (LoginResponse)
                {
                    // In the immediate path the flag is cleared before any callback runs, so
                    // Update never sees this login as pending.
                    mAuthenticating = false;
                    if (LoginSuccess)
                    {
                        // Login success
                        currentProfile = UserProfile.Get(UserId);
                        currentProfile.ServiceName = Name;
                        currentProfile.UserName = UserName;
						currentProfile.Name = UserName;
                        currentProfile.UserId = UserId;
                        currentProfile.Save();
                        UserProfile.SetUserId(ServiceName, UserId);
						LoadUserImage();
                        resultCallback(new LoginResult { Profile = currentProfile });
                    }
                    else
                    {
                        // Login last user
                        LoginLastUser(resultCallback, errorCallback);
                    }
                    // Clearing the stored callbacks keeps Update from answering this login a
                    // second time.
                    mResultCallback = null;
                    mErrorCallback = null;
                }
            }
        }

        private void LoginLastUser(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Login last user
            var lastUser = UserProfile.GetUserProfile(ServiceName);
            // With no saved user only the error callback answers, with ServiceNotReady, and only
            // if one was given.
            if (lastUser != null)
            {
                currentProfile = UserProfile.Get(lastUser.UserId);
				LoadUserImage();
				resultCallback(new LoginResult { Profile = currentProfile });
            }
            else if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Login failed for testing purpose." });
            }
        }

        private void LoadUserImage()
        {
			// Both a profile and a sprite are needed; otherwise the profile is left as it is and
			// no update is announced.
			if (currentProfile != null && UserImage != null)
			{
                currentProfile.UserSprite = UserImage;
				SocialService.CallProfileUpdated(currentProfile);
			}
        }

        public void Logout()
        {
            // Only the in-memory reference is dropped, so IsLoggedIn turns false.
            currentProfile = null;
        }
        private void Update()
        {
            if (mAuthenticating && mResultCallback != null)
            {
                // This is frame time, so at 60 fps (about 0.0167 s a frame) a 15 s limit is passed
                // after roughly 900 frames.
                mLoginTime += Time.deltaTime;
                // To test that login not response
                if (mLoginTime > AuthenticationTimedOut)
                {
                    // The pending state is cleared before the fallback, so the service accepts a
                    // new Login.
                    mAuthenticating = false;
                    // Login last user
                    LoginLastUser(mResultCallback, mErrorCallback);
                    mResultCallback = null;
                    mErrorCallback = null;
                }
            }
        }

        // ILeaderboardService implementation

        public void OpenAchievementUI()
        {
            Debug.Log("LocalGamerService.OpenAchievementUI()");
        }
        public void OpenLeaderboardUI()
        {
            Debug.Log("LocalGamerService.OpenLeaderboardUI()");
        }
        public void PlayGame()
        {
        }
        public void ReportProgress(string achievementId, float value, Action<bool> callback)
        {
            Debug.Log("LocalGamerService.ReportProgress() + achievementId: " + achievementId + " value: " + value);
            // Progress is only logged, and any callback is told it succeeded.
            if (callback != null)
                callback(true);
        }
        public void ReportScore(string LeaderboardId, double score, Action<bool> callback)
        {
            Debug.Log("LocalGamerService.ReportProgress() + leaderboardId: " + LeaderboardId + " score: " + score);
            // Scores are only logged, and any callback is told it succeeded.
            if (callback != null)
                callback(true);
        }
        public void StopGame()
        {
        }
		public void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
		{
			// Requires a current profile; the new name is saved on it and then passed back through
			// the callback.
			currentProfile.Name = name;
			currentProfile.Save();
			if (resultCallback != null)
				resultCallback(name);
		}
    }
}
