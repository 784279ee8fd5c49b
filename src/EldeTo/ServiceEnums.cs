/*
 * Holds the enums the services share: error codes, the stores a build can come from, and the kinds
 * of game data, storage, bit operations, bundle items, purchases and item pricing.
 */
namespace EldeTo
{
    /// <summary>
    /// Unknown is value 0, so a code that was never assigned reads as Unknown, not as UnknownError.
    /// </summary>
    public enum ServiceErrorCode
    {
        Unknown,
        UnknownError,
        ServiceNotAvailable,
        ServiceNotReady,
        NotLoggedIn,
        LoginProcessNotFinished,
        InsufficientFunds,
        InvalidCurrencyCode,
        ItemNotFound,
        UnknownApplication,
        InvalidJSONContent,
        UnableToConnectToDatabase,
        NoProductsAvailable,
        ValidationError,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        ExistingPurchasePending,
        SignatureInvalid,
        InternalServerError
    }

    public enum SoftwareStore
    {
        /// <summary>
        /// None is value 0, the value an unassigned store field holds.
        /// </summary>
        None,
        AppleStore,
        GooglePlay,
        Amazon,
        Windows,
        MacStore,
        Samsumg,
        Tizen,
        WP8
    }

    public enum GameDataType
    {
        Integer,
        RandomInteger,
        String,
        Float,
        RandomFloat
    }

    /// <summary>
    /// Cloud, ManualCloud and CloudReadOnly are separate values, not flags, so they cannot be
    /// combined.
    /// </summary>
    public enum DataStored
    {
        Local,
        Cloud,
        ManualCloud,
        CloudReadOnly
    }

    public enum BitOperation
    {
        Add,
        Del
    }

    public enum BundleItemType
    {
        Item,
        Currency,
        VirtualGood,
        Table
    }

    public enum PurchaseType
    {
        Consumable,
        NonConsumable,
        Subscription,
        Child,
        Free
    }

    public enum ItemPricingType
    {
        Item,
        Time
    }
}
