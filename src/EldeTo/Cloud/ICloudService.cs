/*
 * Declares the game server's operations: login and account linking with a user profile, buying,
 * unlocking and consuming items, changing currencies, reading and writing user data, setting bits
 * in user data, and reading game data and statistics. Each remote call reports through a result
 * callback or an error callback that takes a ServiceError. The last five members instead take a
 * profile and return their values at once, with no callbacks and no error path.
 */
using System;
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    /// <summary>
    /// The game's server: accounts, currencies, items, user data, bits and statistics.
    /// </summary>
    public interface ICloudService : IBaseService
    {
        IUserProfile Profile { get; }
        bool IsLoggedIn { get; }
        /// <summary>
        /// Login, link and unlink all answer with a LoginResult.
        /// </summary>
        void LoginWithProfile(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        void LinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        void UnlinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// PurchaseItem names a currency to pay with, while UnlockItem names none.
        /// </summary>
        void PurchaseItem(string itemId, string virtualCurrency, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        void UnlockItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        void ConsumeItem(string itemId, int used, Action<CloudConsumeResult> resultCallback, Action<ServiceError> errorCallback);
        void GetUserInventory(Action<CloudInventoryResult> resultCallback, Action<ServiceError> errorCallback);
        void AddCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback);
        void SubCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// This GetUserData asks for the listed keys through callbacks; its overload below takes a
        /// profile and returns directly.
        /// </summary>
        void GetUserData(List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void SetUserData(Dictionary<string, string> userData, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void GetUserReadOnlyData(List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// AddBit and DelBit name one user data key and a span of bits within it by index and
        /// length; InitBits sets that key's whole value.
        /// </summary>
        void AddBit(string key, int bitIndex, int bitLength, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void DelBit(string key, int bitIndex, int bitLength, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void InitBits(string key, string value, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void GetGameData(List<string> keys, Action<GameDataResult> resultCallback, Action<ServiceError> errorCallback);
        void SetUserStatistics(Dictionary<string, int> userStatistics, Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback);
        void GetUserStatistics(Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback);
        Dictionary<string, int> GetCurrencies(IUserProfile profile);
        UserDataResult GetUserData(IUserProfile profile);
        UserDataResult GetUserDataReadOnly(IUserProfile profile);
        GameDataResult GetGameData(IUserProfile profile);
        CloudItem[] GetUserItems(IUserProfile profile);
    }
}
