/*
 * Holds the game's economy as a Unity asset loaded from Resources, and answers lookups over it.
 * Catalogs hold groups and groups hold items, and the finders flatten that tree: an empty catalog
 * name searches every catalog, a given name only the catalogs that match it. Each CatalogItem
 * keeps one price per currency, with "RM" standing for real money, and once the store's
 * ProductMetadata is attached, its title, description and real-money price come from the store
 * instead of the asset. Lookups by id or name give the first match, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo
{
    /// <summary>
    /// The game's economy (Resources/EconomySettings): catalogs of items with their prices and
    /// bundles, currencies, virtual goods, statistics, user and game data, and the store setup.
    /// </summary>
    public class EconomySettings : ScriptableObject
    {
        public SoftwareStore Store = SoftwareStore.GooglePlay;
        public List<StoreSetup> stores = new List<StoreSetup>();
        public List<Catalog> catalogs = new List<Catalog>();
        public List<VirtualCurrency> currencies = new List<VirtualCurrency>();
        public List<VirtualGood> virtualGoods = new List<VirtualGood>();
        public List<GameStatistic> statistics = new List<GameStatistic>();
        public List<UserDataValue> userData = new List<UserDataValue>();
        public List<GameDataValue> gameData = new List<GameDataValue>();

        public static EconomySettings Settings
        {
            // Nothing is cached here, so each read loads again; a missing asset gives null.
            get { return Resources.Load<EconomySettings>("EconomySettings"); }
        }

        public Catalog FindCatalog(string name)
        {
            // Names compare with ==, which is exact and case-sensitive.
            return catalogs.Find(c => c.Name == name);
        }

        /// <summary>
        /// The items of the named catalog, or of all catalogs when the name is empty.
        /// </summary>
        public CatalogItem[] GetCatalogItems(string catalog = "")
        {
            // Items are gathered group by group in list order, so an item listed in two groups
            // appears twice. With catalogs A {g1: x, y} and B {g2: z}, an empty name gives [x, y,
            // z], "B" gives [z], and an unknown name gives an empty array.
            List<CatalogItem> items = new List<CatalogItem>();
            foreach (Catalog c in catalogs)
                if (string.IsNullOrEmpty(catalog) || c.Name == catalog)
                    foreach (CatalogGroup group in c.groups)
                        items.AddRange(group.items);
            return items.ToArray();
        }

        public CatalogGroup FindGroupWithName(string name, string catalog)
        {
            // The first group with the name in catalog order wins, even if a later catalog has one
            // of the same name.
            foreach (Catalog c in catalogs)
                if (string.IsNullOrEmpty(catalog) || c.Name == catalog)
                    foreach (CatalogGroup group in c.groups)
                        if (group.Name == name)
                            return group;
            return null;
        }

        public CatalogItem FindItemWithItemId(string itemId, string catalog = "")
        {
            // Builds the whole item array on each call; with an id repeated across catalogs, the
            // earlier catalog's item wins.
            return Array.Find(GetCatalogItems(catalog), item => item.ItemId == itemId);
        }

        /// <summary>
        /// The items the store sells for real money.
        /// </summary>
        public CatalogItem[] GetStoreItems(SoftwareStore store, string catalog)
        {
            // An item counts as soon as it has an "RM" price tag, whatever the amount.
            return Array.FindAll(GetCatalogItems(catalog), item => item.CanBePurchasedWithCurrency("RM"));
        }

        public StoreSetup GetStoreSetup()
        {
            // The setup whose Store matches this asset's Store, or null when none is listed.
            return stores.Find(s => s.Store == Store);
        }

        public VirtualCurrency GetCurrency(string id)
        {
            return currencies.Find(c => c.Id == id);
        }

        public VirtualGood GetVirtualGood(string id)
        {
            return virtualGoods.Find(g => g.Id == id);
        }

        public List<UserDataValue> GetUserData()
        {
            // Returns the asset's own list, so a caller's changes also change the loaded settings.
            return userData;
        }

        public List<GameDataValue> GetGameData()
        {
            return gameData;
        }
    }

    [Serializable]
    public class Catalog
    {
        public string Name;
        public List<CatalogGroup> groups = new List<CatalogGroup>();
    }

    [Serializable]
    public class CatalogGroup
    {
        public string Name;
        public List<CatalogItem> items = new List<CatalogItem>();
    }

    /// <summary>
    /// An item for sale: its prices per currency ("RM" is real money, with the store's metadata),
    /// what its bundle gives, and how it is owned.
    /// </summary>
    [Serializable]
    public class CatalogItem
    {
        public string ItemId;
        public string StoreId;
        public string Title;
        public string Description;
        public PurchaseType PurchaseType;
        public string Parent = "none";
        public int InitialCount;
        public List<PriceTag> Prices = new List<PriceTag>();
        public List<BundleItem> BundleItems = new List<BundleItem>();

        /// <summary>
        /// These are properties, which Unity does not serialize, so they stay empty until code
        /// assigns them.
        /// </summary>
        public Sprite Sprite { get; set; }
        public ProductMetadata Metadata { get; set; }

        public bool CanBePurchasedWithCurrency(string currency)
        {
            // True whenever a tag for the currency exists, even one priced 0.
            return GetPriceInfo(currency) != null;
        }

        public PriceTag GetPriceInfo(string currency)
        {
            // If one currency is listed twice, the first tag wins.
            return Prices.Find(p => p.Currency == currency);
        }

        public int GetPriceTag(string currency)
        {
            PriceTag price = GetPriceInfo(currency);
            // A missing tag gives 0, the same as a free price; CanBePurchasedWithCurrency tells
            // them apart.
            return price != null ? price.Price : 0;
        }

        public string GetTitle()
        {
            // Once metadata is set, its text wins even when empty.
            return Metadata != null ? Metadata.localizedTitle : Title;
        }

        public string GetDescription()
        {
            return Metadata != null ? Metadata.localizedDescription : Description;
        }

        /// <summary>
        /// The price as shown: the store's price text for real money, else the amount.
        /// </summary>
        public string GetPrice(string currency)
        {
            // With metadata, "RM" gives the store's price text; without it, an "RM" tag of 99
            // gives "99", and any other currency with Price 250 gives "250".
            return currency == "RM" && Metadata != null ? Metadata.localizedPriceString : GetPriceTag(currency).ToString();
        }

        public decimal GetPriceValue(string currency)
        {
            // The int price widens to decimal, so a missing tag gives 0.
            return currency == "RM" && Metadata != null ? Metadata.localizedPrice : GetPriceTag(currency);
        }

        public string GetStoreId(SoftwareStore store)
        {
            // An empty StoreId falls back to ItemId, so an item with ItemId "coins_100" and no
            // StoreId gives "coins_100".
            return string.IsNullOrEmpty(StoreId) ? ItemId : StoreId;
        }
    }

    [Serializable]
    public class PriceTag
    {
        public string Currency;
        public int Price;
        public ItemPricingType PriceType;
        public int Time;
    }

    [Serializable]
    public class BundleItem
    {
        public BundleItemType Type;
        public string ItemId;
        public int Quantity;
    }

    [Serializable]
    public class VirtualCurrency
    {
        public string Id;
        public string Name;
        public string Plural;
        public int InitialCount;
    }

    [Serializable]
    public class VirtualGood
    {
        public string Id;
        public int InitialCount;
        public bool ClampValue;
        public int MinValue;
        public int MaxValue;
    }

    [Serializable]
    public class StoreSetup
    {
        public SoftwareStore Store;
        public string StoreId;
        public bool ValidateReceipt;
    }

    /// <summary>
    /// A store of the economy; the game names none.
    /// </summary>
    public class Store
    {
    }

    /// <summary>
    /// What the store tells of a product.
    /// </summary>
    public class ProductMetadata
    {
        /// <summary>
        /// The setters are private, so only the constructor fills these values.
        /// </summary>
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class PurchaseResult
    {
        /// <summary>
        /// Starts as an empty list rather than null, so readers can loop over it at once.
        /// </summary>
        public List<PurchasedItem> PurchaseData = new List<PurchasedItem>();
    }

    public class PurchasedItem
    {
        public int Count;
        public string ItemId;
        public string StoreId;
        public string PurchaseType;
    }
}
