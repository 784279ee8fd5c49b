/*
 * Connects the Unity IAP purchasing library to the game's purchase, validation and restore
 * interfaces. Initialize builds the product catalog from the economy settings, applies
 * store-specific and test options, and hands control to UnityPurchasing. The library's callbacks
 * (OnInitialized, ProcessPurchase, OnPurchaseFailed) then drive the rest. Ownership of
 * non-consumable and subscription items is kept in itemStates and saved to a binary file under the
 * persistent data path, while restores records what the store reported so UpdateRestoredItems can
 * reconcile after an Apple restore. PurchaseItem parks the caller's callbacks in purchaseActions
 * under the item id, and every purchase outcome removes that entry before firing the matching
 * callback. An optional restore prompt runs when a configured scene becomes active on a new
 * install version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EldeTo.Purchase;
using EldeTo.Validation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.SceneManagement;

namespace EldeTo.Services
{
    public class UnityIAPService : MonoBehaviour, IPurchaseService, IStoreListener, IValidationService, IBaseService
    {
        /// <summary>
        /// PlayerPrefs key holding the Application.version at which the restore prompt was last
        /// answered. A missing or different stored value makes RestoreItemsWithVersionCheck show
        /// the prompt again.
        /// </summary>
        private const string InstallKey = "UnityIAPServiceInstallVersion";

        // Internals
        private bool isInitialized;
        /// <summary>
        /// True from the start of Initialize until OnInitialized or OnInitializeFailed runs. It
        /// keeps IsInitialized false and stops a second Initialize from rebuilding the catalog
        /// while the first is in flight.
        /// </summary>
        private bool mInitializing;
        /// <summary>
        /// Set while an Apple, Samsung or Microsoft restore is running. While it is true, IsBusy
        /// reports true and SaveItemStates skips writing, so states changed mid-restore stay dirty
        /// until a later save.
        /// </summary>
        private bool isRestoreProcessing;
        /// <summary>
        /// Dirty flag for itemStates. SaveItemStates writes the file only when it is set, and
        /// SetProductState sets it only when a tracked item's value actually flips.
        /// </summary>
        private bool itemStatesChanged;

        // Inspector
        [Sirenix.OdinInspector.InfoBox("[+]   UNITY IAP", Sirenix.OdinInspector.InfoMessageType.Info)]
        [Sirenix.OdinInspector.InfoBox("[-]   UNITY IAP - VALIDATE", Sirenix.OdinInspector.InfoMessageType.Warning)]
        [Sirenix.OdinInspector.InfoBox("[-]   UNITY IAP - TANGLE DATA", Sirenix.OdinInspector.InfoMessageType.Warning)]
        [Sirenix.OdinInspector.Title("Test Properties", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
        public bool ClearData;
        /// <summary>
        /// UseTestPurchase makes InitStores switch on the fake store UI mode and the Microsoft
        /// mock, Amazon sandbox and Samsung always-succeed settings. It also lets
        /// RestoreItemsAutomatically proceed on platforms where RestoreSupported is false.
        /// </summary>
        [Sirenix.OdinInspector.Title("Purchase Properties", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
        public bool UseTestPurchase;
        /// <summary>
        /// Copied into the purchasing module only inside the UseTestPurchase branch of InitStores;
        /// otherwise it has no effect.
        /// </summary>
        [Tooltip("You have to enable also UseTestPurchase")]
        public FakeStoreUIMode FakeStoreUIMode;
        /// <summary>
        /// Gates the version-check prompt. When false, the scene trigger and the delayed check
        /// still run, but RestoreItemsWithVersionCheck returns without doing anything.
        /// </summary>
        public bool RestoreAutomatically;

        // Fields
        private bool RestoreSceneOpened;
        /// <summary>
        /// RestoreSceneOpened latches the first time RestoreScene becomes active, so the scene hook
        /// fires at most once. RestoreCheckOpened latches once the delayed check is scheduled,
        /// which lets OnInitialized start a check that had to wait for initialization.
        /// </summary>
        private bool RestoreCheckOpened;
        private bool automaticRestore;
        /// <summary>
        /// Both are null until OnInitialized stores them. GetItemMetadata, ConfirmPendingPurchase
        /// and the platform restore helpers dereference them without a check, so those must not run
        /// before initialization succeeds.
        /// </summary>
        private IStoreController storeController;
        private IExtensionProvider storeExtensions;
        /// <summary>
        /// Maps item id to an owned flag. MapProducts seeds it only with non-consumable and
        /// subscription items, and LoadState adds any further key found in the save file.
        /// Consumables are never tracked, so IsItemOwned and IsProductAvailable return false for
        /// them.
        /// </summary>
        private Dictionary<string, bool> itemStates = new Dictionary<string, bool>();
        /// <summary>
        /// Records the last state passed to SetProductState for every product id, tracked or not.
        /// Apple_RestoreItems clears it first, so UpdateRestoredItems sees only the states set
        /// after that clear.
        /// </summary>
        private Dictionary<string, bool> restores = new Dictionary<string, bool>();
        /// <summary>
        /// File name, combined with Application.persistentDataPath, of the binary snapshot of
        /// itemStates.
        /// </summary>
        private const string UnityIAPServiceData = "UnityIAPServiceData.dat";
        /// <summary>
        /// Computed in InitStores from module.appStore and true only on Android. The Samsung flag
        /// selects the Samsung restore path and makes RestoreSupported return true.
        /// </summary>
        private bool m_IsGooglePlayStoreSelected;
        private bool m_IsSamsungAppsStoreSelected;
        private bool m_IsCloudMoolahStoreSelected;
        /// <summary>
        /// Name of the scene whose activation triggers the automatic restore check. When empty, the
        /// scene hook never fires.
        /// </summary>
        public string RestoreScene = string.Empty;
        /// <summary>
        /// Body text of the restore dialog shown by RestoreItemsWithVersionCheck.
        /// </summary>
        public string RestoreMessage = "This is new version or clean install of the game. Do you want to now restore previously purchased items? (You can restore items any time manually).";

        // Properties
        public bool IsInitialized { get { return isInitialized && !mInitializing; } }
        /// <summary>
        /// IsReady and IsLoggedIn simply mirror IsInitialized; this class has no separate login
        /// step.
        /// </summary>
        public bool IsReady { get { return IsInitialized; } }
        public bool IsLoggedIn { get { return IsInitialized; } }
        /// <summary>
        /// True during initialization, during a restore, or while any purchase is pending.
        /// PurchaseItem refuses every purchase while it is true, so a second item cannot be bought
        /// until the first item's outcome callback has removed its entry.
        /// </summary>
        public bool IsBusy { get { return mInitializing || isRestoreProcessing || purchaseActions.Count > 0; } }

        public string ServiceName { get { return "UnityIAPService"; } }

        // Helpers
        public static string GetStoreName(SoftwareStore store)
        {
            // Returns the Unity IAP store-name constant used as the key in the product's IDs.
            // Stores without a case here, such as WP8, yield an empty string.
            switch (store)
            {
                case SoftwareStore.AppleStore:
                    return AppleAppStore.Name;
                case SoftwareStore.GooglePlay:
                    return GooglePlay.Name;
                case SoftwareStore.Windows:
                    return WindowsStore.Name;
                case SoftwareStore.Amazon:
                    return AmazonApps.Name;
                case SoftwareStore.MacStore:
                    return MacAppStore.Name;
                case SoftwareStore.Samsumg:
                    return SamsungApps.Name;
                case SoftwareStore.Tizen:
                    return TizenStore.Name;
            }
            return string.Empty;
        }

        public static ProductType ConvertPurchaseType(PurchaseType type)
        {
            // Unrecognised purchase types fall back to NonConsumable.
            switch (type)
            {
                case PurchaseType.Consumable:
                    return ProductType.Consumable;
                case PurchaseType.NonConsumable:
                    return ProductType.NonConsumable;
                case PurchaseType.Subscription:
                    return ProductType.Subscription;
            }
            return ProductType.NonConsumable;
        }

        private bool MapStore(SoftwareStore store)
        {
            switch (store)
            {
                case SoftwareStore.Amazon:
                    return true;
                case SoftwareStore.AppleStore:
                    return true;
                case SoftwareStore.Windows:
                    return true;
                case SoftwareStore.WP8:
                    return true;
                case SoftwareStore.GooglePlay:
                    return true;
                case SoftwareStore.Samsumg:
                    return true;
                case SoftwareStore.Tizen:
                    return true;
            }
            return false;
        }
        
        void OnDestroy()
        {
            // Undoes the subscription made in Awake. Without this, the static SceneManager event
            // would keep calling the handler on a destroyed component.
            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        }

        void Awake()
        {
            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        }

        private void SceneManager_activeSceneChanged(Scene from, Scene to)
        {
            // Uses a case-sensitive string.Compare on the scene name. If the service is not
            // initialized yet, RestoreItemsAutomatically schedules nothing; OnInitialized later
            // sees RestoreSceneOpened set and RestoreCheckOpened clear, and starts the check then.
            if (!RestoreSceneOpened && !string.IsNullOrEmpty(RestoreScene) && string.Compare(RestoreScene, to.name) == 0)
            {
                RestoreSceneOpened = true;
                RestoreItemsAutomatically();
            }
        }

        private void InitStores(ConfigurationBuilder builder, StandardPurchasingModule module)
        {
            Debug.Log("UnityIAPService.InitStores()");
            
            // The Google Play public key is taken from StoreSetup.StoreId and applied only when
            // running on Android with Google Play as the selected store and a non-empty id.
            m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == AppStore.GooglePlay;
            if (m_IsGooglePlayStoreSelected)
            {
                var googlePlayConfig = builder.Configure<IGooglePlayConfiguration>();
                if (googlePlayConfig != null)
                {
                    var storeSetup = EconomySettings.Settings.GetStoreSetup();
                    if (storeSetup != null && !string.IsNullOrEmpty(storeSetup.StoreId))
                    {
                        Debug.Log("UnityIAPService.InitStores() - setup IGooglePlayConfiguration public key: " + storeSetup.StoreId);
                        googlePlayConfig.SetPublicKey(storeSetup.StoreId);
                    }
                }
            }
            m_IsCloudMoolahStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == AppStore.CloudMoolah;
            m_IsSamsungAppsStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == AppStore.SamsungApps;
            
            Debug.Log("UnityIAPService.InitStores() - UseTestPurchase: " + UseTestPurchase);
            // Test-mode store settings. Initialize calls this after MapProducts, which matters
            // because WriteSandboxJSON serialises builder.products and would otherwise write an
            // empty catalog.
            if (UseTestPurchase)
            {
                module.useFakeStoreUIMode = FakeStoreUIMode;

                // Microsoft test configuration
                var configM = builder.Configure<IMicrosoftConfiguration>();
                configM.useMockBillingSystem = true;

                // Amazon test configuration
                var configA = builder.Configure<IAmazonConfiguration>();
                configA.WriteSandboxJSON(builder.products);

                // Samsung test configuration
                var configSA = builder.Configure<ISamsungAppsConfiguration>();
                configSA.SetMode(SamsungAppsMode.AlwaysSucceed);
            }

            // Tizen configuration
            var configT = builder.Configure<ITizenStoreConfiguration>();             
            // The Tizen configuration is applied on every platform with a fixed group id, whether
            // or not test mode is on.
            configT.SetGroupId("TIZEN_GROUP_ID");
        }

        private void MapProduct(ConfigurationBuilder builder, CatalogItem item)
        {
            // The product is registered under the catalog ItemId, with the store-specific id for
            // the currently selected store. Example: item "gold_100" with a Google Play id
            // "com.game.gold" becomes AddProduct("gold_100", Consumable, {"com.game.gold":
            // GooglePlay.Name}). Items with no id for that store are skipped, so they never appear
            // in storeController.products and PurchaseItem reports them as not available.
            bool mapped = false;
            IDs ids = new IDs();
            string storeId = item.GetStoreId(EconomySettings.Settings.Store);
            if (!string.IsNullOrEmpty(storeId))
            {
                mapped = true;
                ids.Add(storeId, GetStoreName(EconomySettings.Settings.Store));
            }
            if (mapped)
            {
                builder.AddProduct(item.ItemId, ConvertPurchaseType(item.PurchaseType), ids);
            }
        }

        private void MapProducts(ConfigurationBuilder builder, StandardPurchasingModule module)
        {
            Debug.Log("UnityIAPService.MapProducts() for Store: " + EconomySettings.Settings.Store);
            if (EconomySettings.Settings != null)
            {
                // Each non-consumable and subscription item is seeded into itemStates as not owned
                // before the save file is read. Dictionary.Add throws if two catalog entries share
                // an ItemId or the key is already present.
                CatalogItem[] items = EconomySettings.Settings.GetStoreItems(EconomySettings.Settings.Store, string.Empty);
                for (int i = 0; i < items.Length; i++)
                {
                    CatalogItem item = items[i];
                    switch (item.PurchaseType)
                    {
                        case PurchaseType.NonConsumable:
                            itemStates.Add(item.ItemId, false);
                            MapProduct(builder, item);
                            break;
                        case PurchaseType.Subscription:
                            itemStates.Add(item.ItemId, false);
                            MapProduct(builder, item);
                            break;
                        case PurchaseType.Consumable:
                            MapProduct(builder, item);
                            break;
                    }
                }
                // Runs after seeding, so values from the file overwrite the false defaults and
                // keys found only in the file are added.
                LoadItemStates();
            }
        }
        
        private void CheckStore(StandardPurchasingModule module)
        {
            // Only logs which platform and store were detected; it changes no state.
            if (Application.platform == RuntimePlatform.Android)
            {
                switch (module.appStore)
                {
                    case AppStore.AmazonAppStore:
                        Debug.Log("UnityIAPService platform: Android store: AmazonAppStore");
                        break;
                    case AppStore.CloudMoolah:
                        Debug.Log("UnityIAPService platform: Android store: CloudMoolah");
                        break;
                    case AppStore.GooglePlay:
                        Debug.Log("UnityIAPService platform: Android store: GooglePlay");
                        break;
                    case AppStore.SamsungApps:
                        Debug.Log("UnityIAPService platform: Android store: SamsungApps");
                        break;
                    case AppStore.WinRT:
                        Debug.Log("UnityIAPService platform: Windows store.");
                        break;
                    case AppStore.FacebookStore:
                        Debug.Log("UnityIAPService platform: Facebook store.");
                        break;
                    case AppStore.NotSpecified:
                        Debug.Log("UnityIAPService platform: Android store: NotSpecified");
                        break;
                }
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                Debug.Log("UnityIAPService platform: iOS store: AppleStore");
            if (Application.platform == RuntimePlatform.OSXPlayer)
                Debug.Log("UnityIAPService platform: OSX store: AppleStore");
            if (Application.platform == RuntimePlatform.XboxOne)
                Debug.Log("UnityIAPService platform: XboxOne store: XboxOne");
            if (Application.platform == RuntimePlatform.WindowsEditor)
                Debug.Log("UnityIAPService platform: WindowsEditor store: WindowsEditor");
            if (Application.platform == RuntimePlatform.OSXEditor)
                Debug.Log("UnityIAPService platform: OSXEditor store: OSXEditor");
            if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86)
                Debug.Log("UnityIAPService platform: Windows store: WindowsStore");
        }

        public void Initialize(Type type, Dictionary<string, string> setup = null)
        {
            // Reentry guard. The result arrives asynchronously via OnInitialized or
            // OnInitializeFailed, and the type and setup arguments are not read.
            if (!isInitialized && !mInitializing)
            {
                Debug.Log("UnityIAPService.Initialize()");
                mInitializing = true;                

                StandardPurchasingModule module = StandardPurchasingModule.Instance();
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
                
                CheckStore(module);

                // The order matters: MapProducts must fill builder.products before InitStores
                // writes the Amazon sandbox data, and both must finish before
                // UnityPurchasing.Initialize. If the builder or module is null, the flag is
                // cleared so a later call can retry, but no failure callback is raised.
                if (builder != null && module != null)
                {
                    MapProducts(builder, module);
                    InitStores(builder, module);
                    UnityPurchasing.Initialize(this, builder);
                }
                else
                    mInitializing = false;
            }
        }

        private void OnDeferred(Product item)
        {
            // Registered with the Apple extension in OnInitialized and only logs. The
            // purchaseActions entry for the item stays in place until ProcessPurchase or
            // OnPurchaseFailed reports the outcome.
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        public void CheckPayload(string payload)
        {
            // Parses a Google Play payload whose "json" field holds another JSON document as a
            // string, which is parsed a second time. Missing fields default to empty, 0 or -1, and
            // the results are only logged.
            if (!string.IsNullOrEmpty(payload))
            {
                JSON json = new JSON(payload);
                if (json.HasField("json"))
                {
                    json = new JSON(json.ToString("json"));
                    string orderId = json.HasField("orderId") ? json.ToString("orderId") : string.Empty;
                    string packageName = json.HasField("packageName") ? json.ToString("packageName") : string.Empty;
                    string productId = json.HasField("productId") ? json.ToString("productId") : string.Empty;
                    long purchaseTime = json.HasField("purchaseTime") ? json.ToLong("purchaseTime") : 0;
                    int purchaseState = json.HasField("purchaseState") ? json.ToInt("purchaseState") : -1;
                    string purchaseToken = json.HasField("purchaseToken") ? json.ToString("purchaseToken") : string.Empty;

                    Debug.Log("CheckPayload - orderId: " + orderId);
                    Debug.Log("CheckPayload - packageName: " + packageName);
                    Debug.Log("CheckPayload - productId: " + productId);
                    Debug.Log("CheckPayload - purchaseTime: " + purchaseTime);
                    Debug.Log("CheckPayload - purchaseState: " + purchaseState);
                }
            }
        }

        public void CheckReceipt(string receipt)
        {
            // Reads the Unity IAP receipt envelope. A GooglePlay receipt's Payload goes to
            // CheckPayload, an AppleStore receipt does nothing, and any other store value is
            // ignored.
            JSON json = new JSON(receipt);
            if (json.HasField("Store"))
            {
                string transactionId = json.HasField("TransactionID") ? json.ToString("TransactionID") : string.Empty;
                string store = json.ToString("Store");
                if (!string.IsNullOrEmpty(store))
                {
                    switch (store)
                    {
                        case "GooglePlay":
                            string payload = json.HasField("Payload") ? json.ToString("Payload") : string.Empty;
                            CheckPayload(payload);
                            break;
                        case "AppleStore":
                            break;
                    }
                }
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("UnityIAPService.OnInitialized()");
            // Stored first, because the product loop below and every later purchase call go
            // through these.
            storeController = controller;
            storeExtensions = extensions;
            if (extensions != null)
            {
                var appleExt = extensions.GetExtension<IAppleExtensions>();
                if (appleExt != null)
                {
                    appleExt.RegisterPurchaseDeferredListener(OnDeferred);
                }
            }
            foreach (var product in storeController.products.all)
            {
                // Only tracked types are reconciled. A receipt marks the item owned; the change
                // stays in memory and is written at the next SaveItemStates.
                if (product.definition.type == ProductType.NonConsumable || product.definition.type == ProductType.Subscription)
                {
                    if (product.hasReceipt)
                    {
                        Debug.Log("UnityIAPService.OnInitialized() - " + product.definition.id + " has receipt");
                        Debug.Log("UnityIAPService.OnInitialized() - receipt: " + product.receipt);
                        CheckReceipt(product.receipt);
                        SetProductState(product.definition.id, true);
                    }
                    else
                    {
                        Debug.Log("UnityIAPService.OnInitialized() - " + product.definition.id + " has no receipt");
                        StandardPurchasingModule module = StandardPurchasingModule.Instance();
                        // Missing receipts are acted on only for Google Play. Example: the save
                        // file says "noads" is owned but Google returns no receipt, so
                        // GetProductState gives true, the state is cleared, and
                        // CallRevokeItem("noads") is raised. Other stores keep the cached state.
                        if (module.appStore == AppStore.GooglePlay)
                        {
                            bool fromRevoke = GetProductState(product.definition.id);
                            SetProductState(product.definition.id, false);
                            if (fromRevoke)
                            {
                                EldeTo.Economy.EconomyService.CallRevokeItem(product.definition.id);
                            }
                        }
                    }
                }
                // Store-localised price, title and currency are copied onto the catalog item for
                // every product, consumables included.
                CatalogItem catalogItem = EldeTo.Economy.EconomyService.GetCatalogItem(product.definition.id);
                if (catalogItem != null)
                {
                    catalogItem.Metadata = new ProductMetadata(
                        product.metadata.localizedPriceString,
                        product.metadata.localizedTitle,
                        product.metadata.localizedDescription,
                        product.metadata.isoCurrencyCode,
                        product.metadata.localizedPrice);
                }
            }
            // Both flags are updated before RestoreItemsAutomatically, because that method
            // schedules the check only when IsReady is already true.
            isInitialized = true;
            mInitializing = false;

            if (RestoreSceneOpened && !RestoreCheckOpened)
            {
                RestoreItemsAutomatically();
            }
            BaseService<IPurchaseService>.CallInitializeSucceeded(this);
        }

        public void RestoreItemsAutomatically()
        {
            // Runs only where a platform restore exists or in test mode. The check is delayed two
            // seconds through Invoke, which looks the method up by name, so renaming
            // RestoreItemsWithVersionCheck requires changing this string as well.
            if (RestoreSupported() || UseTestPurchase)
            {
                if (IsReady)
                {
                    RestoreCheckOpened = true;
                    Invoke("RestoreItemsWithVersionCheck", 2f);
                }
                else
                {
                    automaticRestore = true;
                }
            }
        }

        private void RestoreItems()
        {
            Debug.Log("UnityIAPService.RestoreItems()");
            // Restores through the economy service rather than through the platform restore
            // methods of this class. The outcome is only logged.
            EldeTo.Economy.EconomyService.RestoreItems((result) => 
            {
                Debug.Log("UnityIAPService.RestoreItems() - RestoreItems success");
                foreach (PurchasedItem item in result.PurchaseData)
                {
                    if (item.Count > 0)
                    {
                        Debug.Log("UnityIAPService.RestoreItems() - Item restored: " + item.ItemId);
                    }
                }
            }, 
            (error) => 
            {
                Debug.Log("UnityIAPService.RestoreItems() - RestoreItems failed for reason: " + error.ErrorMessage);
            });
        }

        private void RestoreItemsWithVersionCheck()
        {
            Debug.Log("UnityIAPService.RestoreItemsWithVersionCheck()");
            if (RestoreAutomatically)
            {
                // Example: a stored value of "1.2" with Application.version "1.3", or no stored
                // value at all, shows the dialog. A matching version skips it.
                string version = PlayerPrefs.HasKey(InstallKey) ? PlayerPrefs.GetString(InstallKey) : null;
                if (string.IsNullOrEmpty(version) || version != Application.version)
                {
                    Debug.Log("UnityIAPService.RestoreItemsWithVersionCheck() - Need restore items");
                    MessageDialog.Show(null, "Restore Items", RestoreMessage, new string[] { "YES", "NO" }, (index) => 
                        {                            
                            // The version is stored whichever button is pressed, so answering NO
                            // also suppresses the prompt until the version changes again. Only
                            // index 0 (YES) starts a restore.
                            PlayerPrefs.SetString(InstallKey, Application.version);
                            if (index == 0)
                            {
                                RestoreItems();
                            }
                        });                        
                }
            }
        }

        public void OnApplicationPause(bool pause)
        {
            // Unity calls this with pause set to false when the application resumes; that is the
            // only case that saves here.
            if (!pause)
            {
                SaveItemStates();
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("UnityIAPService.OnInitializeFailed() - " + error.ToString());
            // The cases only document the reasons. Every failure is reported with the
            // NoProductsAvailable code and the reason text, and clearing mInitializing lets
            // Initialize run again.
            switch (error)
            {
                case InitializationFailureReason.PurchasingUnavailable:
                    // Ask the user if billing is disabled in device settings.
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    // Developer configuration error; check product metadata.
                    break;
                case InitializationFailureReason.AppNotKnown:
                    // Your application is not known. Check if you have configured the application properly.
                    break;
            }
            mInitializing = false;
            BaseService<IPurchaseService>.CallInitializeFailed(this, new ServiceError()
            {
                ErrorCode = ServiceErrorCode.NoProductsAvailable,
                ErrorMessage = error.ToString()
            });
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {            
            Debug.Log("UnityIAPService.OnPurchaseFailed(" + product.definition.id + ") - " + reason.ToString());
            ServiceError error = null;
            // Each store failure reason is translated to a ServiceError. ProductUnavailable maps
            // to the UnknownApplication code, and any unlisted reason maps to Unknown.
            switch (reason)
            {
                case PurchaseFailureReason.ExistingPurchasePending:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.ExistingPurchasePending,
                        ErrorMessage = "Existing purchase pending."
                    };
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.PaymentDeclined,
                        ErrorMessage = "Payment declined."
                    };
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.UnknownApplication,
                        ErrorMessage = "Product unavailable!"
                    };
                    break;
                case PurchaseFailureReason.PurchasingUnavailable:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.NoProductsAvailable,
                        ErrorMessage = "Product unavailable!"
                    };
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.SignatureInvalid,
                        ErrorMessage = "Signature Invalid!"
                    };
                    break;
                case PurchaseFailureReason.UserCancelled:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.UserCancelled,
                        ErrorMessage = "User cancelled!"
                    };
                    break;
                case PurchaseFailureReason.DuplicateTransaction:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.DuplicateTransaction,
                        ErrorMessage = "Duplicate transaction!"
                    };
                    break;
                default:
                    error = new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.Unknown,
                        ErrorMessage = "Unknown error!"
                    };
                    break;
            }
            string itemId = product.definition.id;
            // The entry is removed before the callback fires, so the callback can start a new
            // purchase without being rejected by IsBusy. Unlike FinalizeFailedPurchase, this path
            // leaves the owned state untouched.
            lock (purchaseActions)
            {
                if (purchaseActions.ContainsKey(itemId))
                {
                    var action = purchaseActions[itemId];
                    purchaseActions.Remove(itemId);
                    if (action.errorCallback != null)
                    {
                        action.errorCallback(error);
                    }
                }
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("UnityIAPService.ProcessPurchase() - ProductId: " + e.purchasedProduct.definition.id);
            Product purchasedProduct = e.purchasedProduct;
            if (purchasedProduct != null)
            {
                string itemId = purchasedProduct.definition.id;
                StoreSetup storeSetup = EconomySettings.Settings.GetStoreSetup();
                if (storeSetup != null)
                {
                    Debug.Log("UnityIAPService.ProcessPurchase() - ValidateReceipt: " + storeSetup.ValidateReceipt);
                    // With validation on and a receipt present, the receipt fields are sent to
                    // ValidationService and Pending is returned, so the store keeps the
                    // transaction open until ConfirmPendingPurchase runs in the success callback.
                    // On a validation error, FinalizeFailedPurchase runs but no confirmation is
                    // made.
                    if (storeSetup.ValidateReceipt)
                    {
                        if (purchasedProduct.hasReceipt)
                        {
                            JSON json = new JSON(purchasedProduct.receipt);
                            string store = json.HasField("Store") ? json.ToString("Store") : "None";
                            string transactionId = json.HasField("TransactionID") ? json.ToString("TransactionID") : "None";
                            string payload = json.HasField("Payload") ? json.ToString("Payload") : string.Empty;
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("Store", store);
                            data.Add("ItemId", itemId);                            
                            data.Add("TransactionId", transactionId);
                            data.Add("Receipt", purchasedProduct.receipt);
                            data.Add("Payload", payload);                            
                            data.Add("CurrencyCode", purchasedProduct.metadata.isoCurrencyCode);
                            // Price is sent in hundredths as a truncated integer. Example: a
                            // localizedPrice of 4.99 gives 499, sent as "499".
                            data.Add("Price", ((int)(purchasedProduct.metadata.localizedPrice * 100)).ToString());
                            EldeTo.Validation.ValidationService.Validate(data, (result) => 
                            {                                
                                ConfirmPendingPurchase(purchasedProduct);
                                FinalizeSuccessfulPurchase(itemId, purchasedProduct);                                
                            }, 
                            (error) => 
                            {
                                FinalizeFailedPurchase(itemId, purchasedProduct, error);
                            });
                            // The Purchase is 'pending' and not yet complete
                            return PurchaseProcessingResult.Pending;
                        }
                        else
                        {
                            // A product without a receipt cannot be validated, so it is failed and
                            // completed at once.
                            FinalizeFailedPurchase(itemId, purchasedProduct, new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.ValidationError,
                                ErrorMessage = "Product has no receipt."
                            });
                            return PurchaseProcessingResult.Complete;
                        }
                    }
                    else
                    {
                        string errorMessage = string.Empty;
                        // With validation off, a successful local check falls through to the
                        // Complete return at the end.
                        if (ValidatePurchase(purchasedProduct, out errorMessage))
                        {
                            FinalizeSuccessfulPurchase(itemId, purchasedProduct);
                        }
                        else
                        {
                            FinalizeFailedPurchase(itemId, purchasedProduct, new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.ValidationError,
                                ErrorMessage = "Validation failed. " + errorMessage
                            });
                            return PurchaseProcessingResult.Complete;
                        }
                    }
                }
                else
                    throw new Exception("UnityIAPService error. Stores not defined or invalid store selected! Check economy store settings!");
            }
            Debug.Log("UnityIAPService.ProcessPurchase() - Complete");
            return PurchaseProcessingResult.Complete;
        }

        private bool ValidatePurchase(Product purchasedProduct, out string errorMessage)
        {
            bool validPurchase = true;
            errorMessage = string.Empty;
            return validPurchase;
        }

        /// <summary>
        /// Clears the owned flag (for tracked items only) and saves, then removes the pending
        /// action and reports the error. For consumables SetProductState only touches restores.
        /// </summary>
        private void FinalizeFailedPurchase(string itemId, Product purchasedProduct, ServiceError error)
        {
            SetProductState(itemId, false);
            SaveItemStates();
            lock (purchaseActions)
            {
                if (purchaseActions.ContainsKey(itemId))
                {
                    var action = purchaseActions[itemId];
                    purchaseActions.Remove(itemId);
                    if (action.errorCallback != null)
                    {
                        action.errorCallback(error);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the item owned and saves, then answers the waiting caller with a single
        /// PurchasedItem of Count 1. Purchases replayed by a store restore usually have no pending
        /// action, so for them only the state is updated, and the save is deferred while
        /// isRestoreProcessing is set.
        /// </summary>
        private void FinalizeSuccessfulPurchase(string itemId, Product purchasedProduct)
        {
            Debug.Log("UnityIAPService.FinalizeSuccessfulPurchase() - itemId: " + itemId + " product: " + purchasedProduct);
            SetProductState(itemId, true);
            SaveItemStates();
            lock (purchaseActions)
            {
                if (purchaseActions.ContainsKey(itemId))
                {
                    var action = purchaseActions[itemId];
                    purchaseActions.Remove(itemId);
                    if (action.resultCallback != null)
                    {
                        action.resultCallback(new PurchaseResult()
                        {
                            PurchaseData = new List<PurchasedItem>()
                            {
                                new PurchasedItem()
                                {
                                    ItemId = itemId,
                                    StoreId = purchasedProduct.definition.storeSpecificId,
                                    Count = 1,
                                    PurchaseType = purchasedProduct.definition.type.ToString()
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live store metadata, or null when the id is not a registered product. It
        /// needs storeController, so it must not be called before initialization.
        /// </summary>
        ProductMetadata IPurchaseService.GetItemMetadata(string itemId)
        {
            Product product = storeController.products.WithID(itemId);
            if (product != null && product.metadata != null)
            {
                return new ProductMetadata(
                    product.metadata.localizedPriceString,
                    product.metadata.localizedTitle,
                    product.metadata.localizedDescription,
                    product.metadata.isoCurrencyCode,
                    product.metadata.localizedPrice);
            }
            return null;
        }

        private void ReportProductData(Product product)
        {
            Debug.Log("ProductId: " + product.definition.id);
            Debug.Log("StoreId: " + product.definition.storeSpecificId);
            Debug.Log("Type: " + product.definition.type.ToString());
            Debug.Log("Currency: " + product.metadata.isoCurrencyCode);
            Debug.Log("Price: " + product.metadata.localizedPrice.ToString());
            var storeItem = EconomySettings.Settings.FindItemWithItemId(product.definition.id, string.Empty);
            string storeId = storeItem.GetStoreId(EconomySettings.Settings.Store);
            Debug.Log("Real StoreId: " + storeId);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("UnityIAPService.ConfirmPendingPurchase() - " + product.definition.id);
            // Closes a transaction that ProcessPurchase left Pending; without it the store keeps
            // it open.
            storeController.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// Reads the receipt from the live store data rather than from itemStates, and returns
        /// false before initialization or for unknown ids.
        /// </summary>
        public bool IsItemHasReceipt(string itemId)
        {
            if (storeController != null && storeController.products != null)
            {
                Product product = storeController.products.WithID(itemId);
                return product != null ? product.hasReceipt : false;
            }
            return false;
        }
        
        /// <summary>
        /// Answers from the local cache only; untracked and consumable ids are false.
        /// </summary>
        public bool IsItemOwned(string itemId)
        {
            return itemStates.ContainsKey(itemId) ? itemStates[itemId] : false;
        }
        
        /// <summary>
        /// Holds the two callbacks of one in-flight purchase until the store reports the outcome.
        /// </summary>
        class PurchaseAction
        {
            public PurchaseAction(
                Action<PurchaseResult> resultCallback, 
                Action<ServiceError> errorCallback)
            {
                this.resultCallback = resultCallback;
                this.errorCallback = errorCallback;
            }

            public Action<PurchaseResult> resultCallback { get; private set; }
            public Action<ServiceError> errorCallback { get; private set; }
        }

        /// <summary>
        /// Keyed by item id. PurchaseItem adds entries, and FinalizeSuccessfulPurchase,
        /// FinalizeFailedPurchase and OnPurchaseFailed each remove one before calling back. Any
        /// non-empty state makes IsBusy true.
        /// </summary>
        Dictionary<string, PurchaseAction> purchaseActions = new Dictionary<string, PurchaseAction>();
        
        public bool PurchaseItemIsBusy(string itemId)
        {
            lock (purchaseActions)
            {
                return purchaseActions.ContainsKey(itemId);
            }
        }

        /// <summary>
        /// Errors are always delivered through errorCallback and never thrown; any exception is
        /// converted to an Unknown error. A null errorCallback means failures are silent.
        /// </summary>
        public void PurchaseItem(
            string itemId, 
            Action<PurchaseResult> resultCallback, 
            Action<ServiceError> errorCallback)
        {
            Debug.Log("UnityIAPService.PurchaseItem(" + itemId + ")");
            try
            {
                if (IsInitialized)
                {
                    // A busy service rejects the request with the PaymentDeclined code, even when
                    // the block comes from a different item or from a restore.
                    if (IsBusy)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.PaymentDeclined,
                                ErrorMessage = "Previous purchase process is unfished. Please, wait a moment."
                            });
                        }
                    }
                    else if (!purchaseActions.ContainsKey(itemId))
                    {                        
                        Product product = storeController.products.WithID(itemId);
                        if (product != null && product.availableToPurchase)
                        {
                            // The action is registered before InitiatePurchase so the entry
                            // already exists if the store reports the outcome during that call.
                            lock (purchaseActions)
                            {
                                purchaseActions.Add(itemId, new PurchaseAction(resultCallback, errorCallback));
                            }
                            storeController.InitiatePurchase(product);
                        }
                        else
                        {
                            if (errorCallback != null)
                            {
                                errorCallback(new ServiceError()
                                {
                                    ErrorCode = ServiceErrorCode.NoProductsAvailable,
                                    ErrorMessage = "Product is not found or is not available for purchase."
                                });
                            }
                        }
                    }
                    else
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.ServiceNotReady,
                                ErrorMessage = "Currently processing this item purchase."
                            });
                        }
                    }
                }
                else
                {
                    if (errorCallback != null)
                    {
                        // The message tells the caller whether initialization is still in progress
                        // or has ended without success.
                        if (mInitializing)
                        {
                            errorCallback(new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.ServiceNotReady,
                                ErrorMessage = "Purchase service (UnityIAP) initialization is unfinished. Please, wait a moment!"
                            });
                        }
                        else
                        {
                            errorCallback(new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.ServiceNotReady,
                                ErrorMessage = "Purchase service (UnityIAP) initialization failed. Please, check your data connection!"
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("UnityIAPService.PurchaseItem(" + itemId + ") - Exception during purchase: " + e.Message);
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.Unknown,
                        ErrorMessage = "Excpetion: " + e.Message
                    });
                }
            }
        }

        /// <summary>
        /// True when any non-consumable or subscription catalog item has an inventory count of 0.
        /// Example: catalog "noads" and "vip", inventory noads=1 and vip=0, gives true. With no
        /// catalog or no current inventory it returns false, and RestoreItems reports "Nothing to
        /// restore!".
        /// </summary>
        bool HasRestorableItems()
        {
            CatalogItem[] items = EldeTo.Economy.EconomyService.GetAllItems();
            if (items != null && Inventory.Current != null)
            {
                foreach (CatalogItem i in items)
                {
                    if (i.PurchaseType == PurchaseType.NonConsumable || i.PurchaseType == PurchaseType.Subscription)
                    {
                        if (Inventory.Current.GetItem(i.ItemId) == 0)
                        {
                            // has invalid non consumable or subscription item
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool RestoreSupported()
        {
            // The Samsung flag is set only by InitStores, so before Initialize this depends on the
            // platform checks alone.
            return Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.OSXPlayer
                || Application.platform == RuntimePlatform.tvOS
                || Application.platform == RuntimePlatform.WSAPlayerARM
                || Application.platform == RuntimePlatform.WSAPlayerX64
                || Application.platform == RuntimePlatform.WSAPlayerX86
                || m_IsSamsungAppsStoreSelected;
        }

        private void Apple_RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Requires storeExtensions from OnInitialized. Restores is cleared so that only states
            // reported while the store replays past purchases through ProcessPurchase count as
            // restored.
            var appleExt = storeExtensions.GetExtension<IAppleExtensions>();
            if (appleExt != null)
            {
                // Fetch the Apple store-specific subsystem.
                isRestoreProcessing = true;
                restores.Clear();
                appleExt.RestoreTransactions((success) => 
                {
                    // The flag is cleared before saving, because SaveItemStates refuses to write
                    // while a restore is in progress.
                    isRestoreProcessing = false;
                    if (success)
                    {
                        Debug.Log("UnityIAPService.RestoreProducts() - success");
                        // Reconciles against what was replayed. Example: itemStates {noads:true,
                        // vip:false} with only vip replayed ends as noads false (revoked) and vip
                        // true.
                        UpdateRestoredItems();
                        SaveItemStates();
                        if (resultCallback != null)
                        {
                            var boughtItems = new List<PurchasedItem>();
                            // Every tracked item is reported, with Count 1 if owned and 0 if not,
                            // not just the items that were restored.
                            foreach (var kvp in itemStates)
                            {
                                CatalogItem item = EldeTo.Economy.EconomyService.GetCatalogItem(kvp.Key);
                                boughtItems.Add(new PurchasedItem()
                                {
                                    ItemId = item.ItemId,
                                    StoreId = item.GetStoreId(EconomySettings.Settings.Store),
                                    Count = kvp.Value ? 1 : 0,
                                    PurchaseType = item.PurchaseType.ToString()
                                });
                            }
                            resultCallback(new PurchaseResult()
                            {
                                PurchaseData = boughtItems
                            });
                        }
                    }
                    else
                    {
                        // This does not mean anything went wrong with the restore,
                        // it just means that the platform has no previous purchases to restore.
                        Debug.Log("UnityIAPService.RestoreProducts() - failed");
                        if (errorCallback != null)
                        {
                            errorCallback(new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.InternalServerError,
                                ErrorMessage = "Restore process failed!"
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Unlike the Apple path, restores is not cleared and UpdateRestoredItems is not called, so
        /// itemStates changes only through the purchases the store replays via ProcessPurchase.
        /// </summary>
        private void Samsung_RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            var samsungExt = storeExtensions.GetExtension<ISamsungAppsExtensions>();
            if (samsungExt != null)
            {
                // Fetch the Samsung Apps store-specific subsystem.
                isRestoreProcessing = true;
                samsungExt.RestoreTransactions((success) => 
                {
                    isRestoreProcessing = false;
                    if (success)
                    {
                        // Need to update non-consumable items
                        SaveItemStates();
                        Debug.Log("UnityIAPService.RestoreProducts() - success");
                        if (resultCallback != null)
                        {
                            var boughtItems = new List<PurchasedItem>();
                            foreach (var kvp in itemStates)
                            {
                                CatalogItem item = EldeTo.Economy.EconomyService.GetCatalogItem(kvp.Key);
                                boughtItems.Add(new PurchasedItem()
                                {
                                    ItemId = item.ItemId,
                                    StoreId = item.GetStoreId(EconomySettings.Settings.Store),
                                    Count = kvp.Value ? 1 : 0,
                                    PurchaseType = item.PurchaseType.ToString()
                                });
                            }
                            resultCallback(new PurchaseResult()
                            {
                                PurchaseData = boughtItems
                            });
                        }
                    }
                    else
                    {
                        Debug.Log("UnityIAPService.RestoreProducts() - failed");
                        if (errorCallback != null)
                        {
                            errorCallback(new ServiceError()
                            {
                                ErrorCode = ServiceErrorCode.InternalServerError,
                                ErrorMessage = "Restore process failed!"
                            });
                        }
                    }
                });
            }
        }

        private void Microsoft_RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // RestoreTransactions is called synchronously, with the flag set and cleared around
            // it, and the result is built at once from the current itemStates.
            var msftExt = storeExtensions.GetExtension<IMicrosoftExtensions>();
            if (msftExt != null)
            {
                isRestoreProcessing = true;
                msftExt.RestoreTransactions();
                isRestoreProcessing = false;
                SaveItemStates();
                Debug.Log("UnityIAPService.RestoreProducts() - success");
                if (resultCallback != null)
                {
                    var boughtItems = new List<PurchasedItem>();
                    foreach (var kvp in itemStates)
                    {
                        CatalogItem item = EldeTo.Economy.EconomyService.GetCatalogItem(kvp.Key);
                        boughtItems.Add(new PurchasedItem()
                        {
                            ItemId = item.ItemId,
                            StoreId = item.GetStoreId(EconomySettings.Settings.Store),
                            Count = kvp.Value ? 1 : 0,
                            PurchaseType = item.PurchaseType.ToString()
                        });
                    }
                    resultCallback(new PurchaseResult()
                    {
                        PurchaseData = boughtItems
                    });
                }
            }
        }

        public void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            Debug.Log("UnityIAPService.RestoreProducts()");
            // Guards are applied in order: not initialized, then nothing restorable, each answered
            // through errorCallback.
            if (!IsInitialized)
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.ServiceNotReady,
                        ErrorMessage = "Purchase service initialization not ready yet. Please wait a moment."
                    });
                }
                return;
            }
            if (!HasRestorableItems())
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.ServiceNotReady,
                        ErrorMessage = "Nothing to restore!"
                    });
                }
                return;

            }

            // Process restore request for Apple
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Apple_RestoreItems(resultCallback, errorCallback);
            }
            if (Application.platform == RuntimePlatform.WSAPlayerARM ||
                Application.platform == RuntimePlatform.WSAPlayerX64 ||
                Application.platform == RuntimePlatform.WSAPlayerX86)
            {
                Microsoft_RestoreItems(resultCallback, errorCallback);
            }
            if (m_IsSamsungAppsStoreSelected)
            {
                // Process restore request for Android Samsung
                Samsung_RestoreItems(resultCallback, errorCallback);
            }
        }

        /// <summary>
        /// Tracked ids are updated and marked dirty only when their value changes; untracked ids
        /// are never added to itemStates. Every id is recorded in restores. Example:
        /// SetProductState("gold", true) for a consumable leaves itemStates alone and sets
        /// restores["gold"] to true.
        /// </summary>
        private void SetProductState(string productId, bool state)
        {
            Debug.Log("UnityIAPService.SetProductState(" + productId + ") - " + state.ToString());
            if (itemStates.ContainsKey(productId))
            {
                if (itemStates[productId] != state)
                {
                    itemStatesChanged = true;
                    itemStates[productId] = state;
                }
            }
            if (restores.ContainsKey(productId))
            {
                restores[productId] = state;
            }
            else
            {
                restores.Add(productId, state);
            }
        }

        private bool GetProductState(string productId)
        {
            // Untracked ids read as not owned; IsProductAvailable below gives the same answer from
            // the same cache.
            return itemStates.ContainsKey(productId) ? itemStates[productId] : false;
        }

        public bool IsProductAvailable(string productId)
        {
            return itemStates.ContainsKey(productId) ? itemStates[productId] : false;
        }

        private void LoadState(Stream stream)
        {
            // The file format is an Int32 entry count, then count pairs of a length-prefixed
            // string and a bool. Keys absent from itemStates are added. Disposing the reader
            // closes the stream, and a truncated file throws, leaving the entries read so far in
            // place.
            using (BinaryReader reader = new BinaryReader(stream))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    if (itemStates.ContainsKey(key))
                    {
                        itemStates[key] = reader.ReadBoolean();
                    }
                    else
                    {
                        itemStates.Add(key, reader.ReadBoolean());
                    }
                }
            }
            Debug.Log("UnityIAPService.LoadState");
        }

        public void LoadItemStates()
        {
            Debug.Log("UnityIAPService.LoadItemStates()");
            string file = Path.Combine(Application.persistentDataPath, UnityIAPServiceData);
            try
            {
                // ClearData wipes the store transaction log, the install-version key and the save
                // file before loading, so the load below then takes the missing-file path.
                if (ClearData)
                {
                    UnityPurchasing.ClearTransactionLog();
                    PlayerPrefs.DeleteKey(InstallKey);
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                using (Stream stream = File.Open(file, FileMode.Open, FileAccess.Read))
                {
                    LoadState(stream);
                }
            }
            catch (Exception e)
            {
                Debug.Log("UnityIAPService.LoadItemStates() - failed for reason: " + e.Message);
                // A missing file is created from the current defaults. A file that exists but
                // fails to read is left unchanged, and the service continues with whatever was
                // loaded.
                if (!File.Exists(file))
                {
                    itemStatesChanged = true; // called by initialize
                    SaveItemStates(); // save empty states
                }
            }
        }

        private void SaveState(Stream stream)
        {
            // Writes the same layout LoadState reads: the key count first, then each key with its
            // bool.
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(itemStates.Keys.Count);
                foreach (string key in itemStates.Keys)
                {
                    writer.Write(key);
                    writer.Write(itemStates[key]);
                }
            }
            Debug.Log("UnityIAPService.SaveState");
        }

        private void DeleteItemStates()
        {
            string file = Path.Combine(Application.persistentDataPath, UnityIAPServiceData);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        public void SaveItemStates()
        {
            try
            {
                if (itemStatesChanged && !isRestoreProcessing)
                {
                    Debug.Log("UnityIAPService.SaveItemStates()");
                    string file = Path.Combine(Application.persistentDataPath, UnityIAPServiceData);
                    // OpenOrCreate does not truncate, so a shorter snapshot leaves old bytes at
                    // the end of the file. LoadState reads only the leading count of entries and
                    // ignores them.
                    using (Stream stream = File.Open(file, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        SaveState(stream);
                    }
                    // Cleared only after a successful write; a failed write leaves the flag set,
                    // so the next call tries again.
                    itemStatesChanged = false;
                }
            }
            catch (Exception e)
            {
                Debug.Log("UnityIAPService.SaveItemStates() - failed for reason: " + e.Message);
            }
        }

        private void LogKeys(Dictionary<string, bool>.KeyCollection keys)
        {
            foreach (string key in keys)
            {
                Debug.Log("Key: " + key);
            }
        }

        private void UpdateRestoredItems()
        {
            // The keys are copied first because assigning through the indexer while enumerating
            // the live key collection would invalidate the enumerator.
            List<string> keys = new List<string>(itemStates.Keys);
            foreach (string key in keys)
            {
                Debug.Log("UnityIAPService.UpdateRestoredItems() - key: " + key);
                // An item counts as restored only if restores holds true for it. A previously
                // owned item that was not reported raises CallRevokeItem before it is cleared.
                bool restored = restores.ContainsKey(key) ? restores[key] : false;
                if (restored)
                {
                    // set purchased item
                    itemStates[key] = true;
                }
                else
                {
                    if (itemStates[key])
                    {
                        // item revoked
                        EldeTo.Economy.EconomyService.CallRevokeItem(key);
                    }
                    itemStates[key] = false;
                }
            }
        }

        public void GetPurchasedItems(Action<CatalogItem> itemCallback)
        {
            Debug.Log("UnityIAPService.GetPurchasedItems() - full count: " + itemStates.Keys.Count);
            // Calls itemCallback once for each owned tracked item, passing the catalog entry
            // looked up by id.
            foreach (string key in itemStates.Keys)
            {
                if (itemStates[key])
                {
                    Debug.Log("UnityIAPService.GetPurchasedItems() - item: " + key);
                    if (itemCallback != null)
                    {
                        itemCallback(EldeTo.Economy.EconomyService.GetCatalogItem(key));
                    }
                }
            }
        }

        public void Validate(Dictionary<string, string> data, Action<ValidationResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Missing keys become empty strings. The result callback receives the item and
            // transaction ids as given, and errorCallback is never called.
            string transactionId = data.ContainsKey("TransactionId") ? data["TransactionId"] : string.Empty;
            string itemId = data.ContainsKey("ItemId") ? data["ItemId"] : string.Empty;
            if (resultCallback != null)
            {
                resultCallback(new ValidationResult() { ItemId = itemId, TransactionId = transactionId });
            }
        }
    }
}
