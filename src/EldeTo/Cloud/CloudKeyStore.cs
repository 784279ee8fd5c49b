/*
 * Routes JSON responses into a C# event. Initialize runs once and spawns a GameObject named
 * CloudKeyStore that carries CloudKeyStoreListener. The listener's Response method receives JSON
 * strings and forwards them to CloudKeyStore.Response, which raises ValueUpdated once for each
 * top-level field, passing its key and value.
 */
using UnityEngine;

namespace EldeTo.Cloud
{
    public class CloudKeyStoreListener : MonoBehaviour
    {
        public static void Create()
        {
            GameObject go = new GameObject();
            go.AddComponent<CloudKeyStoreListener>();
            go.name = "CloudKeyStore";
        }

        /// <summary>
        /// Marking the object DontDestroyOnLoad keeps the listener alive across scene loads.
        /// </summary>
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Response(string json)
        {
            Debug.Log("CloudKeyStoreListener.Response() json: " + json);

            CloudKeyStore.Response(json);
        }
    }

    public static class CloudKeyStore
    {
        public static event KeyValueUpdated ValueUpdated;

        public static bool IsInitialized { get; private set; }

        public static void Initialize(string identifier)
        {
            // The flag is set before the listener is created, so repeated calls create at most one
            // listener GameObject.
            if(!IsInitialized)
            {
                IsInitialized = true;
                CloudKeyStoreListener.Create();
            }
        }

        public static bool IsReady()
        {
            return false;
        }

        public static void Synchronize()
        {
        }

        public static bool HasKey(string key)
        {
            return false;
        }

        public static void SetInt(string key, int value)
        {
        }

        public static int GetInt(string key)
        {
            return 0;
        }

        public static void SetFloat(string key, float value)
        {
        }

        public static float GetFloat(string key)
        {
            return 0f;
        }

        public static void SetBool(string key, bool value)
        {
        }

        public static bool GetBool(string key)
        {
            return false;
        }

        public static void SetString(string key, string value)
        {
        }

        public static string GetString(string key)
        {
            return string.Empty;
        }


        public static void Response(string jsonString)
        {
            // With no subscribers the JSON is not parsed at all; otherwise each key is reported in
            // the order fields.Keys enumerates it.
            if(ValueUpdated != null)
            {
                JSON json = new JSON(jsonString);
                foreach (string key in json.fields.Keys)
                {
                    ValueUpdated(key, json[key]);
                }
            }
        }
    }
}
