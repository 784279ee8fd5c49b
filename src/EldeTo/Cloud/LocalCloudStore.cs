/*
 * Keeps CloudStore's values on the device in one file: Init hands in CloudStore's list, Save
 * writes it, and Load refills it in place through CloudStore's file helpers.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    /// <summary>
    /// CloudStore's values on the device, in one file of the data folder.
    /// </summary>
    public class LocalCloudStore : ILocalStore
    {
        private const string StoreFileName = "LocalCloudState.json";

        private List<CloudKeyValue> values;

        public bool IsBusy
        {
            // Busy and initialized are opposite sides of one test: whether Init has given a list.
            get { return values == null; }
        }

        public bool IsInitialized
        {
            get { return values != null; }
        }

        public void Init(List<CloudKeyValue> values)
        {
            this.values = values;
        }

        public bool HasStore()
        {
            return CloudStore.FileExists(StoreFileName);
        }

        public void Save()
        {
            CloudStore.Save(values, StoreFileName, null);
        }

        public void Load()
        {
            // Clearing first keeps the list shared with CloudStore but drops stale entries.
            values.Clear();
            CloudStore.Load(values, StoreFileName, null);
        }
    }
}
