/*
 * Keeps profiles as JSON in PlayerPrefs under "UserProfile." plus the user id. A static in-memory
 * cache makes each user id map to one shared object per run. Separate keys map a service name to
 * its user id and hold the last user. SetField and DelField write the whole profile back through
 * Save. The property setters do not, so a caller that changes them must call Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo
{
    /// <summary>
    /// A user of one service, as the game knows it.
    /// </summary>
    public interface IUserProfile
    {
        string UserId { get; }
        string ServiceName { get; }
        void DelField(string key);
    }

    public class LoginResult
    {
        public IUserProfile Profile;
    }

    /// <summary>
    /// The profiles kept on the device (PlayerPrefs), keyed by user id, with the last user of each
    /// service and the last user of the game.
    /// </summary>
    [Serializable]
    public class UserProfile : IUserProfile
    {
        [SerializeField] private string userId;
        [SerializeField] private string serviceName;
        [SerializeField] private string userName;
        [SerializeField] private string name;
        [SerializeField] private string password;
        /// <summary>
        /// fieldKeys and fieldValues are parallel lists, where a key's value sits at the same
        /// index. JsonUtility cannot serialize a dictionary, so two lists are used instead.
        /// </summary>
        [SerializeField] private List<string> fieldKeys = new List<string>();
        [SerializeField] private List<string> fieldValues = new List<string>();

        /// <summary>
        /// The cache key joins persistentDataPath and the user id, for example path + "/42". The
        /// PlayerPrefs key uses only the id.
        /// </summary>
        private static readonly Dictionary<string, UserProfile> profiles = new Dictionary<string, UserProfile>();

        public string UserId { get { return userId; } set { userId = value; } }
        public string ServiceName { get { return serviceName; } set { serviceName = value; } }
        public string UserName { get { return userName; } set { userName = value; } }
        public string Name { get { return name; } set { name = value; } }
        public string Password { get { return password; } set { password = value; } }
        /// <summary>
        /// UserSprite is a property with no serialized field behind it, so JsonUtility neither
        /// saves nor restores it.
        /// </summary>
        public Sprite UserSprite { get; set; }

        /// <summary>
        /// The profile of that user id, loaded or new; never null.
        /// </summary>
        public static UserProfile Get(string userId)
        {
            // On a cache miss, a missing or empty saved entry gives a fresh profile holding only
            // the id. Otherwise JsonUtility rebuilds the serialized fields. Either way the result
            // is cached, so later calls for the same id return the same object.
            string key = Application.persistentDataPath + "/" + userId;
            UserProfile profile;
            if (!profiles.TryGetValue(key, out profile))
            {
                string json = PlayerPrefs.GetString("UserProfile." + userId, "");
                profile = string.IsNullOrEmpty(json) ? new UserProfile { userId = userId } : JsonUtility.FromJson<UserProfile>(json);
                profiles[key] = profile;
            }
            return profile;
        }

        public void Save()
        {
            PlayerPrefs.SetString("UserProfile." + userId, JsonUtility.ToJson(this));
        }

        public void SetField(string key, string value)
        {
            // Removing the key first keeps keys unique. Setting "a" twice leaves one entry,
            // holding the second value, at the end of the lists. When the key already existed,
            // this path saves twice.
            DelField(key);
            fieldKeys.Add(key);
            fieldValues.Add(value);
            Save();
        }

        public string GetField(string key)
        {
            int index = fieldKeys.IndexOf(key);
            // A key that is not present gives null.
            return index < 0 ? null : fieldValues[index];
        }

        public void DelField(string key)
        {
            int index = fieldKeys.IndexOf(key);
            if (index >= 0)
            {
                fieldKeys.RemoveAt(index);
                fieldValues.RemoveAt(index);
                Save();
            }
        }

        /// <summary>
        /// Only the id mapping is written here. The profile itself is saved separately through
        /// Save.
        /// </summary>
        public static void SetUserId(string serviceName, string userId)
        {
            PlayerPrefs.SetString("UserProfileId." + serviceName, userId);
        }

        public static bool HasUserProfile(string serviceName)
        {
            return PlayerPrefs.HasKey("UserProfileId." + serviceName);
        }

        public static UserProfile GetUserProfile(string serviceName)
        {
            // Returns null when the service has no stored id. Otherwise it returns the profile
            // through Get, which is a fresh one if nothing was saved under that id.
            return HasUserProfile(serviceName) ? Get(PlayerPrefs.GetString("UserProfileId." + serviceName)) : null;
        }

        public static string LastUser
        {
            get { return PlayerPrefs.GetString("UserProfileLastUser", ""); }
            set { PlayerPrefs.SetString("UserProfileLastUser", value); }
        }

        public static bool HasLastUser
        {
            // An empty or unset LastUser counts as no last user.
            get { return !string.IsNullOrEmpty(LastUser); }
        }

        public override string ToString()
        {
            return serviceName + ":" + userId + " (" + name + ")";
        }
    }
}
