/*
 * Keeps the cloud copy of CloudStore's values as a snapshot file, and the local copy in a separate
 * state file, both through CloudStore's file helpers. Connect hands CloudStore the Initialize
 * routine, which marks the store ready and loads the snapshot. LoadCloud passes the loaded values,
 * or null when no snapshot exists, to CloudStore.MergeValues, and starts no other merge until
 * Synchronized is called. SaveCloud writes the snapshot and reports to CloudStore.SaveDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo.Cloud
{
    /// <summary>
    /// Cloud store of the Google Play build: the cloud copy is the saved-game snapshot, kept in
    /// the data folder beside the local cache.
    /// </summary>
    public class GoogleCloudStore : ICloudStore
    {
        private const string StoreFileName = "GoogleCloudState.json";
        private const string SnapshotFileName = "GoogleCloudSnapshot.json";

        private bool isInitialized;
        private bool synchronizing;
        private List<CloudKeyValue> values;

        public bool IsBusy
        {
            // Busy simply until Initialize has run.
            get { return !isInitialized; }
        }

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        /// <summary>
        /// The list is shared by reference; Save and Load work on it in place.
        /// </summary>
        public void Init(List<CloudKeyValue> values)
        {
            this.values = values;
        }

        public bool HasStore()
        {
            return CloudStore.FileExists(StoreFileName);
        }

        public void Connect()
        {
            Debug.Log("GoogleCloudStore.Connect()");
            CloudStore.Connect(Initialize());
        }

        private IEnumerator Initialize()
        {
            isInitialized = true;
            LoadCloud();
            yield break;
        }

        public void LoadCloud()
        {
            // Reloads wait until Synchronized ends the previous merge.
            if (!synchronizing)
            {
                synchronizing = true;
                // A missing snapshot file is passed on as null rather than as an empty list.
                List<CloudKeyValue> snapshot = null;
                if (CloudStore.FileExists(SnapshotFileName))
                {
                    snapshot = new List<CloudKeyValue>();
                    CloudStore.Load(snapshot, SnapshotFileName, null);
                }
                CloudStore.MergeValues(snapshot);
            }
        }

        public void SaveCloud(IList<CloudKeyValue> values)
        {
            CloudStore.Save(values, SnapshotFileName, CloudStore.SaveDone);
        }

        public void Synchronized()
        {
            synchronizing = false;
        }

        public void Save()
        {
            CloudStore.Save(values, StoreFileName, null);
        }

        public void Load()
        {
            // Clearing keeps the shared list but drops stale entries; Init must have been called
            // first.
            values.Clear();
            CloudStore.Load(values, StoreFileName, null);
        }
    }
}
