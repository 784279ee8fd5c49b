using System.Collections.Generic;

namespace EldeTo.Cloud
{
    /// <summary>
    /// The device's copy of CloudStore's values.
    /// </summary>
    public interface ILocalStore
    {
        bool IsBusy { get; }
        bool IsInitialized { get; }
        void Init(List<CloudKeyValue> values);
        bool HasStore();
        void Save();
        void Load();
    }

    /// <summary>
    /// The cloud's copy of CloudStore's values: LoadCloud answers CloudStore.MergeValues, SaveCloud
    /// answers CloudStore.SaveDone.
    /// </summary>
    public interface ICloudStore : ILocalStore
    {
        void Connect();
        void LoadCloud();
        void SaveCloud(IList<CloudKeyValue> values);
        void Synchronized();
    }

    public delegate void KeyValueUpdated(string key, object value);
}
