/*
 * Keeps typed key/value entries in two lists: a local working list and a cloud list holding the
 * values last known from the server. Both are saved as JSON files guarded by an additive checksum.
 * Init creates a single persistent MonoBehaviour whose Setup seeds both stores from the config,
 * adding missing keys (cloud copies get zeroed numbers), then connects the cloud store. The static
 * Get/Set/Del calls touch only the local list and write the local file when something changed. The
 * cloud store calls back into MergeValues, which folds server values into the local list as deltas
 * and uploads if the lists still differ, and into SaveDone, which copies uploaded values into the
 * cloud list.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace EldeTo.Cloud
{
	/// <summary>
	/// Cloud store.
	/// </summary>
	public class CloudStore : MonoBehaviour
	{
		/// <summary>
		/// Prepended to the text that CalculateChecksum sums, so the stored checksum also depends
		/// on this constant.
		/// </summary>
		const string CloudFileSecu = "CHECKSUM_SALT_PLACEHOLDER";
		ICloudStore cloud;
		ILocalStore local;

		/// <summary>
		/// Set once by Init; every static entry point is a no-op or returns a default while it is
		/// null.
		/// </summary>
		static CloudStore instance { get; set; }

		/// <summary>
		/// True only when Init has run and both the local and the cloud store report themselves
		/// initialized.
		/// </summary>
		public static bool IsInitialized { get { return (null != instance) && instance.local.IsInitialized && instance.cloud.IsInitialized; } }
		/// <summary>
		/// Dirty flag for the local list: set by _Set and _Del when they change something, and
		/// cleared by _Save after writing the file.
		/// </summary>
		bool HasChanges;
		object locker = new object(); 

		/// <summary>
		/// Values last known to be on the server; MergeValues and SaveDone treat it as the base for
		/// three-way merges.
		/// </summary>
		List<CloudKeyValue> cloudValues = new List<CloudKeyValue>();
		/// <summary>
		/// Working values that the public Get/Set/Del methods read and write; this list is what
		/// gets uploaded to the cloud.
		/// </summary>
		List<CloudKeyValue> localValues = new List<CloudKeyValue>();

		public static void Init(ICloudStore cloudStore, CloudStoreConfig config)
		{
			// Only the first call has any effect; later calls are ignored even if they pass
			// another store or config.
			if (null == instance)
			{
				GameObject instanceObject = new GameObject("CloudStore");
				// Unity runs Awake inside AddComponent, so the object is already marked
				// DontDestroyOnLoad before Setup touches the stores.
				instance = instanceObject.AddComponent<CloudStore>();

				instance.Setup(cloudStore, config.data);
			}
		}

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Builds the cloud-side starting copy of a config entry. Booleans and strings keep the
		/// config value, while integers and floats start at "0". A first merge therefore adds the
		/// whole server number onto the local value: local 5 with server 3 gives 5 + 3 - 0 = 8.
		/// </summary>
		CloudKeyValue DefaultValue(CloudKeyValue source)
		{
			CloudKeyValue defaultValue = new CloudKeyValue();
			defaultValue.key = source.key;
			defaultValue.type = source.type;

			switch (source.type)
			{
				case CloudKeyValue.ValueType.Boolean:
					defaultValue.value = source.value;
					break;

				case CloudKeyValue.ValueType.String:
					defaultValue.value = source.value;
					break;

				case CloudKeyValue.ValueType.Integer:
					defaultValue.value = (0).ToString();
					break;

				case CloudKeyValue.ValueType.Float:
					defaultValue.value = (0.0f).ToString();
					break;
			}

			return defaultValue;
		}

		void Setup(ICloudStore cloud, IList<CloudKeyValue> data)
		{
			this.local = new LocalCloudStore();
			if (!local.HasStore())
			{
				Debug.Log("CloudStore.HasStore() - local: no");

				// copy data to local values and init the store with default keys
				for(int i=0; i<data.Count; i++)
				{
					localValues.Add(new CloudKeyValue
					{ 
						key = data[i].key, 
						type = data[i].type, 
						value = data[i].value
					});
				}

				// No local file yet, so the config entries become the local list and are written
				// out at once.
				local.Init(localValues);
				local.Save();
			}
			else
			{
				Debug.Log("CloudStore.HasStore() - local: yes");

				// Init is given the same localValues list that the following key check searches,
				// so keys loaded from the file are not added twice.
				local.Init(localValues);
				local.Load();

				// check if keys are match with data
				for(int i=0; i<data.Count; i++)
				{
					// Keys in the config but absent from the loaded file are appended with their
					// config value; loaded keys keep their stored values.
					CloudKeyValue keyValue = FindLocal(data[i].key);
					if (null == keyValue)
					{
						localValues.Add(new CloudKeyValue
						{ 
							key = data[i].key, 
							type = data[i].type, 
							value = data[i].value
						});
					}
				}
			}

			this.cloud = cloud;
			if (!cloud.HasStore())
			{
				Debug.Log("CloudStore.HasStore() - cloud: no");

				for(int i=0; i<data.Count; i++)
				{
					// The cloud list starts from DefaultValue copies rather than config values, so
					// numeric entries begin at zero.
					cloudValues.Add(DefaultValue(data[i]));
				}

				cloud.Init(cloudValues);
				cloud.Save();
			}
			else
			{
				Debug.Log("CloudStore.HasStore() - cloud: yes");

				cloud.Init(cloudValues);
				cloud.Load();

				// check if keys are match with data
				for(int i=0; i<data.Count; i++)
				{
					CloudKeyValue keyValue = FindCloud(data[i].key);
					if (null == keyValue)
					{
						cloudValues.Add(DefaultValue(data[i]));
					}
				}
			}

			// Connect is called only after both lists are set up.
			cloud.Connect();
		}

		/// <summary>
		/// Connect the specified routine.
		/// </summary>
		/// <param name="routine">Routine.</param>
		internal static void Connect(IEnumerator routine)
		{
			if (null != instance)
			{
				// Lets the stores run coroutines on this persistent object; without an instance
				// the routine is dropped and never starts.
				instance.StartCoroutine(routine);
			}
		}

		void _Save()
		{
			// Writes the local file only if something changed since the last write, so repeated
			// Set calls with unchanged values cause no disk access.
			if (null != local && HasChanges)
			{
				local.Save();
				HasChanges = false;
			}
		}

		/// <summary>
		/// Removes only the first entry with a matching key.
		/// </summary>
		static void Del(IList<CloudKeyValue> values, string key)
		{
			for (int i = 0; i < values.Count; i++)
			{
				if (string.Equals(values[i].key, key))
				{
					values.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Always appends a String-typed entry and never replaces one, which is why ValuesToJSON
		/// calls Del first.
		/// </summary>
		static void Set(IList<CloudKeyValue> values, string key, string value)
		{
			values.Add(new CloudKeyValue
			{ 
				key = key, 
				type = CloudKeyValue.ValueType.String, 
				value = value
			});
		}

		internal static string ValuesToJSON(IList<CloudKeyValue> values)
		{
			// Changes the caller's list: any old checksum entry is dropped and a fresh one is
			// appended at the end, so after the call the list ends with a "checksum" String entry.
			Del(values, "checksum");
			Set(values, "checksum", CalculateChecksum(values));

			List<JSON> jsonValues = new List<JSON>();
			for (int i = 0; i < values.Count; i++)
			{
				jsonValues.Add(values[i].ToJSON());
			}

			JSON json = new JSON();
			json["values"] = jsonValues;

			return json.serialized;
		}

		/// <summary>
		/// Appends the decoded entries to whatever the list already holds. The "checksum" entry is
		/// kept apart and checked against a checksum of the whole list.
		/// </summary>
		internal static void JSONToValues(JSON json, IList<CloudKeyValue> values)
		{
			Debug.Log("CloudStore.JSONToValues()");

			string checksumValue = string.Empty;
			if (json.HasField("values"))
			{
				JSON[] jsonValues = json.ToArray<JSON>("values");
				for (int i = 0; i < jsonValues.Length; i++)
				{
					CloudKeyValue keyValue = CloudKeyValue.FromJSON(jsonValues[i]);
					Debug.Log("CloudStore.JSONToValues() - key: " + keyValue.key + " value: " + keyValue.value);

					if (null != keyValue)
					{
						if (string.Equals(keyValue.key, "checksum"))
						{
							checksumValue = keyValue.value;
						}
						else
						{
							values.Add(keyValue);
						}
					}
				}
			}

			string checksum = CalculateChecksum(values);
			Debug.Log("CloudStore.JSONToValues() - checksum: " + checksum);

			// On a mismatch the whole list is cleared, entries that were there before the call
			// included. A file with no entries and no checksum matches, because both sides are the
			// empty string.
			if (!string.Equals(checksum, checksumValue))
			{
				Debug.Log("CloudStore.JSONToValues() - checksum not match");
				values.Clear();
			}
		}

		/// <summary>
		/// Concatenates the constant, then key, type name and value of every non-checksum entry,
		/// and adds each character's low byte into one of 8 byte slots, cycling through them with
		/// wraparound. For a 10-character text, characters 0 and 8 land in slot 0, and characters 1
		/// and 9 in slot 1. The 8 slots are returned as a 12-character Base64 string.
		/// </summary>
		static string CalculateChecksum(IList<CloudKeyValue> values)
		{			
			if (values.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(CloudFileSecu);

				for (int i = 0; i < values.Count; i++)
				{
					if (!string.Equals(values[i].key, "checksum"))
					{
						builder.Append(values[i].key);
						builder.Append(values[i].type.ToString());
						builder.Append(values[i].value);
					}
				}

				byte [] bytes = new byte[8];
				string data = builder.ToString();
				for(int i=0; i<data.Length; i++)
				{
					int index = i % 8;
					bytes[index] += (byte)data[i];
				}

				return Convert.ToBase64String(bytes);
			}

			// An empty list gives the empty string, not a Base64 of zeros.
			return string.Empty;
		}

		internal static void Save(IList<CloudKeyValue> values, string filename, Action<bool> callback = null)
		{
			try
			{
				string filePath = Path.Combine(Application.persistentDataPath, filename);

				// FileMode.Create overwrites any existing file. Every failure, such as an I/O
				// error, is caught and reported only as callback(false).
				using (Stream stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
				{
					using (StreamWriter writer = new StreamWriter(stream))
					{
						string json = ValuesToJSON(values);
						Debug.Log("CloudStore.Save() - json: " + json);

						writer.Write(json);
					}
				}

				if (null != callback)
					callback(true);
			}
			catch (Exception e)
			{
				Debug.Log("CloudStore.Save() - failed for reason: " + e.Message);

				if (null != callback)
					callback(false);
			}
		}

		internal static void Load(IList<CloudKeyValue> values, string filename, Action<bool> callback = null)
		{
			try
			{
				string filePath = Path.Combine(Application.persistentDataPath, filename);

				// FileMode.Open throws when the file is missing; the catch turns that into
				// callback(false) and leaves the list as it was.
				using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
				{              
					using (StreamReader reader = new StreamReader(stream))
					{
						string json = reader.ReadToEnd();
						Debug.Log("CloudStore.Load() - json: " + json);

						JSONToValues(new JSON(json), values);
					}
				}

				if (null != callback)
					callback(true);
			}
			catch (Exception e)
			{
				Debug.Log("CloudStore.Load() - failed for reason: " + e.Message);

				if (null != callback)
					callback(false);
			}
		}

		internal static bool FileExists(string filename)
		{
			return File.Exists(Path.Combine(Application.persistentDataPath, filename));
		}

		/// <summary>
		/// Seconds accumulated from Time.deltaTime, which is scaled time, so a timeScale of 0 stops
		/// these checks.
		/// </summary>
		float CheckTime;
		float CheckRate = 60f;
		void Update()
		{
			CheckTime += Time.deltaTime;
			if (CheckTime >= CheckRate)
			{
				// Reset to zero rather than reduced by CheckRate, so any overshoot past 60 seconds
				// is dropped.
				CheckTime = 0;

				// The cloud is reloaded only when some local value differs from its cloud copy;
				// otherwise the check does nothing.
				if (HasValuesChanged())
				{
					Debug.Log("CloudStore.Update()");
					cloud.LoadCloud();
				}
			}
		}

		void OnApplicationPause(bool pause)
		{
			Debug.Log("CloudStore.OnApplicationPause() - paused: " + pause);

			// On resume, not on pause, fresh server data is requested, if the cloud store is
			// ready.
			if (!pause)
			{
				if (cloud.IsInitialized)
				{
					cloud.LoadCloud();
				}
			}
		}

		CloudKeyValue FindLocal (string key)
		{
			for (int i = 0; i < localValues.Count; i++) 
			{
				if (string.Equals(key, localValues[i].key)) 
				{
					return localValues[i];
				}
			}

			return null;
		}

		CloudKeyValue FindCloud (string key)
		{
			for (int i = 0; i < cloudValues.Count; i++) 
			{
				if (string.Equals(key, cloudValues[i].key)) 
				{
					return cloudValues[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Three-way merge for one key. Booleans, strings and unknown types take the server value.
		/// Numbers apply the server's change since the last known cloud value onto the local value:
		/// local 15, cloud 10, server 12 gives 15 + 12 - 10 = 17. Floats are written in invariant
		/// culture so _GetFloat can parse them back.
		/// </summary>
		string MergeLocalValue(CloudKeyValue server, CloudKeyValue cloud, CloudKeyValue local)
		{
			string value = string.Empty;

			switch (server.type)
			{
				case CloudKeyValue.ValueType.Boolean:
					value = server.value;
					break;

				case CloudKeyValue.ValueType.String:
					value = server.value;
					break;

				case CloudKeyValue.ValueType.Integer:
					{
						int serverValue = server.GetInt();
						int cloudValue = cloud.GetInt();

						value = (local.GetInt() + serverValue - cloudValue).ToString();
					}
					break;

				case CloudKeyValue.ValueType.Float:
					{
						float serverValue = server.GetFloat();
						float cloudValue = cloud.GetFloat();

						value = (local.GetFloat() + serverValue - cloudValue).ToString(CultureInfo.InvariantCulture);
					}
					break;

				default:
					value = server.value;
					break;
			}

			return value;
		}

		/// <summary>
		/// True as soon as one local entry differs from the cloud entry with the same key. Local
		/// keys that have no cloud entry are logged and never count as a change.
		/// </summary>
		bool HasValuesChanged()
		{
			// check local values 
			for (int i = 0; i < localValues.Count; i++)
			{
				CloudKeyValue local = localValues[i];
				CloudKeyValue cloud = FindCloud(local.key);

				if (null != local && null != cloud)
				{
					// compare the local value with the cloud value
					if (!CloudKeyValue.Equals(local, cloud))
					{
						return true;
					}
				}
				else
				{
					Debug.Log("CloudStore.HasValueChanged() - key not found: " + local.key);
				}
			}

			return false;
		}

		/// <summary>
		/// Called with the server's values after a cloud load; locker keeps it from overlapping
		/// _SaveDone.
		/// </summary>
		void _MergeValues (IList<CloudKeyValue> server)
		{
			Debug.Log("CloudStore._MergeValues()");

			lock (locker)
			{ 
				bool hasChanges = false;

				if (null != server)
				{
					Debug.Log("CloudStore._MergeValues() - proces server data!");

					// Server keys missing from either list are skipped. A key is merged only when
					// the server differs from the last known cloud value, so unchanged server data
					// never alters local edits.
					for(int i = 0; i < server.Count; ++i) 
					{ 
						// look for local value 
						CloudKeyValue local = FindLocal(server[i].key);

						// look for cloud value 
						CloudKeyValue cloud = FindCloud(server[i].key);  

						// values exist
						if (null != local && null != cloud)
						{
							if (!CloudKeyValue.Equals(server[i], cloud))
							{
								hasChanges = true;

								// save merged value to local value
								local.value = MergeLocalValue(server[i], cloud, local);

								// save server value as cloud value
								cloud.value = server[i].value;
							}
						}
					}

					if (hasChanges)
					{
						// Both lists are written to disk before deciding whether an upload is
						// needed.
						local.Save();
						cloud.Save();
					}

					// Local edits that the server has not seen yet also trigger an upload, even
					// when nothing came from the server.
					if (HasValuesChanged())
					{
						hasChanges = true;
					}
				}
				else
				{
					Debug.Log("CloudStore._MergeValues() - no server data!");
					// A null server result is treated as having nothing remote, so the full local
					// list is uploaded.
					hasChanges = true;
				}

				if (hasChanges)
				{
					Debug.Log("CloudStore._MergeValues() - SaveCloud()!");
					cloud.SaveCloud(localValues);
				}
				else
				{
					cloud.Synchronized();
				}
			}
		}

		/// <summary>
		/// Called after an upload. On success every cloud entry takes its local value, so the next
		/// HasValuesChanged sees no difference. Synchronized is called whether or not the upload
		/// succeeded.
		/// </summary>
		void _SaveDone (bool success)
		{
			Debug.Log("CloudStore._SaveDone() - success: " + success);

			lock (locker)
			{
				if (success)
				{
					for (int i = 0; i < localValues.Count; ++i)
					{
						CloudKeyValue cloud = FindCloud(localValues[i].key);
						if (null != cloud)
						{
							cloud.value = localValues[i].value;
						}
					}

					cloud.Save();
				}

				cloud.Synchronized();
			}
		}
            
		internal static void MergeValues (IList<CloudKeyValue> server)
		{
			if (null != instance)
			{
				instance._MergeValues(server);
			}
		}

		internal static void SaveDone (bool success)
		{
			if (null != instance)
			{
				instance._SaveDone(success);
			}
		}

		/// <summary>
		/// Serializes the cloud list, which also appends a checksum entry to cloudValues itself.
		/// </summary>
		public string ToJSONString()
		{
			return ValuesToJSON(cloudValues);
		}

		public static void Save()
		{
			if (null != instance)
				instance._Save();
		}
			
		/// Find. 
		CloudKeyValue Find (string key)
		{
			for (int i = 0; i < localValues.Count; i++) 
			{
				if (string.Equals(localValues[i].key, key)) 
				{
					return localValues[i];
				}
			}

			return null;
		}

		/// HasKey. 
		bool HasKey (string key)
		{
			return (Find(key) != null);
		}

		/// Del. 
		void _Del (string key)
		{
			// find key 
			var keyValue = Find(key);
			if (null != keyValue) 
			{
				// The dirty flag is set only when the key existed, so deleting a missing key
				// writes nothing.
				HasChanges = true;

				// remove key value 
				localValues.Remove(keyValue);
			}

			Save();
		}

		void _Set(string key, string value)
		{
			CloudKeyValue keyValue = Find(key);
			// A new key takes the type of the overload used. An existing key with a different type
			// is left untouched and the call changes nothing.
			if (null == keyValue) 
			{   
				keyValue = new CloudKeyValue { key = key, type = CloudKeyValue.ValueType.String, value = value };
				HasChanges = true;
				localValues.Add(keyValue);
			}
			else if (CloudKeyValue.ValueType.String == keyValue.type)
			{
				if (!string.Equals(keyValue.value, value))
				{
					keyValue.value = value.ToString();
					HasChanges = true;
				}
			}

			// Writes the local file at once if anything changed; the server is updated only
			// through a later cloud load and merge.
			Save();
		}

		void _Set(string key, int value)
		{
			CloudKeyValue keyValue = Find(key);
			if (null == keyValue) 
			{
				keyValue = new CloudKeyValue { key = key, type = CloudKeyValue.ValueType.Integer, value = value.ToString() };
				HasChanges = true;
				localValues.Add(keyValue);
			}
			else if (CloudKeyValue.ValueType.Integer == keyValue.type)
			{
				if (!string.Equals(keyValue.value, value.ToString()))
				{
					keyValue.value = value.ToString();
					HasChanges = true;
				}
			}

			Save();
		}
			
		void _Set(string key, float value)
		{ 
			CloudKeyValue keyValue = Find(key);
			if (null == keyValue) 
			{
				// Invariant culture keeps the decimal separator a dot, so 1.5 is stored as "1.5"
				// whatever the device locale.
				keyValue = new CloudKeyValue { key = key, type = CloudKeyValue.ValueType.Float, value = value.ToString(CultureInfo.InvariantCulture) };
				HasChanges = true;
				localValues.Add (keyValue);
			}
			else if (CloudKeyValue.ValueType.Float == keyValue.type)
			{
				if (!string.Equals(keyValue.value, value.ToString(CultureInfo.InvariantCulture)))
				{
					keyValue.value = value.ToString(CultureInfo.InvariantCulture); 
					HasChanges = true;
				}
			}

			Save();
		}

		void _Set(string key, bool value)
		{
			var keyValue = Find(key);
			if (null == keyValue) 
			{
				keyValue = new CloudKeyValue { key = key, type = CloudKeyValue.ValueType.Boolean, value = value.ToString() };
				HasChanges = true;
				localValues.Add(keyValue);
			}
			else if (CloudKeyValue.ValueType.Boolean == keyValue.type)
			{
				if (!string.Equals(keyValue.value, value.ToString()))
				{
					keyValue.value = value.ToString();
					HasChanges = true;
				}
			}

			Save();
		}

		string _GetString(string key)
		{
			var keyValue = Find(key);
			// A missing key or a key of another type gives the empty string rather than an error.
			if (null != keyValue && CloudKeyValue.ValueType.String == keyValue.type) 
			{
				return keyValue.value;
			}

			return string.Empty;
		}

		int _GetInt(string key)
		{
			var keyValue = Find(key);
			if (null != keyValue && CloudKeyValue.ValueType.Integer == keyValue.type) 
			{
				return int.Parse(keyValue.value);
			}

			return 0;
		}

		bool _GetBool(string key)
		{
			var keyValue = Find(key);
			if (null != keyValue && CloudKeyValue.ValueType.Boolean == keyValue.type) 
			{
				// Stored booleans come from bool.ToString, so they are "True" or "False", which
				// bool.Parse accepts.
				return bool.Parse(keyValue.value);
			}

			return false;
		}

		float _GetFloat(string key)
		{
			var keyValue = Find(key);
			if (null != keyValue && CloudKeyValue.ValueType.Float == keyValue.type) 
			{
				return float.Parse(keyValue.value, CultureInfo.InvariantCulture);
			}

			return 0;
		}

		void _Synchronize()
		{
			// Download data from cloud
			if (null != cloud)
			{
				// Only asks the cloud store to load; merging happens later, when the store calls
				// MergeValues.
				cloud.LoadCloud();
			}
		}
            
		// +++ Static Interface +++ //
		/// Synchronize.
		public static void Synchronize ()
		{
			if (null != instance)
			{
				instance._Synchronize();
			}
		}
            
		public static string GetString(string key)
		{
			// Without an instance each getter returns its type's default: empty string, 0 or
			// false.
			return (null != instance) ? instance._GetString(key) : string.Empty;
		}

		public static int GetInt(string key)
		{
			return (null != instance) ? instance._GetInt(key) : 0;
		}

		public static float GetFloat(string key)
		{
			return (null != instance) ? instance._GetFloat(key) : 0;
		}

		public static bool GetBool(string key)
		{
			return (null != instance) ? instance._GetBool(key) : false;
		}

		public static void Del (string key)
		{
			if (null != instance) instance._Del(key);
		}

		public static void Set(string key, string value)
		{
			if (null != instance) instance._Set(key, value);
		}

		public static void Set(string key, int value)
		{
			if (null != instance) instance._Set(key, value);
		}

		public static void Set(string key, float value)
		{
			if (null != instance) instance._Set(key, value);
		}

		public static void Set(string key, bool value)
		{
			if (null != instance) instance._Set(key, value);
		}            
	}
}
