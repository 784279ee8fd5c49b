/*
 * Holds the house ad catalog as a ScriptableObject loaded from Resources; each HouseAdContent
 * pairs a creative sprite and reward with per-store HouseAdLink entries. The Settings accessor
 * loads the asset once and then applies remote overrides, keyed by ad unit, from the
 * RemoteSettings string under adKey. It applies them again whenever RemoteSettings updates. ToJson
 * writes the same units shape that FromJSON reads, and HouseAdData carries one chosen creative
 * back to callers of the mediator.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AdMediator
{
    [System.Serializable]
    public class HouseAdSettings : ScriptableObject
    {
        public const string adKey = "ads_google";

        [SerializeField] public List<HouseAdContent> contents = new List<HouseAdContent>();

        private static HouseAdSettings settings = null;
        /// <summary>
        /// Lazy singleton. The asset must sit in a Resources folder under this name, because the
        /// log line right after the load dereferences the result. The Updated subscription happens
        /// only on this first load, so it is added once.
        /// </summary>
        public static HouseAdSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = Resources.Load<HouseAdSettings>("HouseAdSettings");
                    Debug.Log("HouseAds: " + settings.ToJsonString());

                    settings.GetRemoteSettings();
                    UnityEngine.RemoteSettings.Updated += RemoteSettings_Updated;
                }
                return settings;
            }
        }

        /// <summary>
        /// Re-applies overrides to the cached instance; it is subscribed only after Settings has
        /// loaded that instance.
        /// </summary>
        private static void RemoteSettings_Updated()
        {
            settings.GetRemoteSettings();
        }

        public HouseAdContent FindContentWithId(string adId)
        {
            foreach (var content in contents)
            {
                if (content.AdId == adId)
                    return content;
            }

            return null;
        }

        public HouseAdLink FindWithAdUnit(string adUnit)
        {
            foreach (var adContent in contents)
            {
                var adLink = adContent.FindWithAdUnit(adUnit);
                if (adLink != null)
                    return adLink;
            }

            return null;
        }

        /// <summary>
        /// Without the key nothing changes, and the asset's own values stay in place.
        /// </summary>
        public void GetRemoteSettings()
        {
            if (RemoteSettings.HasKey(adKey))
            {
                var contents = RemoteSettings.GetString(adKey);

                FromJsonString(contents);
            }
        }

        public void FromJsonString(string jsonString)
        {
            FromJSON(new CyveTix.Game.Data.JSON(jsonString));
        }

        /// <summary>
        /// Expects {"units": [{"unit": ..., "enabled": ..., "id": ..., "url": ...}]}. Entries with
        /// no unit, or whose unit matches no existing link, are skipped. A missing field keeps the
        /// link's current value, so overrides change existing links and never add new ones.
        /// </summary>
        public void FromJSON(CyveTix.Game.Data.JSON json)
        {
            if (json.HasField("units"))
            {
                var units = json.ToArray<CyveTix.Game.Data.JSON>("units");
                foreach (var unit in units)
                {
                    if (unit.HasField("unit"))
                    {
                        var key = unit.ToString("unit");
                        if (!string.IsNullOrEmpty(key))
                        {
                            // Only the first link with this AdUnit, searching all contents in list
                            // order, is updated.
                            var adUnit = this.FindWithAdUnit(key);
                            if (adUnit != null)
                            {
                                adUnit.Enabled = unit.HasField("enabled") ? unit.ToBoolean("enabled") : adUnit.Enabled;

                                adUnit.AppId = unit.HasField("id") ? unit.ToString("id") : adUnit.AppId;

                                adUnit.AppUrl = unit.HasField("url") ? unit.ToString("url") : adUnit.AppUrl;
                            }
                        }
                    }
                }
            }
        }

        public CyveTix.Game.Data.JSON ToJson()
        {
            CyveTix.Game.Data.JSON json = new CyveTix.Game.Data.JSON();
            List<CyveTix.Game.Data.JSON> units = new List<CyveTix.Game.Data.JSON>();

            for (int i = 0; i < contents.Count; i++)
            {
                var service = contents[i];
                var serviceJson = service.ToJson();
                if (serviceJson.Length > 0)
                {
                    units.AddRange(serviceJson);
                }
            }

            json["units"] = units.ToArray();

            return json;
        }

        public string ToJsonString()
        {
            return ToJson().serialized;
        }
    }

    [System.Serializable]
    public class HouseAdLink
    {
        public string AdUnit;
        public bool Enabled;
        public MediatorStore Store;
        public string AppUrl;
        public string AppId;

        public CyveTix.Game.Data.JSON ToJson()
        {
            // Writes unit, enabled, store and id but not AppUrl, so this output never carries the
            // url field that FromJSON accepts.
            return new CyveTix.Game.Data.JSON()
            {
                ["unit"] = AdUnit,
                ["enabled"] = Enabled,
                ["store"] = Store,
                ["id"] = AppId
            };
        }
    }

    [System.Serializable]
    public class HouseAdContent
    {
        public string AdId;
        public Sprite AdSprite;       // 表示用画像
        public string RewardType;
        public int RewardAmount;

        [SerializeField] public List<HouseAdLink> AdLinks = new List<HouseAdLink>();

        internal bool HasLinkForStore(MediatorStore store)
        {
            foreach (var item in AdLinks)
            {
                if (item.Store == store)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first enabled link for the store; HasLinkForStore above ignores Enabled.
        /// </summary>
        internal HouseAdLink GetLinkForStore(MediatorStore store)
        {
            foreach (var item in AdLinks)
            {
                if (item.Enabled && item.Store == store)
                    return item;
            }

            return null;
        }

        public HouseAdLink FindWithAdUnit(string adUnit)
        {
            foreach (var adLink in AdLinks)
            {
                // string.Equals is ordinal and case-sensitive; a null AdUnit matches only a null
                // argument.
                if (string.Equals(adLink.AdUnit, adUnit))
                {
                    return adLink;
                }
            }

            return null;
        }

        public CyveTix.Game.Data.JSON[] ToJson()
        {
            List<CyveTix.Game.Data.JSON> units = new List<CyveTix.Game.Data.JSON>();

            foreach (var adLink in AdLinks)
            {
                // Links missing AdUnit or AppId are left out of the exported units.
                if (!string.IsNullOrEmpty(adLink.AdUnit) &&
                     !string.IsNullOrEmpty(adLink.AppId))
                {
                    units.Add(adLink.ToJson());
                }
            }

            return units.ToArray();
        }
    }

    public class HouseAdData
    {
        public string adId;
        public Sprite Sprite;
        public HouseAdLink adLink;
        public string RewardType;
        public int RewardAmount;
    }
}
