/*
 * Represents one typed setting as a key, a type tag and a string value, with conversion to and
 * from the JSON shape {key, type, value}. The value is always held as text and parsed on demand by
 * the typed getters. Equality compares type, key and value with ordinal string comparison.
 */
using UnityEngine;
using System;

namespace EldeTo.Cloud
{
    public class CloudKeyValue
    {
        public enum ValueType
        {
            /// <summary>
            /// FromJSON parses these by name and ToJSON writes them by name, so renaming a member
            /// breaks stored data while renumbering does not.
            /// </summary>
            Integer = 0,
            Boolean = 1,
            Float = 2,
            String = 3
        }

        public string key;
        public ValueType type;
        public string value;

        public JSON ToJSON()
        {
            return new JSON()
            {
                ["key"] = key,
                ["type"] = type.ToString(),
                ["value"] = value
            };
        }

        public int GetInt()
        {
            // Parse throws on malformed text; int parsing uses the current culture, float parsing
            // the invariant one that floats are stored in.
            return int.Parse(value);
        }

        public bool GetBool()
        {
            // bool.Parse accepts True or False in any letter case, with surrounding whitespace,
            // and throws on anything else, such as 1.
            return bool.Parse(value);
        }

        public float GetFloat()
        {
            return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetString()
        {
            return value;
        }

        public static CloudKeyValue FromJSON(JSON json)
        {
            // A missing field falls back to an empty key, the String type or an empty value; a
            // type name that matches no member makes Enum.Parse throw.
            CloudKeyValue key = new CloudKeyValue()
            {
                key = !json.HasField("key") ? string.Empty : json.ToString("key"),
                type = !json.HasField("type") ? CloudKeyValue.ValueType.String : (CloudKeyValue.ValueType)Enum.Parse(typeof(CloudKeyValue.ValueType), json.ToString("type")),
                value = !json.HasField("value") ? string.Empty : json.ToString("value")
            };

            return key;
        }

        public static CloudKeyValue FromJSON(string json)
        {
            return FromJSON(new JSON(json));
        }

        public override bool Equals(object obj)
        {
            CloudKeyValue kv = obj as CloudKeyValue;

            if (kv == null)
            {
                return false;
            }

            if (this.type != kv.type)
            {
                return false;
            }

            if (!string.Equals(this.key, kv.key))
            {
                return false;
            }

            if (!string.Equals(this.value, kv.value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Static counterpart of the instance Equals; it compares the same three fields in the same
        /// order.
        /// </summary>
        public static bool Equals(object objA, object objB)
        {
            CloudKeyValue kvA = objA as CloudKeyValue;
            CloudKeyValue kvB = objB as CloudKeyValue;

            if (kvA.type != kvB.type)
            {
                return false;
            }

            if (!string.Equals(kvA.key, kvB.key))
            {
                return false;
            }

            if (!string.Equals(kvA.value, kvB.value))
            {
                return false;
            }

            return true;
        }
    }
}
