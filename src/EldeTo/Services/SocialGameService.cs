/*
 * Connects the game to Google Play Games through Unity's Social API, acting both as the social
 * login provider and as the reporter of leaderboard scores and achievement progress. Login
 * activates the Play Games platform, authenticates the local user and fills a saved UserProfile.
 * If that fails, or if the timeout counted in Update runs out, it falls back to the last profile
 * stored for this service. ReportScore and ReportProgress look up their entries in
 * GamerSettings.Settings, convert the values, and send them only while logged in; the callback
 * carries the platform's result or false. PlayGame and StopGame keep play statistics in
 * PlayerPrefs, and StopGame reports them as achievement progress.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using EldeTo.Social;
using EldeTo.Gamer;
using CyveTix.Game.UI;
using CyveTix.Extensions;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

namespace EldeTo.Services {
    using Social = UnityEngine.Social;

    /// <summary>
    /// One MonoBehaviour serves both the ISocialService and IGamerService interfaces, so its Update
    /// drives the login timeout and its OnApplicationPause drives the pause flag for both roles.
    /// </summary>
    public class SocialGameService : MonoBehaviour, ISocialService, IGamerService {
        /// <summary>
        /// AuthenticationTimedOut is in seconds. Update adds Time.deltaTime to mLoginTime and ends
        /// the login once the sum exceeds it, so a value of 15 triggers the fallback just after 15
        /// unpaused seconds.
        /// </summary>
        [Header ("Login properties")]
        [Tooltip ("How long waited before timed out login process")]
        public int AuthenticationTimedOut = 15;
        /// <summary>
        /// Key is the prefix that ConvertToSecuId adds and ConvertToUserId strips; an empty Key
        /// leaves every id unchanged both ways.
        /// </summary>
        public string Key = string.Empty;
        /// <summary>
        /// When false, LoginLastUser skips the saved profile and calls the error callback with
        /// ServiceNotReady.
        /// </summary>
        [Tooltip ("Automatically login with latest gamer profile, when login fails!")]
        public bool UseOfflineUserLogin = true;
        /// <summary>
        /// Chooses whether Login builds the Play Games configuration with saved games enabled.
        /// </summary>
        public bool UseGoogleCloud = false;
        /// <summary>
        /// LoadUserImage falls back to this sprite when the platform image is 76 pixels or smaller
        /// on either side.
        /// </summary>
        [Tooltip ("Use this image as profile image when failed to load valid profile image.")]
        public Sprite UserImage;

        /// <summary>
        /// Assigned only by the first Initialize call; it stays null before that.
        /// </summary>
        public static SocialGameService Instance { get; private set; }

        /// <summary>
        /// Seconds since the current authentication began; Login resets it and Update advances it.
        /// </summary>
        float mLoginTime = 0;
        /// <summary>
        /// Set by OnApplicationPause; while true, the login timeout clock does not advance.
        /// </summary>
        bool mPaused;
        bool isReady = false;
        bool isInitialized = false;
        /// <summary>
        /// True from the start of Authenticate until its callback or the timeout; whichever clears
        /// it first wins, and the other then does nothing.
        /// </summary>
        bool mAuthenticating = false;
        /// <summary>
        /// Ensures the delayed LoadAchievements call is scheduled only once, on the first logged-in
        /// frame; Logout does not reset it.
        /// </summary>
        bool mAchievementLoaded = false;

        /// <summary>
        /// These copies of the callbacks serve only the timeout path in Update, which clears them
        /// after use; the Authenticate lambda uses its captured parameters instead.
        /// </summary>
        Action<LoginResult> mResultCallback;
        Action<ServiceError> mErrorCallback;

        /// <summary>
        /// Non-null means logged in. Login or LoginLastUser sets it, and Logout clears it.
        /// </summary>
        UserProfile currentProfile = null;

        /// <summary>
        /// Reverses ConvertToSecuId; an id that does not start with Key is returned unchanged.
        /// </summary>
        public string ConvertToUserId(string userId) {
            // Only a leading Key is removed: with Key "ab" and id "ab12ab", the result is "12ab".
            return string.IsNullOrEmpty (Key) || !userId.StartsWith (Key) ? userId : userId.Substring (Key.Length);
        }

        /// <summary>
        /// With Key "ab" and id "12", the result is "ab12".
        /// </summary>
        public string ConvertToSecuId(string userId) {
            return string.IsNullOrEmpty (Key) ? userId : Key + userId;
        }

        /// <summary>
        /// Rejects null, empty and the literal "0", so HasLocalUser treats a local user with id "0"
        /// as absent.
        /// </summary>
        private bool IsValidUserId(string userId) {
            if (string.IsNullOrEmpty (userId))
                return false;
            if (string.Equals ("0", userId))
                return false;
            return true;
        }

        /// <summary>
        /// False when Social.localUser is null or its id fails IsValidUserId.
        /// </summary>
        private bool HasLocalUser {
            get { return Social.localUser != null ? IsValidUserId (Social.localUser.id) : false; }
        }

        private bool HasLocalUserAuthenticated {
            get { return HasLocalUser ? Social.localUser.authenticated : false; }
        }

        /// <summary>
        /// Yields "-" whenever there is no valid local user.
        /// </summary>
        private string LocalUserId {
            get { return HasLocalUser ? Social.localUser.id : "-"; }
        }

        /// <summary>
        /// Compares by reference against the current profile, so a different object with the same
        /// id does not match.
        /// </summary>
        public bool IsUserLoggedIn(IUserProfile profile) {
            return profile != null && currentProfile == profile;
        }

        /// <summary>
        /// Also true after the offline fallback in LoginLastUser, so it does not prove the platform
        /// authenticated.
        /// </summary>
        public bool IsLoggedIn {
            get { return currentProfile != null; } 
        }

        public bool IsReady {
            get { return isReady; }
        }

        public bool IsInitialized {
            get { return isInitialized; }
        }

        public bool Authenticating {
            get { return mAuthenticating; }
        }

        public IUserProfile Profile {
            get { return currentProfile; }
        }

        public const string Name = "SocialGameService";

        public string ServiceName {
            get { return Name; }
        }

        /// <summary>
        /// Only the first call has any effect: it sets Instance and the ready flags, then reports
        /// success to both service registries.
        /// </summary>
        public void Initialize(Type type, Dictionary<string, string> setup = null) {
            if (!isInitialized) {
                Instance = this;
                isInitialized = true;
                isReady = true;
                BaseService<ISocialService>.CallInitializeSucceeded (this);
                BaseService<IGamerService>.CallInitializeSucceeded (this);
            }
        }

        /// <summary>
        /// Takes one of three paths: reject while a login is pending, refresh an existing login, or
        /// start a fresh Play Games authentication.
        /// </summary>
        public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback) {
            // A second Login during authentication gets an error and leaves the pending callbacks
            // in place.
            if (mAuthenticating) {
                Debug.Log ("SocialGameService.Login() - Currently authenticating!");
                if (errorCallback != null)
                    errorCallback (new ServiceError () { ErrorCode = ServiceErrorCode.LoginProcessNotFinished,
                        ErrorMessage = "Authentication is not finished yet!." });
            } else if (IsLoggedIn && HasLocalUser) {
                // The profile is refreshed from the local user only when resultCallback is given;
                // without it, this path changes nothing.
                Debug.Log ("SocialGameService.Login() - Already authenticated!");
                if (resultCallback != null) {
                    currentProfile = UserProfile.Get (Social.localUser.id);
                    currentProfile.ServiceName = Name;
                    currentProfile.UserName = Social.localUser.userName;
                    currentProfile.Name = currentProfile.UserName;
                    currentProfile.Save ();
                    UserProfile.SetUserId (ServiceName, currentProfile.UserId);
                    // The avatar arrives later: the coroutine waits for the platform image and
                    // then raises a profile update.
                    StartCoroutine (LoadUserImage ());
                    resultCallback (new LoginResult () { Profile = currentProfile });
                }
            } else {
                // This path is taken when there is no profile or the platform has no valid local
                // user.
                Debug.Log ("SocialGameService.Loging() - system: Google Play Games");

                PlayGamesPlatform.DebugLogEnabled = true;
                if (UseGoogleCloud) {
                    PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ()
.EnableSavedGames ()
                      .Build ();
                    PlayGamesPlatform.InitializeInstance (config);
                } else {
                    PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ().Build ();
                    PlayGamesPlatform.InitializeInstance (config);
                }

                // Activate makes Play Games the Social.Active platform, so the Social.localUser
                // calls below go through it.
                PlayGamesPlatform.Activate ();
                Debug.Log ("SocialGameService.Login() - Authenticate player");
                // This state must be set before Authenticate, so that Update can start counting
                // toward the timeout.
                mAuthenticating = true;
                mLoginTime = 0;
                mResultCallback = resultCallback;
                mErrorCallback = errorCallback;
                Social.localUser.Authenticate ((bool success, string error) => {
                    // If the timeout already ended this login, a late platform answer is ignored.
                    if (mAuthenticating) {
                        mAuthenticating = false;
                        // Either the success flag or the local user's authenticated state counts
                        // as a successful login.
                        if (success || Social.localUser.authenticated) {
                            Debug.Log ("SocialGameService.Login() - Succesfully authenticated!");
                            Debug.Log ("SocialGameService.Login() - Name: " + Social.localUser.userName);
                            Debug.Log ("SocialGameService.Login() - Id: " + Social.localUser.id);
                            // Storing the service-to-user mapping here is what lets LoginLastUser
                            // find this profile on a later failed login.
                            currentProfile = UserProfile.Get (Social.localUser.id);
                            currentProfile.ServiceName = Name;
                            currentProfile.UserName = Social.localUser.userName;
                            currentProfile.Name = currentProfile.UserName;
                            currentProfile.Save ();
                            UserProfile.SetUserId (ServiceName, currentProfile.UserId);
                            StartCoroutine (LoadUserImage ());
                            if (resultCallback != null)
                                resultCallback (new LoginResult () { Profile = currentProfile });
                        } else {
                            Debug.Log ("SocialGameService.Login() - failed for reason: " + (error != null ? error : "Unknown"));
                            // Failure is not reported directly; the saved last user may still log
                            // in offline.
                            LoginLastUser (resultCallback, errorCallback);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Makes no platform call: it reuses the profile recorded for this service by SetUserId and
        /// reloads its cached image from disk.
        /// </summary>
        void LoginLastUser(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback) {
            var profile = UserProfile.GetUserProfile (ServiceName);
            if (profile != null && UseOfflineUserLogin) {                
                currentProfile = UserProfile.Get (profile.UserId);
                LoadProfileImage (currentProfile);
                if (resultCallback != null)
                    resultCallback (new LoginResult () { Profile = currentProfile });
            } else {
                if (errorCallback != null)
                    errorCallback (new ServiceError () {
                        ErrorCode = ServiceErrorCode.ServiceNotReady,
                        ErrorMessage = "User login failed."
                    });
            }
        }

        /// <summary>
        /// Each user has one PNG in persistentDataPath; the id passes through Encode before it
        /// becomes part of the file name.
        /// </summary>
        string GetImagePath(string userId) {
            var id = userId.Encode ();
            return Path.Combine (Application.persistentDataPath, "UserImage" + id + ".png");
        }

        /// <summary>
        /// Does nothing when the profile has no sprite; otherwise it overwrites the user's cached
        /// PNG.
        /// </summary>
        void SaveProfileImage(UserProfile profile) {
            if (profile.UserSprite != null) {
                Sprite userSprite = profile.UserSprite;
                File.WriteAllBytes (GetImagePath (profile.UserId), userSprite.texture.EncodeToPNG ());
            }
        }

        /// <summary>
        /// The 1x1 texture is a placeholder, and LoadImage resizes it to the stored image; the
        /// sprite's pivot is its centre.
        /// </summary>
        void LoadProfileImage(UserProfile profile) {
            if (File.Exists (GetImagePath (profile.UserId))) {
                Texture2D texture = new Texture2D (1, 1);
                texture.LoadImage (File.ReadAllBytes (GetImagePath (profile.UserId)));
                profile.UserSprite = Sprite.Create (texture, new Rect (0, 0, texture.width,
                    texture.height), new Vector2 (0.5f, 0.5f));
            }
        }

        /// <summary>
        /// Both sides must be larger than 76, so 77x77 passes and 76x76 or 200x76 does not.
        /// </summary>
        bool IsImageValid(Texture2D image) {
            if (image == null || image.width <= 76 || image.height <= 76)
                return false;
            return true;
        }

        /// <summary>
        /// Polls once per frame until the platform supplies an image; there is no time limit on the
        /// wait.
        /// </summary>
        private IEnumerator LoadUserImage() {
            while (Social.localUser.image == null) {
                yield return null;
            }

            if (currentProfile != null) {
                var img = Social.localUser.image;
                if (IsImageValid (img)) {
                    // An empty Vector2 puts the pivot at the bottom-left corner, unlike the
                    // centred pivot in LoadProfileImage.
                    currentProfile.UserSprite = Sprite.Create (Social.localUser.image, new Rect (0, 0, img.width, img.height), new Vector2 ());
                    SaveProfileImage (currentProfile);
                } else {
                    currentProfile.UserSprite = UserImage;
                }
                // Listeners are told in both branches, whether the platform image or the UserImage
                // fallback was used.
                SocialService.CallProfileUpdated (currentProfile);
            } else {
                Debug.Log ("SocialGameService socialProfile not found");
            }
            yield break;
        }

        public void Logout() {
            // Social.Active is the Play Games platform only once Login has activated it.
            var platform = Social.Active as PlayGamesPlatform;
            if (platform != null)
                platform.SignOut ();
            // The profile is cleared even when Play Games is not active, so IsLoggedIn turns false
            // either way.
            currentProfile = null;
        }

        /// <summary>
        /// Answers only through errorCallback; resultCallback is never invoked.
        /// </summary>
        public void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback) {
            if (errorCallback != null)
                errorCallback (new ServiceError () { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
        }

        /// <summary>
        /// Like Invite, it only reports an unsupported-feature error.
        /// </summary>
        public void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback) {
            if (errorCallback != null)
                errorCallback (new ServiceError () { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
        }

        /// <summary>
        /// Scales by 10 to the power of decimals and rounds, so decimals 1 turns 3.7 into 37.
        /// Decimals 0, or any value outside 0 to 4, truncates toward zero, so 3.7 becomes 3.
        /// </summary>
        private long FloatToLong(int decimals, float value) {
            switch (decimals) {
                case 0:
                    return (long)value;
                case 1:
                    return (long)Mathf.Round (value * 10.0f);
                case 2:
                    return (long)Mathf.Round (value * 100.0f);
                case 3:
                    return (long)Mathf.Round (value * 1000.0f);
                case 4:
                    return (long)Mathf.Round (value * 10000.0f);
                default:
                    break;
            }
            return (long)value;
        }

        /// <summary>
        /// Reports a leaderboard score after the settings lookups, clamping, decimal conversion and
        /// the better-score check; callback receives the platform result, or false on any other
        /// path.
        /// </summary>
        public void ReportScore(string id, double score, Action<bool> callback = null) {

            Debug.Log ("SocialGameService.ReportScore(" + id + ") - Score: " + score);

            bool sendScore = true;

            if (GamerSettings.Settings != null) {
                var lb = GamerSettings.Settings.GetLeaderboard (id);
                if (lb != null) {
                    if (lb.Clamp) {
                        // Clamping goes through float, so the double score loses precision before
                        // the range check.
                        score = Mathf.Clamp ((float)score, lb.MinValue, lb.MaxValue);
                    }

                    var data = lb.GetServiceData (GamerSettings.Settings.ActiveService);
                    if (data != null && !string.IsNullOrEmpty (data.Id)) {
                        // The value sent is the scaled long, not the score itself.
                        var value = FloatToLong (lb.Decimals, (float)score);

                        // With Better, the score is compared against an int stored under lb.Id (0
                        // when absent). For a stored 500 under HighToLow, 500 and 620 are sent and
                        // 499 is not; any other sort order leaves sendScore true.
                        if (lb.Submit == ScoreSubmit.Better) {
                            var lastScore = PlayerPrefs.GetInt(lb.Id, 0);
                            switch (lb.SortOrder) 
                            {
                                case ScoreSortOrder.HighToLow:
                                    sendScore = value >= lastScore;
                                    break;
                                case ScoreSortOrder.LowToHigh:
                                    sendScore = value <= lastScore;
                                    break;
                            }
                        }

                        if (GamerSettings.Settings.ShowNotifications) {
                            NotifyPanel.Show ("ReportScore(" + id + "|" + data.Id + ") [" + value + "]", UINotification.NotifyPosition.Bottom, 2, null);                                
                        }
                        Debug.Log ("SocialGameService.ReportScore(" + id + "|" + data.Id + ") [" + value + "]");
                        
                        // Once a send was attempted, return skips the callback(false) below; the
                        // callback then fires from the platform response, or with false if not
                        // logged in.
                        if (sendScore) {
                            if (HasLocalUser && IsLoggedIn) {
                                // On success, lb.Value keeps the clamped, unscaled score, not the
                                // long that was sent.
                                Social.ReportScore (value, data.Id, (bool success) => {
                                    if (success) {
                                        Debug.Log ("SocialGameService.ReportScore(" + id + "|" + data.Id + ") [" + value + "] - success");
                                        lb.Value = (float)score;
                                    } else {
                                        Debug.Log ("SocialGameService.ReportScore(" + id + "|" + data.Id + ") [" + value + "] - failed");
                                    }
                                    if (callback != null)
                                        callback (success);
                                });
                            } else {
                                Debug.Log ("SocialGameService.ReportScore() - failed HasLocalUser: " + HasLocalUser + " IsLoggedIn: " + IsLoggedIn);
                                if (callback != null)
                                    callback (false);
                            }
                            return;
                        }
                    }
                    else
                        Debug.Log ("SocialGameService.ReportScore() - failed (sendScore marked false)");
                }
            }
            // Reached when settings, leaderboard or service data are missing, or when the
            // better-score check blocked the send.
            if (callback != null)
                callback (false);
        }

        /// <summary>
        /// Clamps the value into the range and maps it to 0 to 100; for example, min 0, max 50 and
        /// value 20 give 40, and value 80 gives 100.
        /// </summary>
        float Percentage(float value, float min, float max) {
            var clampedValue = Mathf.Clamp (value, min, max);
            var percentage = ((clampedValue - min) / (max - min)) * 100.0f;
            Debug.Log ("Value: " + value + " Min: " + min + " Max: " + max + " Percentage: " + percentage);
            return percentage;
        }

        /// <summary>
        /// Converts a raw value into a percentage of the achievement's range and reports it when it
        /// rises; callback gets the platform result, or false otherwise.
        /// </summary>
        public void ReportProgress(string id, float value, Action<bool> callback = null) {

            Debug.Log ("SocialGameService.ReportProgress(" + id + ") - Value:" + value);

            if (GamerSettings.Settings != null) {
                var achievement = GamerSettings.Settings.GetAchievement (id);
                if (achievement != null) {
                    var data = achievement.GetServiceData (GamerSettings.Settings.ActiveService);
                    if (data != null) {
                        var percentage = Percentage(value, achievement.MinValue, achievement.MaxValue);
                        var lastPercentage = achievement.Percentage;
                        // Only a rise is reported, unless the stored percentage is still 0. With
                        // 40 stored, a new 40 is skipped and 60 is sent.
                        if (percentage > lastPercentage || lastPercentage == 0) {
                            Debug.Log ("SocialSettings.ReportProgress(" + id + "|" + data.Id + ") - Percentage: " + percentage);
                            if (GamerSettings.Settings.ShowNotifications) {
                                NotifyPanel.Show ("ReportProgress(" + id + "|" + data.Id + ") [" + (int)percentage + " %]", UINotification.NotifyPosition.Bottom, 2, null);
                            }
                            // With Complete, only an exact 100 is sent, which happens when the
                            // value reaches MaxValue or more and is clamped to it.
                            if (achievement.Submit == AchievementSubmit.Everytime ||
                                (achievement.Submit == AchievementSubmit.Complete && percentage == 100.0f)) {

                                if (HasLocalUser && IsLoggedIn) {
                                    Social.ReportProgress (data.Id, percentage,
                                        (bool success) => {
                                            if (success) {
                                                // Storing these only on success means a failed
                                                // report is retried the next time the same or a
                                                // higher percentage arrives.
                                                achievement.Value = value;
                                                achievement.Percentage = percentage;
                                            }
                                            if (callback != null)
                                                callback (success);
                                        }
                                    );                                    
                                } else if (callback != null) {
                                    // Not logged in: the report fails.
                                    callback (false);
                                }
                                // Returning here skips the final callback(false); the answer comes
                                // from the platform or from the not-logged-in branch.
                                return;
                            }
                        } 
                    }
                }
            }
            // Reached when a lookup fails, when the percentage did not rise, or when Complete is
            // below 100.
            if (callback != null)
                callback (false);
        }

        /// <summary>
        /// The custom-UI flag takes precedence. IsLoggedIn is also true after an offline login, so
        /// the platform UI can be requested without platform authentication.
        /// </summary>
        public void OpenLeaderboardUI() {
            if (GamerSettings.Settings.UseCustomLeaderboardUI) {
                Debug.Log ("SocialGameService custom leadorboard UI not done yet!");
            } else if (IsLoggedIn) {
                Social.ShowLeaderboardUI ();
            } else {
                Debug.Log ("SocialGameService user not logged in!");
            }
        }

        /// <summary>
        /// Follows the same order as OpenLeaderboardUI, but for achievements.
        /// </summary>
        public void OpenAchievementUI() {
            if (GamerSettings.Settings.UseCustomAchievementUI) {
                Debug.Log ("SocialGameService custom achievement UI not done yet!");
            } else if (IsLoggedIn) {
                Social.ShowAchievementsUI ();
            } else {
                Debug.Log ("SocialGameService user not logged in!");
            }
        }

        /// <summary>
        /// Cache written by ProcessLoadAchievements and searched by GetAchievement; it stays null
        /// until an array is stored.
        /// </summary>
        IAchievement[] mAchievements = null;

        /// <summary>
        /// A null array leaves the previous cache untouched.
        /// </summary>
        void ProcessLoadAchievements(IAchievement[] achievements) {
            if (achievements != null) {
                foreach (var orginalAchievement in achievements) {
                    var achievement = GamerSettings.Settings.FindWithServiceId (orginalAchievement.id);
                    if (achievement != null) {

                    }
                }
                mAchievements = achievements;
            } 
        }

        /// <summary>
        /// Update invokes this by its string name, so renaming the method requires changing that
        /// string too.
        /// </summary>
        void LoadAchievements() {
        }

        /// <summary>
        /// Linear search by platform id; it returns null when nothing is cached or no entry
        /// matches.
        /// </summary>
        private IAchievement GetAchievement(string achievementID) {
            if (mAchievements != null) {
                foreach (var achievement in mAchievements) {
                    if (achievement.id == achievementID)
                        return achievement;
                }
            }
            return null;
        }

        /// <summary>
        /// These counters live in PlayerPrefs under fixed keys, so they persist across sessions;
        /// they are flushed on pause and on quit.
        /// </summary>
        public int DaysPlayed {
            get { return PlayerPrefs.GetInt ("SGSDaysPlayed", 0); }
            private set { PlayerPrefs.SetInt ("SGSDaysPlayed", value); }
        }
        /// <summary>
        /// Holds whole seconds accumulated by StopGame.
        /// </summary>
        public int TimePlayed {
            get { return PlayerPrefs.GetInt ("SGSGamePlayed", 0); }
            private set { PlayerPrefs.SetInt ("SGSGamePlayed", value); }
        }
        public int GameStarts {
            get { return PlayerPrefs.GetInt ("SGSGameStarts", 0); }
            private set { PlayerPrefs.SetInt ("SGSGameStarts", value); }
        }

        /// <summary>
        /// Counts a new day whenever the stored date string differs from today's; the first run
        /// compares against an empty string and so sets DaysPlayed to 1.
        /// </summary>
        void UpdateDaysPlayed() {
            string lastDateStr = PlayerPrefs.GetString ("SGSGameDate", string.Empty);
            // Uses local time, and only equality with the stored string matters, not the order of
            // dates.
            string curDateStr = System.DateTime.Now.ToString ("MM-dd-yyyy");

            if (lastDateStr != curDateStr) {
                DaysPlayed++;
                PlayerPrefs.SetString ("SGSGameDate", curDateStr);
            }
        }

        float playTime = 0;
        public void PlayGame() {
            UpdateDaysPlayed ();
            GameStarts++;
            // The start point that StopGame subtracts from.
            playTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Adds truncated seconds: a start at 10.4 and a stop at 75.9 add 65.
        /// </summary>
        public void StopGame() {
            TimePlayed += (int)(Time.realtimeSinceStartup - playTime);
            // A second StopGame counts from here, not again from the same PlayGame.
            playTime = Time.realtimeSinceStartup;
            // Every achievement whose submission type is one of these three counters gets a
            // progress report; other types are skipped.
            foreach (var achievement in GamerSettings.Settings.Achievements) {
                switch (achievement.SubmissionType) 
                {
                    case AchievementSubmissionType.DaysPlayed:
                        ReportProgress (achievement.Id, DaysPlayed);
                        break;
                    case AchievementSubmissionType.GameStarts:
                        ReportProgress (achievement.Id, GameStarts);
                        break;
                    case AchievementSubmissionType.TimePlayed:
                        ReportProgress (achievement.Id, TimePlayed);
                        break;
                }
            }
        }


        void Update() {
            // The timeout clock runs only while unpaused and only when both callbacks were given.
            // On timeout the login ends as a failed one: the last user, or an error.
            if (mAuthenticating && !mPaused && mResultCallback != null && mErrorCallback != null) {
                // increment login time
                mLoginTime += Time.deltaTime;
                if (mLoginTime > AuthenticationTimedOut) { // login timeout
                    mAuthenticating = false;
                    LoginLastUser (mResultCallback, mErrorCallback);
                    mResultCallback = null;
                    mErrorCallback = null;
                }
            }
            // Checked every frame, but the flag limits this to a single scheduling per object.
            if (!mAchievementLoaded && IsLoggedIn) {
                mAchievementLoaded = true;
                // Runs LoadAchievements by name after 4 seconds.
                Invoke ("LoadAchievements", 4f);
            }
        }

        /// <summary>
        /// Writes pending PlayerPrefs changes, including the play counters, before the app exits.
        /// </summary>
        public void OnApplicationQuit() {
            PlayerPrefs.Save ();
        }

        /// <summary>
        /// Pausing stops the login timeout and flushes PlayerPrefs; resuming only clears the flag.
        /// </summary>
        public void OnApplicationPause(bool pause) {
            if (pause) {
                mPaused = true;
                PlayerPrefs.Save ();
            } else {
                mPaused = false;
            }
        }

        /// <summary>
        /// Rename is not offered; only errorCallback is called, and resultCallback never is.
        /// </summary>
        public void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback) {
            if (errorCallback != null)
                errorCallback (new ServiceError () { ErrorCode = ServiceErrorCode.UnknownError, ErrorMessage = "Not supported feature." });
        }
    }
}
