/*
 * Adapts the CloudKeyStore key-value store to the ICloudStore and ILocalStore roles. Cloud data is
 * kept as one JSON string under the StoreFileName key, and local copies go through CloudStore.Save
 * and CloudStore.Load under the same name. Init must run first, because it keeps the caller's
 * value list and starts CloudKeyStore. Connect then passes the Initialize coroutine to CloudStore;
 * the coroutine waits for the key store, marks this object initialized and pulls in cloud data
 * with LoadCloud.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

namespace EldeTo.Cloud
{
    public class AppleCloudStore : ICloudStore, ILocalStore
    {
        private const string StoreFileName = "GoogleCloudState.json";

        private bool isInitialized;
        /// <summary>
        /// Set by LoadCloud and cleared only by Synchronized, so a second load is ignored until the
        /// merge has been acknowledged.
        /// </summary>
        private bool synchronizing;
        private IList<CloudKeyValue> values;

        public string CloudServiceName
        {
            get
            {
                return "iCloud";
            }
        }

        public IEnumerator Initialize(IDictionary<string, System.Object> data)
        {
            Debug.Log("AppleCloudStore.Initialize()");

            // Yields once per frame until CloudKeyStore.Initialize has run, so LoadCloud never
            // reads before the key store has been set up.
            while (!CloudKeyStore.IsInitialized)
            {
                yield return null;
            }

            Debug.Log("AppleCloudStore.Initialize() - initialized");

            isInitialized = true;
            LoadCloud();            
        }

        /// <summary>
        /// Reports busy until the Initialize coroutine has finished.
        /// </summary>
        bool ILocalStore.IsBusy
        {
            get
            { 
                return !this.isInitialized;
            }
        }

        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        void ILocalStore.Init(List<CloudKeyValue> values)
        {
            Debug.Log("AppleCloudStore.Init() - with id: " + Application.identifier);

            this.values = values;
            CloudKeyStore.Initialize(Application.identifier);
        }

        bool ILocalStore.HasStore()
        {
            return CloudStore.FileExists(StoreFileName);
        }

        void ICloudStore.Connect()
        {
            Debug.Log("AppleCloudStore.Connect()");
            CloudStore.Connect(Initialize(null));
        }

        public void LoadCloud()
        {
            Debug.Log("AppleCloudStore.LoadCloud()");

            if (!synchronizing)
            {
                synchronizing = true;

                string json = CloudKeyStore.GetString(StoreFileName);
                // When the string is empty or missing, null is merged, and CloudStore handles the
                // case of no cloud data.
                if(!string.IsNullOrEmpty(json))
                {
                    Debug.Log("AppleCloudStore.LoadCloud() - json: " + json);

                    List<CloudKeyValue> list = new List<CloudKeyValue>();
                    CloudStore.JSONToValues(new JSON(json), list);
                    CloudStore.MergeValues(list);
                }
                else
                {
                    Debug.Log("AppleCloudStore.LoadCloud() - json: null");
                    CloudStore.MergeValues(null);

                }
            }
        }

        void ICloudStore.SaveCloud(IList<CloudKeyValue> values)
        {
            Debug.Log("AppleCloudStore.SaveCloud()");

            string json = CloudStore.ValuesToJSON(values);
            // An empty serialization is reported as a failed save, and nothing is written.
            if(!string.IsNullOrEmpty(json))
            {
                CloudKeyStore.SetString(StoreFileName, json);
                CloudKeyStore.Synchronize();

                Debug.Log("AppleCloudStore.SaveCloud() - success! json: " + json);
                CloudStore.SaveDone(true);
            }
            else
            {
                Debug.Log("AppleCloudStore.SaveCloud() - failed");
                CloudStore.SaveDone(false);
            }
        }

        public void Synchronized()
        {
            synchronizing = false;
        }

        void ILocalStore.Save()
        {
            Debug.Log("AppleCloudStore.Save()");
            CloudStore.Save(values, StoreFileName, null);
        }

        void ILocalStore.Load()
        {
            Debug.Log("AppleCloudStore.Load()");

            // This is the list handed to Init and shared with the caller; clearing it first keeps
            // stale entries out of what Load fills in.
            values.Clear();
            CloudStore.Load(values, StoreFileName, null);
        }
    }
}
