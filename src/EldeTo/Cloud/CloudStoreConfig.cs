/*
 * Collects typed key-value settings: each Set overload appends one CloudKeyValue holding the key,
 * a type tag and the value as text, to a list that other code in the same assembly can read.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    public class CloudStoreConfig
    {
        /// <summary>
        /// Entries keep call order, and setting the same key twice adds a second entry instead of
        /// replacing the first.
        /// </summary>
        internal List<CloudKeyValue> data = new List<CloudKeyValue>();

        public CloudStoreConfig()
        {
        }

        public void Set(string key, int value)
        {
            data.Add(new CloudKeyValue {key = key, type = CloudKeyValue.ValueType.Integer, value = value.ToString()});
        }

        public void Set(string key, bool value)
        {
            // bool.ToString gives "True" or "False".
            data.Add(new CloudKeyValue {key = key, type = CloudKeyValue.ValueType.Boolean, value = value.ToString()});
        }

        public void Set(string key, float value)
        {
            // Stored in the invariant culture, so 1.5 is "1.5" on every device.
            data.Add(new CloudKeyValue {key = key, type = CloudKeyValue.ValueType.Float, value = value.ToString(System.Globalization.CultureInfo.InvariantCulture)});
        }

        public void Set(string key, string value)
        {
            // A null value throws NullReferenceException here.
            data.Add(new CloudKeyValue {key = key, type = CloudKeyValue.ValueType.String, value = value.ToString()});
        }
    }
}
