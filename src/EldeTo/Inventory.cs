/*
 * Keeps a cached record per user of items, currencies, statistics, user data, game data, download
 * rewards and queued bit edits, saves it to a per-user file, and reconciles it with a cloud
 * service. Get builds each record from the economy settings and then overlays the saved file.
 * Connect makes one record Current and applies the login data carried by the user profile. Most
 * values hold a local and a cloud copy: edits change the local copy, and _UpdateState sends the
 * differences through asynchronous CloudService calls whose replies set both copies. AddTask and
 * DecTask count those calls, so the file is saved and InventoryStateChanged raised once after the
 * last of a batch finishes, provided any of them succeeded.
 */
namespace EldeTo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using CyveTix.Extensions;
    using EldeTo.Cloud;
    using EldeTo.Economy;
    using System.Linq;

    /// <summary>
    /// Instances come only from Get, which caches them by user id in inventories. The static
    /// members track which record is Current and raise the events for connect, disconnect and state
    /// changes.
    /// </summary>
    public class Inventory
    {
        public static event UserConnected UserConnected;
        /// <summary>
        /// Raises UserConnected with Inventory.Current rather than the argument. Connect calls this
        /// right after assigning Current, so at that point both refer to the same record.
        /// </summary>
        private static void CallUserConnected(Inventory inventory)
        {
            if (UserConnected != null)
                UserConnected(Inventory.Current);
        }

        public static event UserDisconnected UserDisconnected;
        /// <summary>
        /// Takes only the id because Disconnect raises it while Current is still set and clears
        /// Current right afterwards.
        /// </summary>
        private static void CallUserDisconnected(string inventoryId)
        {
            if (UserDisconnected != null)
                UserDisconnected(inventoryId);
        }

        public static event InventoryStateChanged InventoryStateChanged;
        /// <summary>
        /// Raised directly by the edit methods such as AddCurrency, SetStatistic and SetUserData,
        /// and by DecTask once a batch of cloud calls has finished. Handlers receive no arguments.
        /// </summary>
        private static void CallInventoryStateChanged()
        {
            if (InventoryStateChanged != null)
                InventoryStateChanged();
        }
        
        public static Inventory Current { get; private set; }
        /// <summary>
        /// Gives an empty string, not null, when no user is connected.
        /// </summary>
        public static string CurrentId { get { return Current != null ? Current.Id : string.Empty; } }

        /// <summary>
        /// Per-item record. LocalValue is the count the game reads, CloudValue is the count last
        /// confirmed by the server, and GrantDate with GrantTime describe a time-limited grant that
        /// hasTime marks as active.
        /// </summary>
        private class ItemState
        {
            public int LocalValue;
            public int CloudValue;
            public DateTime GrantDate;
            public TimeSpan GrantTime;
            /// <summary>
            /// Set by GrantItem and cleared by IsRevoked or RevokeItem; HasTime only computes the
            /// answer and never changes this flag.
            /// </summary>
            public bool hasTime;

            public ItemState()
            {

            }
            public override string ToString()
            {
                return "L:" + LocalValue.ToString() + " C:" + CloudValue.ToString() +
                " GrantDate:" + GrantDate.ToString() + " GrantTime:" + GrantTime.ToString() + " hasTime:" + hasTime.ToString();
            }
            /// <summary>
            /// GrantDate and GrantTime are written as raw ticks, so the DateTimeKind of the date is
            /// not kept here, unlike the ToBinary form used by Save.
            /// </summary>
            public JSON ToJSON()
            {
                JSON json = new JSON();
                json["local"] = LocalValue;
                json["cloud"] = CloudValue;
                json["date"] = GrantDate.Ticks;
                json["time"] = GrantTime.Ticks;
                json["has"] = hasTime;
                return json;
            }
            /// <summary>
            /// Each missing field falls back to a default, so a partial record still loads: counts
            /// to 0, the grant to zero time and false, and the date to the current time.
            /// </summary>
            public void FromJSON(JSON json)
            {
                LocalValue = json.HasField("local") ? json.ToInt("local") : 0;
                CloudValue = json.HasField("cloud") ? json.ToInt("cloud") : 0;
                GrantDate = json.HasField("date") ? new DateTime(json.ToLong("date")) : DateTime.Now;
                GrantTime = json.HasField("time") ? System.TimeSpan.FromTicks(json.ToLong("time")) : System.TimeSpan.Zero;
                hasTime = json.HasField("has") ? json.ToBoolean("has") : false;
            }
            /// <summary>
            /// True while the time elapsed since GrantDate is shorter than GrantTime. Example:
            /// granted at 10:00 for 30 minutes, at 10:20 the elapsed time is 20 minutes and the
            /// result is true; at 10:30 elapsed equals GrantTime and the result is false.
            /// </summary>
            public bool HasTime()
            {
                DateTime now = DateTime.Now;
                TimeSpan elapsed = now - GrantDate;
                TimeSpan remains = GrantTime - elapsed;
                return elapsed < GrantTime;
            }
            /// <summary>
            /// Reports an expired grant once. When hasTime is set but HasTime is false, the grant
            /// is cleared and true returned, so the next call returns false. UpdateRevokeCheck
            /// relies on this to signal each expiry a single time.
            /// </summary>
            public bool IsRevoked()
            {
                if (hasTime && !HasTime())
                {
                    GrantTime = System.TimeSpan.Zero;
                    hasTime = false;
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Binary layout read back by Load in the same order: two Int32 counts, GrantDate as a
            /// ToBinary Int64, GrantTime as Int64 ticks, then the flag as one byte.
            /// </summary>
            public void Save(System.IO.BinaryWriter writer)
            {
                writer.Write(LocalValue);
                writer.Write(CloudValue);
                writer.Write(GrantDate.ToBinary());
                writer.Write(GrantTime.Ticks);
                writer.Write(hasTime);
            }
            /// <summary>
            /// The object initializer evaluates its assignments from top to bottom, which keeps the
            /// reads in Save's order and the stream aligned for the next record.
            /// </summary>
            public static ItemState Load(BinaryReader reader)
            {
                ItemState state = new ItemState
                {
                    LocalValue = reader.ReadInt32(),
                    CloudValue = reader.ReadInt32(),
                    GrantDate = DateTime.FromBinary(reader.ReadInt64()),
                    GrantTime = System.TimeSpan.FromTicks(reader.ReadInt64()),
                    hasTime = reader.ReadBoolean()
                };
                if (state.hasTime)
                {
                    Debug.Log("Time granted: " + state.GrantDate.ToString());
                    Debug.Log("Time to use: " + state.GrantTime.TotalSeconds.ToString() + " seconds");
                }
                
                return state;
            }
        }

        /// <summary>
        /// Currency or virtual good balance pair. LocalValue minus CloudValue is the change not yet
        /// sent, which Cloud_UpdateCurrencies uploads.
        /// </summary>
        private class CurrencyValue
        {
            public int LocalValue;
            public int CloudValue;
            public CurrencyValue()
            {
            }
        }

        /// <summary>
        /// One queued single-bit change to a user data key. It stays in BitData until
        /// Cloud_UpdateBits gets a successful reply; Operation is stored in JSON as its integer
        /// value under task.
        /// </summary>
        private class BitValue
        {
            public string KeyName;
            public int BitIndex;
            public BitOperation Operation;
            public BitValue()
            {
            }
            public JSON ToJSON()
            {
                JSON json = new JSON();
                json["key"] = KeyName;
                json["index"] = BitIndex;
                json["task"] = (int)Operation;
                return json;
            }
            public void FromJson(JSON json)
            {
                KeyName = json.HasField("key") ? json.ToString("key") : string.Empty;
                BitIndex = json.HasField("index") ? json.ToInt("index") : 0;
                Operation = (BitOperation)(json.HasField("task") ? json.ToInt("task") : 0);
            }
        }

        /// <summary>
        /// Queued replacement of a whole bit string. Cloud_UpdateBits sends these before any
        /// BitValue entries and drops each on success.
        /// </summary>
        private class BitField
        {
            public string KeyName;
            public string KeyValue;
            public BitField()
            {
            }
            public JSON ToJSON()
            {
                JSON json = new JSON();
                json["key"] = KeyName;
                json["value"] = KeyValue;
                return json;
            }
            public void FromJson(JSON json)
            {
                KeyName = json.HasField("key") ? json.ToString("key") : string.Empty;
                KeyValue = json.HasField("value") ? json.ToString("value") : string.Empty;
            }
        }

        /// <summary>
        /// Statistic pair. Stored decides in Cloud_SetUserStatistics whether a change is sent to
        /// the server or merely marked as synced.
        /// </summary>
        private class GameStatisticsValue
        {
            public int LocalValue;
            public int CloudValue;
            public DataStored Stored;

            public GameStatisticsValue()
            {
            }
        }

        /// <summary>
        /// User data is kept as text. Type decides which SetUserData overload and which getter
        /// accept an entry, and bit-string keys hold uppercase hexadecimal text read by the bit
        /// methods.
        /// </summary>
        private class UserDataValue
        {
            public string LocalValue;
            public string CloudValue;
            public GameDataType Type;
            public DataStored Stored;

            public UserDataValue()
            {
            }
        }

        /// <summary>
        /// Game data holds a single value. Only entries whose Stored is Cloud or ManualCloud are
        /// written to the file; the rest come from the configuration on every load.
        /// </summary>
        private class GameDataValue
        {
            public string Value;
            public GameDataType Type;
            public DataStored Stored;

            public GameDataValue()
            {
            }
        }

        // claim reward data (game download)
        private class CashReward
        {
            /// <summary>
            /// Title is shown in the delivery dialog, InstallId identifies the reward, and Currency
            /// with Reward give what DeliverReward pays out.
            /// </summary>
            public string Title;
            public string InstallId;
            public string Currency;
            public int Reward;
            /// <summary>
            /// R after ClaimReward and D after DeliverReward; HasRewarded and CheckRewardStates
            /// compare these exact strings.
            /// </summary>
            public string State;

            public CashReward()
            {
            }
            public JSON ToJSON()
            {
                JSON json = new JSON();
                json["title"] = Title;
                json["id"] = InstallId;
                json["currency"] = Currency;
                json["reward"] = Reward;
                json["state"] = State;
                return json;
            }
            public void FromJSON(JSON json)
            {
                Title = json.HasField("title") ? json.ToString("title") : string.Empty;
                InstallId = json.HasField("id") ? json.ToString("id") : string.Empty;
                Currency = json.HasField("currency") ? json.ToString("currency") : string.Empty;
                Reward = json.HasField("reward") ? json.ToInt("reward") : 0;
                State = json.HasField("state") ? json.ToString("state") : string.Empty;
            }
            /// <summary>
            /// Field order must match Load. The four strings are written length-prefixed by
            /// BinaryWriter, which throws on a null string, so every field must be set before
            /// saving.
            /// </summary>
            public void Save(System.IO.BinaryWriter writer)
            {
                Debug.Log("CashReward: " + InstallId + " : " + Currency + " : " + Reward + " | " + State);
                writer.Write(Title);
                writer.Write(InstallId);
                writer.Write(Currency);
                writer.Write(Reward);
                writer.Write(State);
            }
            public static CashReward Load(BinaryReader reader)
            {
                CashReward state = new CashReward
                {
                    Title = reader.ReadString(),
                    InstallId = reader.ReadString(),
                    Currency = reader.ReadString(),
                    Reward = reader.ReadInt32(),
                    State = reader.ReadString(),
                };
                return state;
            }
        }








        /// <summary>
        /// Private, so every instance is created and filled by Get.
        /// </summary>
        private Inventory(string id)
        {
            this.Id = id;
        }
        public void DebugItemStates()
        {
            Debug.Log("INVENTORY: " + this.Id);
            foreach(string key in this.Items.Keys)
            {
                Debug.Log("ITEM: " + key + "\n" + this.Items[key].ToString());
            }
        }
        /// <summary>
        /// While set, _UpdateState sends nothing to the cloud; UpdateState still runs the revoke
        /// check.
        /// </summary>
        public static bool Paused { get; set; }

        #region Async Tasks
        /// <summary>
        /// Number of cloud requests started for this record whose callbacks have not yet run.
        /// </summary>
        private int taskCount = 0;
        /// <summary>
        /// Set when any finished request changed the state since the last flush in DecTask.
        /// </summary>
        private bool taskChanges;
        private object taskLock = new object();
        /// <summary>
        /// Called before each CloudService request, so the count covers that request until its
        /// callback calls DecTask.
        /// </summary>
        private void AddTask()
        {
            lock(taskLock)
            {
                taskCount++;
            }
        }
        /// <summary>
        /// Every callback, success or error, must call this exactly once, or the count never
        /// returns to zero and the batch is never saved. Example: three requests start, the first
        /// succeeds and the other two fail; on the third completion the count is 0 and taskChanges
        /// is true, so the file is written and the event raised once.
        /// </summary>
        private void DecTask(bool hasChanges)
        {
            lock(taskLock)
            {
                if (hasChanges)
                    taskChanges = true;
                taskCount--;
                if (taskCount == 0 && taskChanges)
                {
                    taskChanges = false;
                    // Saving inside the lock keeps other AddTask or DecTask calls from changing
                    // the counter while the flush runs.
                    _SaveState();
                    CallInventoryStateChanged();
                }
            }
        }
        #endregion

        #region Inventory Cache
        /// <summary>
        /// Cache keyed by user id. It is public, and Get, Remove and Rename all change it.
        /// </summary>
        public static Dictionary<string, Inventory> inventories = new Dictionary<string, Inventory>();

        public string Id { get; private set; }

        /// <summary>
        /// Returns the cached record, or builds one: InitState first creates every configured key
        /// with its default, then _LoadState overwrites values from the file, so keys added to the
        /// configuration also appear for old saves. Null or empty ids give null and nothing is
        /// cached.
        /// </summary>
        public static Inventory Get(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (inventories.ContainsKey(id))
                    return inventories[id];
                Inventory inventory = new Inventory(id);
                inventory.InitState();
                inventory._LoadState();
                inventories.Add(id, inventory);
                return inventory;
            }
            return null;
        }

        /// <summary>
        /// Always saves and releases the previous Current first. For a null or empty id Current
        /// ends up null and no connect event fires; otherwise the login data is applied before
        /// UserConnected is raised.
        /// </summary>
        public static void Connect(string id)
        {
            Inventory.Disconnect();
            Inventory.Current = Inventory.Get(id);
            // update login keys
            if (Inventory.Current != null)
            {
                // UserProfile.Get supplies the login data; UpdateLoginData looks the record up
                // again by the profile's UserId.
                Inventory.UpdateLoginData(UserProfile.Get(id));
                Inventory.CallUserConnected(Inventory.Current);
            }
                
        }
        /// <summary>
        /// Writes the file, raises UserDisconnected and only then clears Current. Does nothing when
        /// no user is connected.
        /// </summary>
        public static void Disconnect()
        {
            if (Current != null)
            {
                Current._SaveState();
                Inventory.CallUserDisconnected(Inventory.Current.Id);
                Inventory.Current = null;
            }
        }
        /// <summary>
        /// Drops both the cached record and its file. Current is not changed here.
        /// </summary>
        public static void Remove(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (inventories.ContainsKey(id))
                    inventories.Remove(id);
                string filename = FileName(id);
                if (File.Exists(filename))
                    File.Delete(filename);
            }
        }
        /// <summary>
        /// Counts a record as present when it is cached or its file exists, without loading it.
        /// </summary>
        public static bool HasInventory(string userId)
        {
            if (!string.IsNullOrEmpty(userId))
                return inventories.ContainsKey(userId) || File.Exists(FileName(userId));
            return false;
        }

        /// <summary>
        /// Does nothing unless the source exists and the target does not, so an existing target is
        /// never overwritten. After the move, Remove clears the source cache entry and finds no
        /// file left to delete; the target is read from the moved file on its next Get.
        /// </summary>
        public static void Rename(string sourceId, string targetId)
        {
            Debug.Log("Inventory.RenameAccount() from: " + sourceId + " to: " + targetId);
            if (Inventory.HasInventory(sourceId) && !Inventory.HasInventory(targetId))
            {
                string sourceFilename = FileName(sourceId);
                string targetFilename = FileName(targetId);
                // A cached inventory is saved first, so its file exists and holds its latest state.
                if (inventories.ContainsKey(sourceId))
                    inventories[sourceId]._SaveState();
                // File.Move throws if the target file exists; the HasInventory check on the target
                // already rules that out.
                File.Move(sourceFilename, targetFilename);
                Inventory.Remove(sourceId);
            }
        }

        /// <summary>
        /// Erases all state data/records/data
        /// </summary>
        private void ResetState()
        {
            // Clears the five dictionaries; RewardData, BitData and BitFields keep their entries.
            this.Items.Clear();
            this.Statistics.Clear();
            this.UserData.Clear();
            this.GameData.Clear();
            this.Currencies.Clear();

        }
        /// <summary>
        /// Create empty state, based on configuration (start over)
        /// </summary>
        private void InitState()
        {
            // The reset comes first, so the Init steps start from empty dictionaries and each adds
            // the keys the configuration lists.
            this.ResetState();
            this.InitItems();
            this.InitCurrencies();
            this.InitUserData();
            this.InitGameData();
            this.InitStatistics();
        }
        /// <summary>
        /// Initialize items, based on the catalog items in configuration
        /// </summary>
        private void InitItems()
        {
            // Catalog items with an empty ItemId are skipped, and a repeated ItemId keeps its
            // first entry.
            EconomySettings settings = EconomySettings.Settings;
            foreach (CatalogItem catalogItem in settings.GetCatalogItems())
            {
                if (!string.IsNullOrEmpty(catalogItem.ItemId))
                {
                    if (!this.Items.ContainsKey(catalogItem.ItemId))
                    {
                        Inventory.ItemState state = new Inventory.ItemState();
                        state.LocalValue = catalogItem.InitialCount;
                        state.CloudValue = catalogItem.InitialCount;
                        // A grant date a year back with zero time makes HasTime false, so no item
                        // starts with an active grant.
                        state.GrantDate = System.DateTime.Now.AddYears(-1);
                        state.GrantTime = System.TimeSpan.Zero;
                        this.Items.Add(catalogItem.ItemId, state);
                    }
                }
            }
        }
        /// <summary>
        /// Sets only LocalValue to 0. CloudValue is kept, so the next Cloud_UpdateItems sees the
        /// cloud count above the local one and reports the difference as consumed.
        /// </summary>
        public void ResetItem(string itemId)
        {
            if(this.HasItem(itemId))
            {
                this.Items[itemId].LocalValue = 0;
            }
        }
        /// <summary>
        /// Initialize currencies, based on the currency items in configuration
        /// </summary>
        private void InitCurrencies()
        {
            // Null entries and empty ids are skipped, and an id already present keeps its first
            // values.
            EconomySettings settings = EconomySettings.Settings;
            foreach (VirtualCurrency currency in settings.currencies)
            {
                if ((currency != null) && !string.IsNullOrEmpty(currency.Id))
                {
                    if (!this.Currencies.ContainsKey(currency.Id))
                    {
                        Inventory.CurrencyValue state = new Inventory.CurrencyValue
                        {
                            LocalValue = currency.InitialCount,
                            CloudValue = currency.InitialCount
                        };
                        this.Currencies.Add(currency.Id, state);
                    }
                }
            }
        }
        /// <summary>
        /// Initialize VirtualGoods, based on the VirtualGoods in configuration
        /// </summary>
        private void InitVirtualGoods()
        {
            // Virtual goods share the Currencies dictionary with currencies, keyed by the good's
            // Id, and start with InitialCount in both copies.
            EconomySettings settings = EconomySettings.Settings;
            foreach (VirtualGood virtualGood in settings.virtualGoods)
            {
                if (!string.IsNullOrEmpty(virtualGood.Id))
                {
                    if (!this.Currencies.ContainsKey(virtualGood.Id))
                    {
                        Inventory.CurrencyValue state = new Inventory.CurrencyValue();
                        state.LocalValue = virtualGood.InitialCount;
                        state.CloudValue = virtualGood.InitialCount;
                        this.Currencies.Add(virtualGood.Id, state);
                    }
                }
            }
        }
        /// <summary>
        /// Initialize userdata
        /// </summary>
        private void InitUserData()
        {
            // For an id already present, which after ResetState only happens when the
            // configuration repeats an id, the later entry's Type and Stored replace the earlier
            // ones while the first value is kept.
            EconomySettings settings = EconomySettings.Settings;
            foreach (EldeTo.UserDataValue item in settings.GetUserData())
            {
                if (!string.IsNullOrEmpty(item.Id))
                {
                    if (!this.UserData.ContainsKey(item.Id))
                    {
                        Inventory.UserDataValue state = new Inventory.UserDataValue();
                        state.LocalValue = item.Value;
                        state.CloudValue = item.Value;
                        state.Type = item.Type;
                        state.Stored = item.Stored;
                        this.UserData.Add(item.Id, state);
                    }
                    else
                    {
                        this.UserData[item.Id].Stored = item.Stored;
                        this.UserData[item.Id].Type = item.Type;
                    }
                }
            }
        }
        /// <summary>
        /// Initialize gamedata
        /// </summary>
        private void InitGameData()
        {
            // Same rules as InitUserData: new ids take value, Type and Stored from the
            // configuration, repeated ids only update Type and Stored.
            EconomySettings settings = EconomySettings.Settings;
            foreach (EldeTo.GameDataValue item in settings.GetGameData())
            {
                if (!string.IsNullOrEmpty(item.Id))
                {
                    if (!this.GameData.ContainsKey(item.Id))
                    {
                        Inventory.GameDataValue state = new Inventory.GameDataValue();
                        state.Value = item.Value;
                        state.Type = item.Type;
                        state.Stored = item.Stored;
                        this.GameData.Add(item.Id, state);
                    }
                    else
                    {
                        this.GameData[item.Id].Stored = item.Stored;
                        this.GameData[item.Id].Type = item.Type;
                    }
                }
            }
        }



        /// <summary>
        /// Merge all from another inventory
        /// </summary>
        /// <param name="id">UserID</param>
        private void _Merge(string id)
        {
            // Folds the record of id into this one. Get loads or creates that record, so an
            // unknown id merges its configured defaults. Only item keys already in this record are
            // visited. Nothing is saved here; the result is written by the next save.
            Inventory target = Inventory.Get(id);
            foreach (string key in target.Currencies.Keys)
            {
                Inventory.CurrencyValue value = target.Currencies[key];
                if(this.Currencies.ContainsKey(key))
                {
                    // Only LocalValue grows, so the merged amount counts as a local gain that the
                    // next Cloud_UpdateCurrencies sends with Cloud_AddCurrency. A currency found
                    // only in the other record is copied with both of its values.
                    this.Currencies[key].LocalValue += value.LocalValue;
                }
                else
                {
                    Inventory.CurrencyValue source = new Inventory.CurrencyValue
                    {
                        CloudValue = value.CloudValue,
                        LocalValue = value.LocalValue
                    };
                    this.Currencies.Add(key, source);
                }
            }

            foreach (string key in this.Items.Keys)
            {
                Inventory.ItemState nowState = target.Items.ContainsKey(key) ? target.Items[key] : null;
                Inventory.ItemState thisState = this.Items.ContainsKey(key) ? this.Items[key] : null;
                if (nowState != null && thisState != null)
                {
                    // CloudValue stays as it was. Example: this item at local 2, cloud 2 and the
                    // other at local 3 gives local 5, cloud 2, which Cloud_UpdateItems does not
                    // send because only a cloud count above the local one is uploaded.
                    thisState.LocalValue += nowState.LocalValue;
                    // Bit 1 means the other record has a grant flag, bit 2 means this one has.
                    // Example: other active and this not gives 1, and the other grant is copied
                    // whole; 2 keeps this grant; 3 takes the later date and the longer time
                    // separately.
                    int hasTime = ((nowState.hasTime ? 1 : 0) | (thisState.hasTime ? 2 : 0));
                    switch (hasTime)
                    {
                        case 0:
                            // no time
                            break;
                        case 1:
                            // target has time
                            thisState.hasTime = nowState.hasTime;
                            thisState.GrantDate = nowState.GrantDate;
                            thisState.GrantTime = nowState.GrantTime;
                            break;
                        case 2:
                            // source has time
                            break;
                        case 3:
                            // both have times
                            thisState.hasTime = nowState.hasTime;
                            // choose latest time
                            thisState.GrantDate = (nowState.GrantDate > thisState.GrantDate) ? nowState.GrantDate : thisState.GrantDate;
                            thisState.GrantTime = (nowState.GrantTime > thisState.GrantTime) ? nowState.GrantTime : thisState.GrantTime;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Merge all from another inventory
        /// </summary>
        /// <param name="id">UserID</param>
        public static void Merge(string id)
        {
            // Merges only into Current, and never merges Current with itself or with an empty id.
            if (Inventory.Current != null && !string.IsNullOrEmpty(id) && !string.Equals(Inventory.Current.Id, id))
                Inventory.Current._Merge(id);
        }
        /// <summary>
        /// Initialize statistics
        /// </summary>
        private void InitStatistics()
        {
            // Statistics with an empty id are skipped; a repeated id only has Stored refreshed
            // from the later entry.
            EconomySettings settings = EconomySettings.Settings;
            foreach (GameStatistic item in settings.statistics)
            {
                if (!string.IsNullOrEmpty(item.Id))
                {
                    if (!this.Statistics.ContainsKey(item.Id))
                    {
                        Inventory.GameStatisticsValue state = new Inventory.GameStatisticsValue();
                        state.LocalValue = item.Value;
                        state.CloudValue = item.Value;
                        state.Stored = item.Stored;
                        this.Statistics.Add(item.Id, state);
                    }
                    else
                    {
                        this.Statistics[item.Id].Stored = item.Stored;
                    }
                }
            }
        }
        /// <summary>
        /// An empty id gives an empty path. Otherwise the id is passed through Encode and placed in
        /// the name inv_ followed by the encoded id, with .json or .dat chosen by UseJsonFile,
        /// under Application.persistentDataPath.
        /// </summary>
        private static string FileName(string id)
        {
            if (string.IsNullOrEmpty(id))
                return string.Empty;
            string encoded = id.Encode();
            return Path.Combine(Application.persistentDataPath, "inv_" + encoded + (Inventory.UseJsonFile ? ".json" : ".dat"));
        }

        /// <summary>
        /// FileMode.Create truncates any old file, so each save rewrites it whole. Failures are
        /// logged and swallowed, and callers get no signal of them.
        /// </summary>
        private void _SaveState()
        {
            if (!string.IsNullOrEmpty(this.Id))
            {
                Debug.Log("Inventory.SaveState(" + this.Id + ")");
                try
                {
                    using (Stream stream = File.Open(Inventory.FileName(this.Id), FileMode.Create, FileAccess.Write))
                    {
                        if (Inventory.UseJsonFile)
                            this.SaveStateActionJson(stream);
                        else
                            this.SaveStateAction(stream);
                    }
                    Debug.Log("Inventory.SaveState() - Success");
                }
                catch (Exception exception)
                {
                    Debug.Log("Inventory.SaveState() - failed to save: " + exception.Message);
                }
            }

        }

        public string ToJsonString()
        {
            return this.ToJson().serialized;
        }
        /// <summary>
        /// Items go in an object keyed by item id, while the other sections are arrays of small
        /// objects that carry their own key; FromJson reads the same field names. Bit queues and
        /// rewards are included, so the JSON file keeps edits not yet sent.
        /// </summary>
        public JSON ToJson()
        {
            JSON json = new JSON();
            Dictionary<string, JSON> items = new Dictionary<string, JSON>();
            foreach (string key in this.Items.Keys)
            {
                items.Add(key, this.Items[key].ToJSON());
            }
            json["items"] = items;

            List<JSON> currencies = new List<JSON>();
            foreach (string key in this.Currencies.Keys)
            {
                JSON currency = new JSON();
                currency["currency"] = key;
                currency["local"] = this.Currencies[key].LocalValue;
                currency["cloud"] = this.Currencies[key].CloudValue;
                currencies.Add(currency);
            }
            json["currencies"] = currencies;

            List<JSON> stats = new List<JSON>();
            foreach (string key in this.Statistics.Keys)
            {
                JSON stat = new JSON();
                stat["key"] = key;
                stat["local"] = this.Statistics[key].LocalValue;
                stat["cloud"] = this.Statistics[key].CloudValue;
                stats.Add(stat);
            }
            json["stats"] = stats;

            List<JSON> userData = new List<JSON>();
            foreach (string key in this.UserData.Keys)
            {
                JSON userDataValue = new JSON();
                userDataValue["key"] = key;
                userDataValue["local"] = this.UserData[key].LocalValue;
                userDataValue["cloud"] = this.UserData[key].CloudValue;
                userData.Add(userDataValue);
            }
            json["userdata"] = userData;

            List<JSON> gameData = new List<JSON>();
            foreach (string key in this.GameData.Keys)
            {
                // Only Cloud or ManualCloud game data is written; other game data is rebuilt from
                // the configuration on load.
                if (this.GameData[key].Stored == DataStored.Cloud || this.GameData[key].Stored == DataStored.ManualCloud)
                {
                    JSON gameDataValue = new JSON();
                    gameDataValue["key"] = key;
                    gameDataValue["value"] = this.GameData[key].Value;
                    gameData.Add(gameDataValue);
                }
            }
            json["gamedata"] = gameData;

            List<JSON> rewards = new List<JSON>();
            foreach(CashReward reward in this.RewardData)
            {
                rewards.Add(reward.ToJSON());
            }
            json["rewards"] = rewards;

            List<JSON> bits = new List<JSON>();
            foreach(BitValue bit in this.BitData)
            {
                bits.Add(bit.ToJSON());
            }
            json["bits"] = bits;

            List<JSON> bfields = new List<JSON>();
            foreach (BitField bfield in this.BitFields)
            {
                bfields.Add(bfield.ToJSON());
            }
            json["bfields"] = bfields;
            return json;
        }
        public void FromJsonString(string json)
        {
            this.FromJson(new JSON(json));
        }
        /// <summary>
        /// Each section is applied only when present. Items, currencies and statistics add unknown
        /// keys; user data and game data only update keys the configuration created; rewards, bits
        /// and bit fields replace their lists.
        /// </summary>
        public void FromJson(JSON json)
        {
            if (json.HasField("items"))
            {
                JSON items = json.ToJSON("items");
                foreach (string key in items.fields.Keys)
                {
                    if (this.Items.ContainsKey(key))
                    {
                        // An existing state is overwritten field by field, and missing fields take
                        // the ItemState.FromJSON defaults rather than the configured ones.
                        this.Items[key].FromJSON(items.ToJSON(key));
                    }
                    else
                    {
                        Inventory.ItemState item = new Inventory.ItemState();
                        item.FromJSON(items.ToJSON(key));
                        this.Items.Add(key, item);
                    }
                }
            }

            if (json.HasField("currencies"))
            {
                JSON[] currencies = json.ToArray<JSON>("currencies");
                foreach (JSON currency in currencies)
                {

                    string key = currency.ToString("currency");
                    if (this.Currencies.ContainsKey(key))
                    {
                        this.Currencies[key].LocalValue = currency.ToInt("local");
                        this.Currencies[key].CloudValue = currency.ToInt("cloud");
                    }
                    else
                    {
                        Inventory.CurrencyValue value = new Inventory.CurrencyValue
                        {
                            LocalValue = currency.ToInt("local"),
                            CloudValue = currency.ToInt("cloud")
                        };
                        this.Currencies.Add(key, value);
                    }
                }
            }

            if (json.HasField("stats"))
            {
                JSON[] stats = json.ToArray<JSON>("stats");
                foreach (JSON stat in stats)
                {

                    string key = stat.ToString("key");
                    if (this.Statistics.ContainsKey(key))
                    {
                        this.Statistics[key].LocalValue = stat.ToInt("local");
                        this.Statistics[key].CloudValue = stat.ToInt("cloud");
                    }
                    else
                    {
                        // Statistics not in the configuration are kept with Stored set to Cloud,
                        // so their later changes are uploaded.
                        Inventory.GameStatisticsValue value = new Inventory.GameStatisticsValue
                        {
                            Stored = DataStored.Cloud,
                            LocalValue = stat.ToInt("local"),
                            CloudValue = stat.ToInt("cloud")
                        };
                        this.Statistics.Add(key, value);
                    }
                }
            }

            if (json.HasField("userdata"))
            {
                JSON[] userdata = json.ToArray<JSON>("userdata");
                foreach (JSON data in userdata)
                {

                    string key = data.ToString("key");
                    // Unknown user data keys are ignored, so only configured keys survive a load.
                    if (this.UserData.ContainsKey(key))
                    {
                        this.UserData[key].LocalValue = data.ToString("local");
                        this.UserData[key].CloudValue = data.ToString("cloud");
                    }
                }
            }

            if (json.HasField("gamedata"))
            {
                JSON[] gamedata = json.ToArray<JSON>("gamedata");
                foreach (JSON data in gamedata)
                {

                    string key = data.ToString("key");
                    if (this.GameData.ContainsKey(key))
                    {
                        this.GameData[key].Value = data.ToString("value");
                    }
                }
            }

            if (json.HasField("rewards"))
            {
                // Cleared only when the section exists; a file without a rewards section leaves
                // the record's list as it was.
                this.RewardData.Clear();
                JSON[] rewards = json.ToArray<JSON>("rewards");
                foreach (JSON data in rewards)
                {
                    CashReward reward = new CashReward();
                    reward.FromJSON(data);
                    this.RewardData.Add(reward);
                }
            }

            if (json.HasField("bits"))
            {
                this.BitData.Clear();
                JSON[] bits = json.ToArray<JSON>("bits");
                foreach (JSON data in bits)
                {
                    BitValue bit = new BitValue();
                    bit.FromJson(data);
                    this.BitData.Add(bit);
                }
            }

            if (json.HasField("bfields"))
            {
                this.BitFields.Clear();
                JSON[] bfields = json.ToArray<JSON>("bfields");
                foreach (JSON data in bfields)
                {
                    BitField bfield = new BitField();
                    bfield.FromJson(data);
                    this.BitFields.Add(bfield);
                }
            }
        }
        /// <summary>
        /// Chooses the format for both saving and loading, and the file extension that FileName
        /// builds.
        /// </summary>
        private static bool UseJsonFile = true;

        private void SaveStateActionJson(Stream stream)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                // Disposing the StreamWriter also closes the stream opened by _SaveState.
                writer.Write(this.ToJsonString());
            }
        }
        /// <summary>
        /// Binary format: for each section a count followed by key and values. LoadStateAction
        /// reads the sections in exactly this order, so both must change together.
        /// </summary>
        private void SaveStateAction(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(this.Items.Keys.Count);
                foreach (string key in this.Items.Keys)
                {
                    writer.Write(key);
                    this.Items[key].Save(writer);
                }
                writer.Write(this.Currencies.Keys.Count);
                foreach (string key in this.Currencies.Keys)
                {
                    writer.Write(key);
                    writer.Write(this.Currencies[key].LocalValue);
                    writer.Write(this.Currencies[key].CloudValue);
                }
                writer.Write(this.Statistics.Keys.Count);
                foreach (string key in this.Statistics.Keys)
                {
                    writer.Write(key);
                    writer.Write(this.Statistics[key].LocalValue);
                    writer.Write(this.Statistics[key].CloudValue);
                }
                writer.Write(this.UserData.Keys.Count);
                foreach (string key in this.UserData.Keys)
                {
                    writer.Write(key);
                    writer.Write(this.UserData[key].LocalValue);
                    writer.Write(this.UserData[key].CloudValue);
                }
                // Counted first because the count precedes the entries and only Cloud or
                // ManualCloud entries are written.
                int count = 0;
                foreach (string key in this.GameData.Keys)
                {
                    if (this.GameData[key].Stored == DataStored.Cloud || this.GameData[key].Stored == DataStored.ManualCloud)
                        count++;
                }
                writer.Write(count);
                foreach (string key in this.GameData.Keys)
                {
                    if (this.GameData[key].Stored == DataStored.Cloud || this.GameData[key].Stored == DataStored.ManualCloud)
                    {
                        writer.Write(key);
                        writer.Write(this.GameData[key].Value);
                    }
                }
                // save rewards
                writer.Write(this.RewardData.Count);
                foreach(CashReward reward in this.RewardData)
                {
                    reward.Save(writer);
                }
            }
        }
        /// <summary>
        /// A missing file leaves the configured defaults in place. On a read error the exception is
        /// logged, and any values applied before it stay.
        /// </summary>
        private void _LoadState()
        {
            if (!string.IsNullOrEmpty(this.Id))
            {
                string filename = Inventory.FileName(this.Id);
                if (File.Exists(filename))
                {
                    Debug.Log("Inventory.LoadState(" + this.Id + ")");
                    try
                    {
                        // The stream is disposed when LoadStateActionJson or LoadStateAction
                        // returns.
                        using (Stream stream = File.Open(Inventory.FileName(this.Id), FileMode.Open, FileAccess.Read))
                        {
                            if (Inventory.UseJsonFile)
                                this.LoadStateActionJson(stream);
                            else
                                this.LoadStateAction(stream);
                        }
                        Debug.Log("Inventory.LoadState() - Success");
                    }
                    catch (Exception exception)
                    {
                        Debug.Log("Inventory.LoadState() - failed to load: " + exception.Message);
                    }
                }
            }
        }

        private void LoadStateActionJson(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                this.FromJsonString(reader.ReadToEnd());
            }
        }
        /// <summary>
        /// Loaded items replace the whole state object, while currencies and statistics only update
        /// values on existing entries or add new ones.
        /// </summary>
        private void LoadStateAction(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                int itemCount = reader.ReadInt32();
                for (int i = 0; i < itemCount; i++)
                {
                    string key = reader.ReadString();
                    Inventory.ItemState state = Inventory.ItemState.Load(reader);
                    if (this.HasItem(key))
                        this.Items[key] = state;
                    else
                        this.Items.Add(key, state);
                }
                int currencyCount = reader.ReadInt32();
                for (int i = 0; i < currencyCount; i++)
                {
                    string key = reader.ReadString();
                    int localValue = reader.ReadInt32();
                    int cloudValue = reader.ReadInt32();
                    if (this.Currencies.ContainsKey(key))
                    {
                        this.Currencies[key].LocalValue = localValue;
                        this.Currencies[key].CloudValue = cloudValue;
                    }
                    else
                        this.Currencies.Add(key, new Inventory.CurrencyValue
                        {
                            LocalValue = localValue,
                            CloudValue = cloudValue
                        });
                    Debug.Log("Load(" + this.Id + ") [" + key + "] = (" + this.Currencies[key].LocalValue + "," + this.Currencies[key].CloudValue + ")");
                }
                int statCount = reader.ReadInt32();
                for (int i = 0; i < statCount; i++)
                {
                    string key = reader.ReadString();
                    int localValue = reader.ReadInt32();
                    int cloudValue = reader.ReadInt32();
                    if (this.Statistics.ContainsKey(key))
                    {
                        this.Statistics[key].LocalValue = localValue;
                        this.Statistics[key].CloudValue = cloudValue;
                    }
                    else
                        this.Statistics.Add(key, new Inventory.GameStatisticsValue
                        {
                            LocalValue = localValue,
                            CloudValue = cloudValue
                        });
                    Debug.Log("Load(" + this.Id + ") [" + key + "] = (" + this.Statistics[key].LocalValue + "," + this.Statistics[key].CloudValue + ")");
                }
                int userDataCount = reader.ReadInt32();
                for (int i = 0; i < userDataCount; i++)
                {
                    string key = reader.ReadString();
                    string localValue = reader.ReadString();
                    string cloudValue = reader.ReadString();
                    // The values of unknown keys are still read, which keeps the stream aligned
                    // for the next entry and section.
                    if (this.UserData.ContainsKey(key))
                    {
                        this.UserData[key].LocalValue = localValue;
                        this.UserData[key].CloudValue = cloudValue;
                    }
                }
                int gameDataCount = reader.ReadInt32();
                for (int i = 0; i < gameDataCount; i++)
                {
                    string key = reader.ReadString();
                    string value = reader.ReadString();
                    if (this.GameData.ContainsKey(key))
                    {
                        this.GameData[key].Value = value;
                    }
                }
                // load rewards
                int rewardCount = reader.ReadInt32();
                // The reward list is rebuilt from the file after being cleared.
                this.RewardData.Clear();
                for (int i = 0; i < rewardCount; i++)
                {
                    this.RewardData.Add(CashReward.Load(reader));
                }
            }
        }
        #endregion

        #region Api
        /// <summary>
        /// Keyed by catalog item id; the following dictionaries are keyed by currency, statistic
        /// and data ids in the same way.
        /// </summary>
        private Dictionary<string, ItemState> Items = new Dictionary<string, ItemState>();
        private Dictionary<string, CurrencyValue> Currencies = new Dictionary<string, CurrencyValue>();
        /// <summary>
        /// Bit edits waiting to be sent. They are saved in the JSON file and drained by
        /// Cloud_UpdateBits.
        /// </summary>
        private List<BitValue> BitData = new List<BitValue>();
        private List<BitField> BitFields = new List<BitField>();
        private Dictionary<string, GameStatisticsValue> Statistics = new Dictionary<string, GameStatisticsValue>();
        private Dictionary<string, UserDataValue> UserData = new Dictionary<string, UserDataValue>();
        private Dictionary<string, GameDataValue> GameData = new Dictionary<string, GameDataValue>();

        /// <summary>
        /// Download rewards, each identified by InstallId; ClaimReward keeps at most one entry per
        /// id.
        /// </summary>
        private List<CashReward> RewardData = new List<CashReward>();

        public bool HasGameData(string key)
        {
            return GameData.ContainsKey(key);
        }

        /// <summary>
        /// Integer values are parsed. RandomInteger values of the form a-b give
        /// UnityEngine.Random.Range(a, b), whose upper bound is excluded, so 5-10 yields 5 to 9.
        /// Text with a negative bound splits into more than two parts and gives the default, as do
        /// parse failures, other types and unknown keys.
        /// </summary>
        public int GetGameDataInt(string key, int defaultValue = 0)
        {
            if (this.GameData.ContainsKey(key))
            {
                if (this.GameData[key].Type == GameDataType.Integer)
                {
                    int value = 0;
                    if (int.TryParse(this.GameData[key].Value, out value))
                        return value;
                }
                else if (this.GameData[key].Type == GameDataType.RandomInteger)
                {
                    int a = 0;
                    int b = 0;
                    string[] tok = this.GameData[key].Value.Split('-');
                    if (tok != null && tok.Length == 2)
                    {
                        if(int.TryParse(tok[0], out a) && int.TryParse(tok[1], out b))
                        {
                            return UnityEngine.Random.Range(a, b);
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the value only for String entries; any other type or an unknown key gives the
        /// default.
        /// </summary>
        public string GetGameDataString(string key, string defaultValue = "")
        {
            if (this.GameData.ContainsKey(key) && this.GameData[key].Type == GameDataType.String)
                return this.GameData[key].Value;
            return defaultValue;
        }

        /// <summary>
        /// Float parsing follows the current culture's number format. The float overload of
        /// Random.Range includes both ends, so 1.5-3 gives a value from 1.5 to 3.
        /// </summary>
        public float GetGameDataSingle(string key, float defaultValue = 0.0F)
        {
            if (this.GameData.ContainsKey(key))
            {
                if (this.GameData[key].Type == GameDataType.Float)
                {
                    float value = 0;
                    if (float.TryParse(this.GameData[key].Value, out value))
                        return value;
                }
                else if (this.GameData[key].Type == GameDataType.RandomFloat)
                {
                    float a = 0;
                    float b = 0;
                    string[] tok = this.GameData[key].Value.Split('-');
                    if (tok != null && tok.Length == 2)
                    {
                        if (float.TryParse(tok[0], out a) && float.TryParse(tok[1], out b))
                        {
                            return UnityEngine.Random.Range(a, b);
                        }
                    }
                }
            }
            return defaultValue;
        }

        public bool HasUserData(string key)
        {
            return this.UserData.ContainsKey(key);
        }

        /// <summary>
        /// Same rules as GetGameDataInt, applied to the local copy of the user data text.
        /// </summary>
        public int GetUserDataInt(string key, int defaultValue = 0)
        {
            if (this.UserData.ContainsKey(key))
            {
                if (this.UserData[key].Type == GameDataType.Integer)
                {
                    int value = 0;
                    if (int.TryParse(this.UserData[key].LocalValue, out value))
                        return value;
                }
                else if (this.UserData[key].Type == GameDataType.RandomInteger)
                {
                    int a = 0;
                    int b = 0;
                    string[] tok = this.UserData[key].LocalValue.Split('-');
                    if (tok != null && tok.Length == 2)
                    {
                        if (int.TryParse(tok[0], out a) && int.TryParse(tok[1], out b))
                        {
                            return UnityEngine.Random.Range(a, b);
                        }
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the local text whatever its Type, and an empty string for unknown keys.
        /// </summary>
        public string GetUserData(string key)
        {
            if (this.UserData.ContainsKey(key))
                return this.UserData[key].LocalValue;
            return string.Empty;
        }

        public string GetUserDataString(string key, string defaultValue = "")
        {
            if (this.UserData.ContainsKey(key) && this.UserData[key].Type == GameDataType.String)
                return this.UserData[key].LocalValue;
            return defaultValue;
        }

        /// <summary>
        /// Same rules as GetGameDataSingle, applied to the local copy of the user data text.
        /// </summary>
        public float GetUserDataSingle(string key, float defaultValue = 0.0F)
        {
            if (this.UserData.ContainsKey(key))
            {
                if (this.UserData[key].Type == GameDataType.Float)
                {
                    float value = 0;
                    if (float.TryParse(this.UserData[key].LocalValue, out value))
                        return value;
                }
                else if (this.UserData[key].Type == GameDataType.RandomFloat)
                {
                    float a = 0;
                    float b = 0;
                    string[] tok = this.UserData[key].LocalValue.Split('-');
                    if (tok != null && tok.Length == 2)
                    {
                        if (float.TryParse(tok[0], out a) && float.TryParse(tok[1], out b))
                        {
                            return UnityEngine.Random.Range(a, b);
                        }
                    }
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Maps one uppercase hexadecimal digit to 0 through 15; lowercase letters and any other
        /// character give 0.
        /// </summary>
        private char characterToValue(int c)
        {
            if(c >= '0' && c <= '9')
            {
                return (char)(c - '0');
            }
            else if(c >= 'A' && c <= 'F')
            {
                return (char)(10 + (c - 'A'));
            }
            return '\0';
        }
        /// <summary>
        /// Inverse of characterToValue for 0 through 15, producing uppercase digits; any other
        /// value gives '0'.
        /// </summary>
        private char valueToCharacter(int v)
        {
            if (v >= 0 && v <= 9)
            {
                return (char)(v + '0');
            }
            else if(v >= 10 && v <= 15)
            {
                return (char)(v - 10 + 'A');
            }
            return '0';
        }
        /// <summary>
        /// Each character of the text holds four bits, bit 0 being the lowest bit of the first
        /// character. Example: index 6 selects character 1 and bit 2; if that character is '3'
        /// (0011) it becomes '7' (0111). index / 4 must lie inside the string or the indexer
        /// throws. The edit is queued in BitData even when the key is unknown.
        /// </summary>
        public void AddBit(string key, int index)
        {
            if(this.UserData.ContainsKey(key))
            {
                string value = this.UserData[key].LocalValue;
                int byteIndex = index / 4;
                int bitIndex = index - (byteIndex * 4);
                char bitValue = this.characterToValue(value[byteIndex]);
                bitValue = (char)(bitValue | (1 << bitIndex));
                // Remove followed by Insert swaps exactly that one character, so the string length
                // never changes.
                this.UserData[key].LocalValue = value.Remove(byteIndex, 1).Insert(byteIndex, this.valueToCharacter(bitValue).ToString());
            }
            this.BitData.Add(new BitValue() { KeyName = key, BitIndex= index, Operation = BitOperation.Add });
        }
        /// <summary>
        /// Same addressing as AddBit, but clears the bit: with index 6 and character '7', the
        /// result is '3'. Neither this nor AddBit raises InventoryStateChanged or saves.
        /// </summary>
        public void DelBit(string key, int index)
        {
            if (this.UserData.ContainsKey(key))
            {
                string value = this.UserData[key].LocalValue;
                int byteIndex = index / 4;
                int bitIndex = index - (byteIndex * 4);
                char bitValue = this.characterToValue(value[byteIndex]);
                bitValue = (char)(bitValue & ~(1 << bitIndex));
                this.UserData[key].LocalValue = value.Remove(byteIndex, 1).Insert(byteIndex, this.valueToCharacter(bitValue).ToString());
            }
            this.BitData.Add(new BitValue() { KeyName = key, BitIndex = index, Operation = BitOperation.Del });
        }
        /// <summary>
        /// Sets the whole text locally when the key exists and always queues it in BitFields;
        /// Cloud_UpdateBits sends queued fields before any single-bit edits.
        /// </summary>
        public void InitBits(string key, string value)
        {
            if (this.UserData.ContainsKey(key))
            {
                this.UserData[key].LocalValue = value;
            }
            this.BitFields.Add(new BitField() { KeyName = key, KeyValue = value });
        }

        /// <summary>
        /// Uses the same addressing as AddBit; unknown keys give false, and an index past the
        /// text's end throws.
        /// </summary>
        public bool HasBit(string key, int index)
        {
            if(this.UserData.ContainsKey(key))
            {
                string value = this.UserData[key].LocalValue;
                int byteIndex = index / 4;
                int bitIndex = index - (byteIndex*4);
                char bitValue = this.characterToValue(value[byteIndex]);
                return ((bitValue & (1 << bitIndex)) == (1 << bitIndex));
            }
            return false;
        }

        /// <summary>
        /// Changes the value only when the stored Type is Integer. The number is stored as text and
        /// the event raised, but nothing is saved or sent until the next UpdateState and save.
        /// </summary>
        public void SetUserData(string key, int value)
        {
            Debug.Log("Inventory.SetUserData() userId: " + this.Id + " key: " + key + " data: " + value);
            if(this.UserData.ContainsKey(key) && this.UserData[key].Type == GameDataType.Integer)
            {
                this.UserData[key].LocalValue = value.ToString();
                Inventory.CallInventoryStateChanged();
            }
        }

        public void SetUserData(string key, string value)
        {
            Debug.Log("Inventory.SetUserData() userId: " + this.Id + " key: " + key + " data: " + value);
            if (this.UserData.ContainsKey(key) && this.UserData[key].Type == GameDataType.String)
            {
                this.UserData[key].LocalValue = value;
                Inventory.CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// The float is stored with ToString in the current culture, the same format
        /// GetUserDataSingle parses back.
        /// </summary>
        public void SetUserData(string key, float value)
        {
            Debug.Log("Inventory.SetUserData() userId: " + this.Id + " key: " + key + " data: " + value);
            if (this.UserData.ContainsKey(key) && this.UserData[key].Type == GameDataType.Float)
            {
                this.UserData[key].LocalValue = value.ToString();
                Inventory.CallInventoryStateChanged();
            }
        }
        
        public string[] GetStatisticKeys()
        {
            // A copy of the keys, so callers can change statistics while iterating it.
            List<string> keys = new List<string>(this.Statistics.Keys);
            return keys.ToArray();
        }

        public int GetStatistic(string key, int defaultValue = 0)
        {
            return (this.Statistics.ContainsKey(key) ? this.Statistics[key].LocalValue : defaultValue);
        }

        /// <summary>
        /// Unknown keys are ignored. The new local value differs from CloudValue until
        /// Cloud_SetUserStatistics sends it.
        /// </summary>
        public void SetStatistic(string key, int value)
        {
            if (this.Statistics.ContainsKey(key))
            {
                this.Statistics[key].LocalValue = value;
                Inventory.CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// No overflow check: the sum wraps around as plain int arithmetic.
        /// </summary>
        public void AddStatistic(string key, int amount)
        {
            if (this.Statistics.ContainsKey(key))
            {
                this.Statistics[key].LocalValue += amount;
                Inventory.CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Subtracts from the local value only; a negative result is kept.
        /// </summary>
        public void SubStatistic(string key, int amount)
        {
            if (this.Statistics.ContainsKey(key))
            {
                this.Statistics[key].LocalValue -= amount;
                Inventory.CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Get all the currency codes
        /// </summary>
        /// <returns>Currency Codes</returns>
        public string[] GetCurrencyCodes()
        {
            // Returns a copy of the keys in the Currencies dictionary, which also holds virtual
            // goods added by InitVirtualGoods.
            return new List<string>(this.Currencies.Keys).ToArray();
        }
        public string[] GetVirtualGoodCodes()
        {
            // Always returns null, so callers must check the result before using it.
            return null;
        }
        /// <summary>
        /// Get all the item codes
        /// </summary>
        /// <returns>Items Codes</returns>
        public string[] GetItemCodes()
        {
            return new List<string>(this.Items.Keys).ToArray();
        }
        /// <summary>
        /// Modify an item
        /// </summary>
        /// <param name="item">ItemID</param>
        /// <param name="amount">Modifier</param>
        public void ModItem(string item, int amount)
        {
            // Changes LocalValue without raising the event or saving; FinishPurchaseItem, which
            // calls it, does both afterwards.
            if (this.HasItem(item))
            {
                this.Items[item].LocalValue += amount;
            }
        }
        /// <summary>
        /// Use an item
        /// </summary>
        /// <param name="item">ItemID</param>
        /// <param name="amount">Modifier</param>
        public void UseItem(string item, int amount)
        {
            // Adds to CloudValue, not LocalValue. Cloud_UpdateItems sends CloudValue minus
            // LocalValue as consumption when positive: with local 5, cloud 5 and amount 2, cloud
            // becomes 7 and 2 uses are sent at the next update, whose reply sets both counts to
            // the remaining uses.
            if (this.HasItem(item))
            {
                this.Items[item].CloudValue += amount;
                Inventory.CallInventoryStateChanged();
            }
        }
        /// <summary>
        /// Get the current value of an item
        /// </summary>
        /// <param name="item">Item ID</param>
        /// <returns>Item Value</returns>
        public int GetItem(string item)
        {
            // Returns the local count, and 0 for unknown or empty ids.
            if (this.HasItem(item))
                return this.Items[item].LocalValue;
            return 0;
        }
        /// <summary>
        /// Check for an item in the inventory
        /// </summary>
        /// <param name="item">Item ID</param>
        /// <returns>State</returns>
        public bool HasItem(string item)
        {
            // Null and empty ids count as absent, which also keeps a null key away from
            // Dictionary.ContainsKey, where it would throw.
            return (!string.IsNullOrEmpty(item) && this.Items.ContainsKey(item));
        }

        internal bool HasItemToUse(string item)
        {
            // True with a positive local count or with a grant still inside its time, even at a
            // count of 0.
            if (this.HasItem(item))
            {
                if (this.Items[item].LocalValue > 0)
                    return true;
                else if (this.Items[item].HasTime())
                    return true;
            }
            return false;
        }
        internal bool HasCurrency(string currency)
        {
            return (!string.IsNullOrEmpty(currency) ? this.Currencies.ContainsKey(currency) : false);
        }
        /// <summary>
        /// An unknown currency gives 0, the same as an empty balance; HasCurrency tells the two
        /// apart.
        /// </summary>
        internal int GetCurrency(string currency)
        {
            if (!string.IsNullOrEmpty(currency) && this.Currencies.ContainsKey(currency))
            {
                return this.Currencies[currency].LocalValue;
            }
            return 0;
        }
        /// <summary>
        /// Unlike AddCurrency, no event is raised and zero amounts are not skipped. Purchases and
        /// bundles use it, and FinishPurchaseItem raises the event itself.
        /// </summary>
        internal void ModCurrency(string currency, int amount)
        {
            if (!string.IsNullOrEmpty(currency) && this.Currencies.ContainsKey(currency))
            {
                this.Currencies[currency].LocalValue += amount;
            }
        }

        /// <summary>
        /// Skips zero amounts, so no event is raised for a non-change. Negative amounts lower the
        /// balance, which SetCurrency depends on.
        /// </summary>
        internal void AddCurrency(string currency, int amount)
        {
            if (!string.IsNullOrEmpty(currency) && this.Currencies.ContainsKey(currency) && amount != 0)
            {
                this.Currencies[currency].LocalValue += amount;
                Inventory.CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Subtracts from the local copy only; the next Cloud_UpdateCurrencies sends the difference
        /// with Cloud_SubCurrency.
        /// </summary>
        internal void SubCurrency(string currency, int amount)
        {
            if (!string.IsNullOrEmpty(currency) && this.Currencies.ContainsKey(currency) && amount != 0)
            {
                this.Currencies[currency].LocalValue -= amount;
                Inventory.CallInventoryStateChanged();
            }

        }

        /// <summary>
        /// Turns an absolute value into a delta for AddCurrency. Example: local 50 and value 80
        /// adds 30; value 20 adds -30; value 50 does nothing.
        /// </summary>
        internal void SetCurrency(string currency, int value)
        {
            if (!string.IsNullOrEmpty(currency) && this.Currencies.ContainsKey(currency) && this.Currencies[currency].LocalValue != value)
            {
                this.AddCurrency(currency, value - this.Currencies[currency].LocalValue);
            }
        }

        /// <summary>
        /// Returns the first entry with that InstallId, or null.
        /// </summary>
        private CashReward FindReward(string InstallId)
        {
            foreach(CashReward reward in this.RewardData)
            {
                if (reward.InstallId == InstallId)
                    return reward;
            }
            return null;
        }

        public bool HasReward(string InstallId)
        {
            foreach (CashReward reward in this.RewardData)
            {
                if (reward.InstallId == InstallId)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True only once the reward with that InstallId is in state D.
        /// </summary>
        public bool HasRewarded(string InstallId)
        {
            foreach (CashReward reward in this.RewardData)
            {
                if (reward.InstallId == InstallId && reward.State == "D")
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Adds a pending reward and saves at once. A second claim for the same InstallId returns
        /// false whatever that entry's state.
        /// </summary>
        public bool ClaimReward(string Title, string InstallId, string Currency, int Reward)
        {
            if (!this.HasReward(InstallId))
            {
                RewardData.Add(new CashReward()
                {
                    Title=Title,
                    InstallId = InstallId,
                    Currency = Currency,
                    Reward = Reward,
                    State = "R"
                });
                this._SaveState();
                return true;
            }
            return false;
        }
        public void DeliverReward(string InstallId)
        {
            // Runs only for a claimed reward not yet delivered, so each reward pays out once.
            if(this.HasReward(InstallId) && !this.HasRewarded(InstallId))
            {
                CashReward reward = this.FindReward(InstallId);
                if (reward != null)
                {
                    reward.State = "D";
                    // The state is set to D before the currency is added and the file saved.
                    // AddCurrency changes only LocalValue, so the reward reaches the server with
                    // the next currency update.
                    this.AddCurrency(reward.Currency, reward.Reward);
                    _SaveState();
                    // The default title is set after the save, so it reaches the file only with a
                    // later save.
                    if (string.IsNullOrEmpty(reward.Title))
                        reward.Title = "this application";
                    VirtualCurrency currency = EconomySettings.Settings.GetCurrency(reward.Currency);
                    // Uses the currency's plural name when the settings know the code, and the raw
                    // code otherwise.
                    MessageDialog.Show(null, "Download Reward", "Thank you for downloading " + reward.Title + ", you have been rewarded with " + reward.Reward + " " + (currency != null ? currency.Plural : reward.Currency) + ".", new string[] { "OK" });
                }
            }
        }
        public void CheckRewardStates()
        {
            foreach (CashReward reward in this.RewardData)
            {
                // DeliverReward changes the entry's state but not the list, so the loop can
                // continue.
                if (reward.State == "R" && ServiceUtility.IsAppInstalled(reward.InstallId))
                {
                    this.DeliverReward(reward.InstallId);
                }
            }
        }

        /// <summary>
        /// Update the Inventory with values of an bundle
        /// </summary>
        /// <param name="items"></param>
        private void BundleToInventory(List<BundleItem> items)
        {
            // Items gain one each regardless of Quantity; currencies and virtual goods add
            // Quantity through ModCurrency, which ignores ids not in Currencies; Table entries
            // change nothing. Nothing is saved and no event is raised here.
            if (items != null)
            {
                foreach (BundleItem item in items)
                {
                    switch (item.Type)
                    {
                        case BundleItemType.Item:
                            {
                                this.ModItem(item.ItemId, 1);
                            }
                            break;
                        case BundleItemType.Currency:
                            {
                                this.ModCurrency(item.ItemId, item.Quantity);
                            }
                            break;
                        case BundleItemType.VirtualGood:
                            {
                                this.ModCurrency(item.ItemId, item.Quantity);
                            }
                            break;
                        case BundleItemType.Table:
                            {
                                // tables are not included in inventory at all!
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Finish a purchase of an item, at the item type is non consuming - update inventory
        /// </summary>
        /// <param name="itemId">Purchased item</param>
        /// <param name="currency">Payed currency</param>
        public void FinishPurchaseItem(string itemId, string currency)
        {
            // Unknown item ids change nothing. For any currency code other than RM the catalog
            // price in that currency is subtracted through ModCurrency, for example a price of 100
            // on a balance of 250 leaves 150.
            CatalogItem catalogItem = EconomySettings.Settings.FindItemWithItemId(itemId);
            if (catalogItem != null)
            {
                if (currency != "RM")
                {
                    int priceTag = catalogItem.GetPriceTag(currency);
                    this.ModCurrency(currency, -priceTag);
                }
                this.BundleToInventory(catalogItem.BundleItems);
                // NonConsumable items also gain one on top of their bundle contents, before the
                // file is saved and the event raised.
                if (catalogItem.PurchaseType == PurchaseType.NonConsumable)
                {
                    // update local inventory
                    this.ModItem(itemId, 1);
                }
                _SaveState();
                Inventory.CallInventoryStateChanged();
            }
        }
        /// <summary>
        /// Grant an item, for a timespan
        /// </summary>
        /// <param name="itemId">ItemID</param>
        /// <param name="time">Time to grant</param>
        public void GrantItem(string itemId, System.TimeSpan time)
        {
            // Starts the grant at the current time. Saves, notifies EconomyService and then raises
            // the inventory event; unknown ids only log.
            Debug.Log("Inventory.GrantItem(" + itemId + ")");
            if (this.HasItem(itemId))
            {
                Debug.Log("Inventory.GrantItem(" + itemId + ") - for time: " + time.TotalSeconds.ToString());
                this.Items[itemId].GrantDate = System.DateTime.Now;
                this.Items[itemId].GrantTime = time;
                // hasTime comes from HasTime: a positive time sets it, while a zero or negative
                // time leaves it false. A 30-minute grant stays active until UpdateRevokeCheck
                // finds it expired 30 minutes later.
                this.Items[itemId].hasTime = this.Items[itemId].HasTime();
                _SaveState();
                EconomyService.CallItemGranted(itemId);
                Inventory.CallInventoryStateChanged();
            }
            else
            {
                Debug.Log("Inventory.GrantItem(" + itemId + ") - failed: Item not found!");
            }
        }
        /// <summary>
        /// Revoke an item, sets the grant time to zero
        /// </summary>
        /// <param name="itemId">ItemID</param>
        public void RevokeItem(string itemId)
        {
            // Clears the grant at once, without EconomyService.CallRevokeItem and without saving;
            // the change is written by the next save.
            Debug.Log("Inventory.RevokeItem(" + itemId + ")");
            if (this.HasItem(itemId))
            {
                Debug.Log("Inventory.RevokeItem(" + itemId + ")");
                this.Items[itemId].GrantTime = System.TimeSpan.Zero;
                this.Items[itemId].hasTime = false;
                Inventory.CallInventoryStateChanged();
            }
            else
            {
                Debug.Log("Inventory.RevokeItem(" + itemId + ") - failed: Item not found!");
            }
        }
        private void _RestoreItem(string itemId, int count)
        {
            // Sets the local count to exactly 1 when count is positive and to 0 otherwise by
            // adding the difference. Example: local 3 with count 2 adds -2. CloudValue stays, so a
            // lowered count is later reported by Cloud_UpdateItems as consumption.
            if (count > 0)
            {
                this.ModItem(itemId, 1 - this.GetItem(itemId));
            }
            else
            {
                this.ModItem(itemId, -this.GetItem(itemId));
            }
        }
        /// <summary>
        /// Does nothing when no user is connected.
        /// </summary>
        public static void RestoreItem(string itemId, int count)
        {
            if (Inventory.Current != null)
            {
                Inventory.Current._RestoreItem(itemId, count);
            }
        }

        /// <summary>
        /// IsRevoked clears each expired grant as it reports it, so every expiry is passed to
        /// EconomyService once, and the file is saved once after the loop if any grant expired.
        /// </summary>
        private void UpdateRevokeCheck()
        {
            bool hasRevoked = false;
            foreach (string key in this.Items.Keys)
            {
                ItemState state = this.Items[key];
                if (state.IsRevoked())
                {
                    hasRevoked = true;
                    Debug.Log("Inventory.UpdateRevokeCheck(" + key + ") - Revoked");
                    EconomyService.CallRevokeItem(key);
                }
            }
            if (hasRevoked)
            {
                this._SaveState();
            }
        }
        /// <summary>
        /// Does nothing when no user is connected.
        /// </summary>
        public static void SaveState()
        {
            if (Inventory.Current != null)
                Inventory.Current._SaveState();
        }
        /// <summary>
        /// Sends pending changes, then checks for expired grants; the revoke check also runs when
        /// logged out or Paused.
        /// </summary>
        public static void UpdateState()
        {
            if (Inventory.Current != null)
            {
                Inventory.Current._UpdateState();
                Inventory.Current.UpdateRevokeCheck();
            }
        }



        /// <summary>
        /// The callback runs only when a user is connected; then it runs on both success and error.
        /// </summary>
        public static void UpdateFromCloud(Action callback)
        {
            if (Inventory.Current != null)
            {
                Inventory.Current.Cloud_GetUserInventory(callback);
            }
        }


        /// <summary>
        /// Each call below starts its own requests, and they all share the task counter, so the
        /// save and the event follow the last reply of the batch. Nothing is sent while logged out
        /// or Paused.
        /// </summary>
        private void _UpdateState()
        {
            if (CloudService.IsLoggedIn && !Inventory.Paused)
            {
                this.Cloud_UpdateCurrencies();
                this.Cloud_UpdateBits();
                this.Cloud_SetUserStatistics();
                this.Cloud_SetUserData();
                this.Cloud_UpdateItems();
            }
        }

        /// <summary>
        /// Applies currencies, game data, user data, read-only user data and items read from the
        /// profile to the record of profile.UserId, which Get creates if needed, then removes the
        /// profile's login_data field. Nothing is saved here.
        /// </summary>
        public static void UpdateLoginData(IUserProfile profile)
        {
            Inventory inventory = Inventory.Get(profile.UserId);
            inventory.Cloud_UpdateCurrencyData(profile);
            inventory.Cloud_UpdateGameData(profile);
            inventory.Cloud_UpdateUserData(profile);
            inventory.Cloud_UpdateUserDataReadOnly(profile);
            inventory.Cloud_UpdateUserItems(profile);
            profile.DelField("login_data");
        }

        private void UpdateCurrencies(Dictionary<string, int> data)
        {
            if (data != null)
            {
                foreach (string currency in data.Keys)
                {
                    int cloudValue = data[currency];
                    // A currency the record does not know starts with the cloud value in both
                    // copies.
                    if (!this.Currencies.ContainsKey(currency))
                    {
                        this.Currencies.Add(currency, new CurrencyValue
                        {
                            LocalValue = cloudValue,
                            CloudValue = cloudValue
                        });
                    }
                    else
                    {
                        // The change on the server is added to the local value, so unsent local
                        // edits survive. Example: cloud 100 and local 90 after spending 10, new
                        // cloud 150: diff 50 gives local 140 and cloud 150.
                        int diff = cloudValue - this.Currencies[currency].CloudValue;
                        this.Currencies[currency].LocalValue += diff;
                        this.Currencies[currency].CloudValue = cloudValue;
                    }
                }
            }
        }
        private void UpdateItems(CloudItem[] items)
        {
            if (items != null)
            {
                foreach (CloudItem item in items)
                {
                    if (!string.IsNullOrEmpty(item.ItemId))
                    {
                        int cloudValue = item.Count;
                        if (this.Items.ContainsKey(item.ItemId))
                        {
                            // Same rule as for currencies: cloud 4, local 2, new cloud 6 gives
                            // local 4, cloud 6.
                            int diff = cloudValue - this.Items[item.ItemId].CloudValue;
                            this.Items[item.ItemId].LocalValue += diff;
                            this.Items[item.ItemId].CloudValue = cloudValue;
                        }
                        else
                        {
                            ItemState state = new ItemState();
                            state.LocalValue = cloudValue;
                            state.CloudValue = cloudValue;
                            state.hasTime = false;
                            // New items get no active grant.
                            state.GrantDate = System.DateTime.Now;
                            state.GrantTime = System.TimeSpan.Zero;
                            this.Items.Add(item.ItemId, state);
                        }
                    }
                }
            }
        }
        private void Cloud_GetUserInventory(Action callback)
        {
            Debug.Log("Inventory.CloudGetUserInventory() userId: " + this.Id);
            this.AddTask();
            // The callback runs before DecTask in both branches, so it fires before the save and
            // the state event of the batch.
            CloudService.GetUserInventory(result =>
            {
                this.UpdateCurrencies(result.VirtualCurrencies);
                this.UpdateItems(result.Items);
                if (callback != null)
                    callback();
                this.DecTask(true);
            }, error =>
            {
                if (callback != null)
                    callback();
                this.DecTask(false);
                Debug.Log("Inventory.GetUserInventoryFromCloud() failed: " + error.ErrorMessage);
            }
            );
        }

        /// <summary>
        /// Download values from the users profile into the users inventory
        /// </summary>
        /// <param name="profile"></param>
        private void Cloud_UpdateCurrencyData(IUserProfile profile)
        {
            // Reads balances from the profile without a request and applies them with the rule of
            // UpdateCurrencies.
            Dictionary<string, int> result = CloudService.GetCurrencies(profile);
            this.UpdateCurrencies(result);
        }
        private void Cloud_UpdateUserItems(IUserProfile profile)
        {
            CloudItem[] result = CloudService.GetUserItems(profile);
            this.UpdateItems(result);
        }

        /// <summary>
        /// While whole-value fields are queued, only they are sent in this round; single-bit edits
        /// wait until every queued field has succeeded.
        /// </summary>
        private void Cloud_UpdateBits()
        {
            if(this.BitFields.Count > 0)
            {
                // The queue is copied into an array because the success callbacks remove entries
                // from the list.
                BitField[] bits = this.BitFields.ToArray();
                for (int i = 0; i < bits.Length; i++)
                {
                    BitField bif = bits[i];
                    this.Cloud_InitBits(bif.KeyName, bif.KeyValue, success =>
                    {
                    // List.Remove compares by reference here, so exactly this queued entry is
                    // dropped.
                    if(success)
                            this.BitFields.Remove(bif);
                    });
                }
            }
            else
            {
                BitValue[] bits = this.BitData.ToArray();
                for (int i = 0; i < bits.Length; i++)
                {
                    BitValue bit = bits[i];
                    if (bit.Operation == BitOperation.Add)
                        this.Cloud_AddBit(bit.KeyName, bit.BitIndex, success =>
                        {
                            if (success)
                                this.BitData.Remove(bit);
                        });
                    else
                        this.Cloud_DelBit(bit.KeyName, bit.BitIndex, success =>
                        {
                            if (success)
                                this.BitData.Remove(bit);
                        });
                }
            }
        }

        /// <summary>
        /// Every currency key except RM is checked. A positive local difference is added on the
        /// server and a negative one subtracted; example: local 130 and cloud 100 calls
        /// Cloud_AddCurrency with 30.
        /// </summary>
        private void Cloud_UpdateCurrencies()
        {
            string[] keys = new string[this.Currencies.Count];
            this.Currencies.Keys.CopyTo(keys, 0);
            foreach (string key in keys)
            {
                if (key != "RM")
                {
                    int diff = this.Currencies[key].LocalValue - this.Currencies[key].CloudValue;
                    if(diff > 0)
                        this.Cloud_AddCurrency(key, diff);
                    else if(diff < 0)
                        this.Cloud_SubCurrency(key, -diff);
                }
            }
        }

        /// <summary>
        /// Only a cloud count above the local one is sent, as consumption of the difference. A
        /// local count above the cloud count stays local until UpdateItems or a consume reply
        /// changes it.
        /// </summary>
        private void Cloud_UpdateItems()
        {
            string[] keys = new string[this.Items.Count];
            this.Items.Keys.CopyTo(keys, 0);
            foreach (string key in this.Items.Keys)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (this.Items[key].LocalValue != this.Items[key].CloudValue)
                    {
                        // consume only
                        int diff = this.Items[key].CloudValue - this.Items[key].LocalValue;
                        if(diff > 0)
                            this.Cloud_ConsumeItem(key, diff);
                    }
                }
            }
                
        }

        /// <summary>
        /// Without CloudService.Current no request starts and the counter stays unchanged.
        /// </summary>
        private void Cloud_ConsumeItem(string itemId, int used)
        {
            Debug.Log("Inventory.ConsumeItemToCloud() userId: " + this.Id);
            if (CloudService.Current != null)
            {
                this.AddTask();
                CloudService.Current.ConsumeItem(itemId, used, result =>
                {
                    // The reply sets both counts to the remaining uses of the item it names.
                    this.Items[result.ItemId].LocalValue = result.RemainingUses;
                    this.Items[result.ItemId].CloudValue = result.RemainingUses;
                    this.DecTask(true);
                }, error =>
                {
                    this.DecTask(false);
                    Debug.Log("Inventory.ConsumeItemToCloud(" + itemId + ") failed: " + error.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// bitCount is four per character of the local text, so "00FF" gives 16. The reply's text
        /// replaces both copies, and the callback's result decides whether Cloud_UpdateBits drops
        /// the queued edit. Unknown keys start no request and never call back, so their edits stay
        /// queued.
        /// </summary>
        private void Cloud_AddBit(string key, int bitIndex, Action<bool> callback)
        {
            Debug.Log("Inventory.Cloud_AddBit() userId: " + this.Id);
            if (this.UserData.ContainsKey(key))
            {
                int bitCount = this.UserData[key].LocalValue.Length * 4;
                this.AddTask();
                CloudService.AddBit(key, bitIndex, bitCount, result =>
                {
                    string value = result.Data[key];
                    this.UserData[key].CloudValue = value;
                    this.UserData[key].LocalValue = value;
                    if (callback != null)
                        callback(true);
                    this.DecTask(true);
                }, error =>
                {
                    if (callback != null)
                        callback(false);
                    this.DecTask(false);
                    Debug.Log("Inventory.Cloud_AddBit(" + key + ") failed: " + error.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// Same flow as Cloud_AddBit, asking the server to clear the bit.
        /// </summary>
        private void Cloud_DelBit(string key, int bitIndex, Action<bool> callback)
        {
            Debug.Log("Inventory.Cloud_DelBit() userId: " + this.Id);
            if (this.UserData.ContainsKey(key))
            {
                int bitCount = this.UserData[key].LocalValue.Length * 4;
                this.AddTask();
                CloudService.DelBit(key, bitIndex, bitCount, result =>
                {
                    string value = result.Data[key];
                    this.UserData[key].CloudValue = value;
                    this.UserData[key].LocalValue = value;
                    if (callback != null)
                        callback(true);
                    this.DecTask(true);
                }, error =>
                {
                    if (callback != null)
                        callback(false);
                    this.DecTask(false);
                    Debug.Log("Inventory.Cloud_DelBit(" + key + ") failed: " + error.ErrorMessage);
                });
            }
        }
        /// <summary>
        /// Unlike the single-bit calls, this sends even when UserData has no entry for the key.
        /// </summary>
        private void Cloud_InitBits(string key, string bValue, Action<bool> callback)
        {
            Debug.Log("Inventory.Cloud_InitBits() userId: " + this.Id);
            this.AddTask();
            CloudService.InitBits(key, bValue, result =>
            {
                string value = result.Data[key];
                // A key that the user data does not hold is only kept on the server.
                if (this.UserData.ContainsKey(key))
                {
                    this.UserData[key].CloudValue = value;
                    this.UserData[key].LocalValue = value;
                }
                if (callback != null)
                    callback(true);
                this.DecTask(true);
            }, error =>
            {
                if (callback != null)
                    callback(false);
                this.DecTask(false);
            });
        }


        /// <summary>
        /// The reply is reconciled so local edits made while the request was open survive. Example:
        /// local 120, cloud 100, 20 sent; meanwhile local becomes 130. The reply gives balance 120
        /// and change 20, so localDiff is (130-100)-20 = 10, local 130 and cloud 120.
        /// </summary>
        private void Cloud_AddCurrency(string currency, int amount)
        {
            Debug.Log("Inventory.Cloud_AddCurrency() userId: " + this.Id);
            this.AddTask();
            CloudService.AddCurrency(currency, amount, result =>
            {
                int localDiff = (this.Currencies[currency].LocalValue - this.Currencies[currency].CloudValue) - result.BalanceChange;
                this.Currencies[currency].LocalValue = result.Balance + localDiff;
                this.Currencies[currency].CloudValue = result.Balance;
                this.DecTask(true);
            }, error =>
            {
                this.DecTask(false);
                Debug.Log("Inventory.Cloud_AddCurrency(" + currency + ") failed: " + error.ErrorMessage);
            });
        }
        /// <summary>
        /// Same reconciliation as Cloud_AddCurrency. Example: local 70, cloud 100, 30 sent, reply
        /// balance 70 with change -30: localDiff is (70-100)+30 = 0, so local 70 and cloud 70.
        /// </summary>
        private void Cloud_SubCurrency(string currency, int amount)
        {
            Debug.Log("Inventory.Cloud_SubCurrency() userId: " + this.Id);

            this.AddTask();
            CloudService.SubCurrency(currency, amount, result =>
            {
                int localDiff = (this.Currencies[currency].LocalValue - this.Currencies[currency].CloudValue) - result.BalanceChange;
                this.Currencies[currency].LocalValue = result.Balance + localDiff;
                this.Currencies[currency].CloudValue = result.Balance;
                this.DecTask(true);
            }, error =>
            {
                this.DecTask(false);
                Debug.Log("Inventory.Cloud_SubCurrency(" + currency + ") failed: " + error.ErrorMessage);
            });
        }

        /// <summary>
        /// Keys whose Stored equals the given value exactly.
        /// </summary>
        private string[] UserDataStoredKeys(DataStored stored)
        {
            List<string> keys = new List<string>();
            foreach (string key in this.UserData.Keys)
            {
                if (this.UserData[key].Stored == stored)
                    keys.Add(key);
            }
            return keys.ToArray();
        }
        private string[] GameDataStoredKeys(DataStored stored)
        {
            List<string> keys = new List<string>();
            foreach (string key in this.GameData.Keys)
            {
                if (this.GameData[key].Stored == stored)
                    keys.Add(key);
            }
            return keys.ToArray();
        }
        /// <summary>
        /// Unknown keys from the profile are added as String game data, so GetGameDataString can
        /// read them.
        /// </summary>
        private void Cloud_UpdateGameData(IUserProfile profile)
        {
            GameDataResult result = CloudService.GetGameData(profile);
            if (result != null)
            {
                foreach (string key in result.GameData.Keys)
                {
                    if (this.GameData.ContainsKey(key))
                        this.GameData[key].Value = result.GameData[key];
                    else
                        this.GameData.Add(key, new GameDataValue() { Type = GameDataType.String, Value = result.GameData[key] });
                }
            }
        }

        /// <summary>
        /// Requests only keys stored as Cloud, not ManualCloud, and starts nothing when there are
        /// none.
        /// </summary>
        private void Cloud_GetGameData()
        {
            Debug.Log("Inventory.CloudGetGameData() userId: " + this.Id);
            string[] keys = this.GameDataStoredKeys(DataStored.Cloud);
            if (keys != null && keys.Length > 0)
            {
                this.AddTask();
                CloudService.GetGameData(new List<string>(keys), result =>
                {
                    Debug.Log("Inventory.GetGameDataFromCloud() - success");
                    foreach (string key in result.GameData.Keys)
                    {
                        if (this.GameData.ContainsKey(key))
                            this.GameData[key].Value = result.GameData[key];
                        else
                            this.GameData.Add(key, new GameDataValue() { Type = GameDataType.String, Value = result.GameData[key] });
                    }
                    this.DecTask(true);
                }, error =>
                {
                    this.DecTask(false);
                    Debug.Log("Inventory.GetGameDataFromCloud() failed: " + error.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// Changed entries stored as Cloud are sent together; changed entries with any other Stored
        /// value are marked synced by copying the local text into the cloud copy. The reply
        /// overwrites both copies of every key it returns.
        /// </summary>
        private void Cloud_SetUserData()
        {
            Debug.Log("Inventory.Cloud_SetUserData() userId: " + this.Id);
            Dictionary<string, string> userdata = new Dictionary<string, string>();
            foreach (string key in this.UserData.Keys)
            {
                if (this.UserData[key].LocalValue != this.UserData[key].CloudValue)
                {
                    if (this.UserData[key].Stored == DataStored.Cloud)
                        userdata.Add(key, this.UserData[key].LocalValue);
                    else
                        this.UserData[key].CloudValue = this.UserData[key].LocalValue;
                }
            }
            if (userdata.Count > 0)
            {
                this.AddTask();
                CloudService.SetUserData(userdata, result =>
                {
                    foreach (string key in result.Data.Keys)
                    {
                        if (this.UserData.ContainsKey(key))
                        {
                            this.UserData[key].LocalValue = result.Data[key];
                            this.UserData[key].CloudValue = result.Data[key];
                        }
                    }
                    this.DecTask(true);
                }, error =>
                {
                    this.DecTask(false);
                });
            }
        }
        /// <summary>
        /// Profile values overwrite both copies of known keys, replacing any unsent local edit;
        /// unknown keys are ignored.
        /// </summary>
        private void Cloud_UpdateUserData(IUserProfile profile)
        {
            UserDataResult result = CloudService.GetUserData(profile);
            if (result != null && result.Data != null)
            {
                foreach (string key in result.Data.Keys)
                {
                    if (this.UserData.ContainsKey(key))
                    {
                        this.UserData[key].LocalValue = result.Data[key];
                        this.UserData[key].CloudValue = result.Data[key];
                    }
                }
            }
        }
        /// <summary>
        /// Same as Cloud_UpdateUserData, for the profile's read-only user data.
        /// </summary>
        private void Cloud_UpdateUserDataReadOnly(IUserProfile profile)
        {
            UserDataResult result = CloudService.GetUserDataReadOnly(profile);
            if (result != null && result.Data != null)
            {
                foreach (string key in result.Data.Keys)
                {
                    if (this.UserData.ContainsKey(key))
                    {
                        this.UserData[key].LocalValue = result.Data[key];
                        this.UserData[key].CloudValue = result.Data[key];
                    }
                }
            }
        }
        /// <summary>
        /// Requests the keys with the given Stored value; the reply overwrites both copies of known
        /// keys.
        /// </summary>
        private void Cloud_GetUserData(DataStored dataStored)
        {
            Debug.Log("Inventory.CloudGetUserData() userId: " + this.Id);
            string[] keys = this.UserDataStoredKeys(dataStored);
            foreach (string key in keys)
            {
                Debug.Log("Inventory.CloudGetUserData() key: " + key);
            }
            if (keys != null && keys.Length > 0)
            {
                this.AddTask();
                CloudService.GetUserData(new List<string>(keys), result =>
                {
                    if (result.Data != null)
                    {
                        foreach (string key in result.Data.Keys)
                        {
                            if (this.UserData.ContainsKey(key))
                            {
                                this.UserData[key].LocalValue = result.Data[key];
                                this.UserData[key].CloudValue = result.Data[key];
                            }
                        }
                    }
                    this.DecTask(true);
                }, error =>
                {
                    this.DecTask(false);
                });
            }
        }
        /// <summary>
        /// Same as Cloud_GetUserData for CloudReadOnly keys, through the read-only request.
        /// </summary>
        private void Cloud_GetUserDataReadOnly()
        {
            Debug.Log("Inventory.CloudGetUserData() userId: " + this.Id);
            string[] keys = this.UserDataStoredKeys(DataStored.CloudReadOnly);
            foreach (string key in keys)
            {
                Debug.Log("Inventory.CloudGetUserData() key: " + key);
            }
            if (keys != null && keys.Length > 0)
            {
                this.AddTask();
                CloudService.GetUserReadOnlyData(new List<string>(keys), result =>
                {
                    if (result.Data != null)
                    {
                        foreach (string key in result.Data.Keys)
                        {
                            if (this.UserData.ContainsKey(key))
                            {
                                this.UserData[key].LocalValue = result.Data[key];
                                this.UserData[key].CloudValue = result.Data[key];
                            }
                        }
                    }
                    this.DecTask(true);
                }, error =>
                {
                    this.DecTask(false);
                });
            }
        }

        /// <summary>
        /// Local-stored statistics are only marked synced; all other changed statistics are sent in
        /// one request. The reply's values replace both copies, and unknown keys it returns are
        /// added as Cloud statistics.
        /// </summary>
        private void Cloud_SetUserStatistics()
        {
            Debug.Log("Inventory.SetUserStatistics() userId: " + this.Id);
            Dictionary<string, int> stats = new Dictionary<string, int>();
            foreach (string key in this.Statistics.Keys)
            {
                if (this.Statistics[key].LocalValue != this.Statistics[key].CloudValue)
                {
                    if (this.Statistics[key].Stored == DataStored.Local)
                        this.Statistics[key].CloudValue = this.Statistics[key].LocalValue;
                    else
                        stats.Add(key, this.Statistics[key].LocalValue);
                }
            }
            if (stats.Count > 0)
            {
                this.AddTask();
                CloudService.SetUserStatistics(stats, result =>
                {
                    foreach (string key in result.UserStatistics.Keys)
                    {
                        if (this.Statistics.ContainsKey(key))
                        {
                            this.Statistics[key].CloudValue = result.UserStatistics[key];
                            this.Statistics[key].LocalValue = result.UserStatistics[key];
                        }
                        else
                        {
                            this.Statistics.Add(key, new GameStatisticsValue() { LocalValue = result.UserStatistics[key], CloudValue = result.UserStatistics[key], Stored = DataStored.Cloud });
                        }
                    }
                    this.DecTask(true);
                }, error =>
                {
                    this.DecTask(false);
                });
            }
        }
        /// <summary>
        /// Fetches all statistics without a key list and overwrites both copies, adding unknown
        /// keys as Cloud statistics.
        /// </summary>
        private void GetUserStatistics()
        {
            Debug.Log("Inventory.GetUserStatistics() userId: " + this.Id);
            this.AddTask();
            CloudService.GetUserStatistics(result =>
            {
                foreach (string key in result.UserStatistics.Keys)
                {
                    if (this.Statistics.ContainsKey(key))
                    {
                        this.Statistics[key].LocalValue = result.UserStatistics[key];
                        this.Statistics[key].CloudValue = result.UserStatistics[key];
                    }
                    else
                    {
                        this.Statistics.Add(key, new GameStatisticsValue() { LocalValue = result.UserStatistics[key], CloudValue = result.UserStatistics[key], Stored = DataStored.Cloud });
                    }
                }
                this.DecTask(true);
            }, error =>
            {
                this.DecTask(false);
            });
        }
        #endregion

    }
}
