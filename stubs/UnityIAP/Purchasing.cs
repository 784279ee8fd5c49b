// Stand-in for Unity IAP (UnityEngine.Purchasing) over a Google Play billing stand-in. It
// initialises with the products the game configures, with the metadata of the store's listing
// (Resources/GooglePlayListing.json); every purchase answers unpaid (PaymentDeclined) unless a
// test's own call sets UnityPurchasing.Answer; what the account owns comes only from a paid purchase
// of this process, kept in memory for the device's data folder, and restore finds nothing beyond that.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, CloudMoolah, SamsungApps, MacAppStore, AppleAppStore, WinRT, FacebookStore, fake }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
    public enum SamsungAppsMode { Production, AlwaysSucceed, AlwaysFail }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        void RestoreTransactions(Action<bool> callback);
    }

    public interface ISamsungAppsExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IMicrosoftExtensions : IStoreExtension { void RestoreTransactions(); }

    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IMicrosoftConfiguration : IStoreConfiguration { bool useMockBillingSystem { get; set; } }
    public interface IAmazonConfiguration : IStoreConfiguration { void WriteSandboxJSON(HashSet<ProductDefinition> products); }
    public interface ISamsungAppsConfiguration : IStoreConfiguration { void SetMode(SamsungAppsMode mode); }
    public interface ITizenStoreConfiguration : IStoreConfiguration { void SetGroupId(string group); }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class WindowsStore { public const string Name = "WinRT"; }
    public static class AmazonApps { public const string Name = "AmazonAppStore"; }
    public static class MacAppStore { public const string Name = "MacAppStore"; }
    public static class SamsungApps { public const string Name = "SamsungApps"; }
    public static class TizenStore { public const string Name = "Tizen"; }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class IDs
    {
        internal readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string store in stores) ids[store] = id; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
        /// <summary>
        /// Always GooglePlay here; Unity reports the store of the platform the game runs on.
        /// </summary>
        public AppStore appStore { get { return AppStore.GooglePlay; } }
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration, IMicrosoftConfiguration, IAmazonConfiguration, ISamsungAppsConfiguration, ITizenStoreConfiguration
    {
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds)
        {
            string storeId = storeIds != null && storeIds.ids.TryGetValue("GooglePlay", out string s) ? s : id;
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }
        public void SetPublicKey(string key) { }
        public bool useMockBillingSystem { get; set; }
        public void WriteSandboxJSON(HashSet<ProductDefinition> products) { }
        public void SetMode(SamsungAppsMode mode) { }
        public void SetGroupId(string group) { }
    }

    public static class UnityPurchasing
    {
        /// <summary>How the store answers purchases: unpaid (PaymentDeclined) unless a test's own
        /// call sets another failure, or null, which pays. A fresh player is unpaid again.</summary>
        public static PurchaseFailureReason? Answer { get; set; } = PurchaseFailureReason.PaymentDeclined;

        static UnityPurchasing()
        {
            StandIn.Player.Restarted += () => Answer = PurchaseFailureReason.PaymentDeclined;
        }

        /// <summary>Forgets the purchases this device has seen; the account keeps what it owns.</summary>
        public static void ClearTransactionLog() { }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The listener hears back before Initialize returns; Unity IAP answers on a later
            // frame.
            new Store(listener, builder).Start();
        }

        /// <summary>The billing service of the Play Store: the listing, the account's purchases, the answers.</summary>
        class Store : IStoreController, IExtensionProvider
        {
            class Listing { public string id { get; set; } public string title { get; set; } public string description { get; set; } public decimal price { get; set; } public string currency { get; set; } public string priceString { get; set; } }

            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            static readonly Dictionary<string, List<string>> accounts = new Dictionary<string, List<string>>();

            public Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                this.listener = listener;
                TextAsset file = Resources.Load<TextAsset>("GooglePlayListing");
                List<Listing> listing = file == null ? new List<Listing>() : JsonSerializer.Deserialize<List<Listing>>(file.text);
                List<string> owned = Owned();
                products.all = builder.products.Select(d =>
                {
                    Listing l = listing.FirstOrDefault(x => x.id == d.storeSpecificId);
                    return new Product
                    {
                        definition = d,
                        availableToPurchase = l != null,
                        metadata = l == null ? null : new ProductMetadata(l.priceString, l.title, l.description, l.currency, l.price),
                        receipt = d.type != ProductType.Consumable && owned.Contains(d.storeSpecificId) ? Receipt(d) : null
                    };
                }).ToArray();
            }

            /// <summary>What the account of the device (its data folder) owns.</summary>
            static List<string> Owned()
            {
                if (!accounts.TryGetValue(Application.persistentDataPath, out List<string> owned))
                    accounts[Application.persistentDataPath] = owned = new List<string>();
                return owned;
            }

            static string Receipt(ProductDefinition d)
            {
                return JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", TransactionId(d) }, { "Payload", "" } });
            }

            static string TransactionId(ProductDefinition d)
            {
                return "GPA." + d.storeSpecificId + "." + DateTime.Now.Ticks;
            }

            public void Start()
            {
                if (products.all.Any(p => p.availableToPurchase)) listener.OnInitialized(this, this);
                else listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            }

            public T GetExtension<T>() where T : IStoreExtension { return default(T); }

            public void InitiatePurchase(Product product)
            {
                // No availableToPurchase check here, unlike Unity IAP, which fails such a product
                // with ProductUnavailable.
                if (Answer.HasValue)
                {
                    listener.OnPurchaseFailed(product, Answer.Value);
                    return;
                }
                product.transactionID = TransactionId(product.definition);
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", product.transactionID }, { "Payload", "" } });
                if (product.definition.type != ProductType.Consumable)
                    Owned().Add(product.definition.storeSpecificId);
                // The returned Pending is ignored, so no purchase stays pending; Unity would hand
                // it back on the next start until confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// Does nothing, where Unity finishes a purchase that ProcessPurchase left Pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }
        }
    }
}
