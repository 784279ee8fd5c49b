// Stand-in for the PlayFab server (the game's server, sign-in and cloud save): the
// "PlayFabService" cloud service of the game, answering from accounts kept in a file of a server
// folder (ServerFolder, default the data folder's "PlayFabServer"), so two data folders pointed
// at one server folder share its accounts. It refuses wrong passwords, taken names and unknown
// accounts as the server would. Compiled into the game, since it implements the game's interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using EldeTo.Cloud;
using UnityEngine;

namespace EldeTo.Services
{
    public class PlayFabService : MonoBehaviour, ICloudService
    {
        public class Account
        {
            public string Id { get; set; }
            public string CustomId { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string Email { get; set; }
            public Dictionary<string, int> Currencies { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, int> Items { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> UserData { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, string> ReadOnlyData { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics { get; set; } = new Dictionary<string, int>();
        }

        public static PlayFabService Instance { get; private set; }

        /// <summary>The server's folder; empty means the data folder's "PlayFabServer".</summary>
        public string ServerFolder = "";

        private IUserProfile profile;
        private Account account;

        public string ServiceName { get { return "PlayFabService"; } }
        public IUserProfile Profile { get { return profile; } }
        public bool IsLoggedIn { get { return account != null; } }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Initialize does nothing in this stub and ignores both arguments, while the PlayFab SDK
        /// needs a title id set before it can make any call.
        /// </summary>
        public void Initialize(Type type, Dictionary<string, string> setup = null)
        {
        }

        private string ServerFile
        {
            get
            {
                string folder = string.IsNullOrEmpty(ServerFolder) ? Path.Combine(Application.persistentDataPath, "PlayFabServer") : ServerFolder;
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "accounts.json");
            }
        }

        private List<Account> Load()
        {
            return File.Exists(ServerFile) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(ServerFile)) : new List<Account>();
        }

        /// <summary>Changes the logged-in account on the server and answers with what it then holds.</summary>
        private void Change(Action<Account> change)
        {
            List<Account> accounts = Load();
            account = accounts.First(a => a.Id == account.Id);
            change(account);
            File.WriteAllText(ServerFile, JsonSerializer.Serialize(accounts));
        }

        private Account Create(List<Account> accounts, Action<Account> setup)
        {
            var created = new Account { Id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
            setup(created);
            accounts.Add(created);
            File.WriteAllText(ServerFile, JsonSerializer.Serialize(accounts));
            return created;
        }

        private static ServiceError Error(ServiceErrorCode code, string message)
        {
            return new ServiceError { ErrorCode = code, ErrorMessage = message };
        }

        private bool NotLoggedIn(Action<ServiceError> errorCallback)
        {
            if (IsLoggedIn) return false;
            if (errorCallback != null) errorCallback(Error(ServiceErrorCode.NotLoggedIn, "Not logged in."));
            return true;
        }

        /// <summary>Signs the account in and keeps its data on the profile ("login_data") for the inventory.</summary>
        private LoginResult SignIn(Account signedIn, UserProfile userProfile)
        {
            account = signedIn;
            profile = userProfile;
            userProfile.SetField("login_data", JsonSerializer.Serialize(signedIn));
            return new LoginResult { Profile = userProfile };
        }

        private UserProfile AccountProfile(Account signedIn)
        {
            UserProfile userProfile = UserProfile.Get(signedIn.Id);
            userProfile.ServiceName = ServiceName;
            userProfile.UserName = signedIn.Username;
            userProfile.Name = signedIn.Username;
            userProfile.Password = signedIn.Password;
            userProfile.Save();
            UserProfile.SetUserId(ServiceName, signedIn.Id);
            return userProfile;
        }

        /// <summary>
        /// The answer comes through a callback before this method returns, unlike the PlayFab SDK,
        /// whose calls are web requests that answer later; the same holds for every method here
        /// that takes callbacks.
        /// </summary>
        public void Login(string username, string password, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            Account found = Load().FirstOrDefault(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                errorCallback(Error(ServiceErrorCode.NotLoggedIn, "User not found"));
            else if (found.Password != password)
                errorCallback(Error(ServiceErrorCode.NotLoggedIn, "Invalid username or password"));
            else
                resultCallback(SignIn(found, AccountProfile(found)));
        }

        public void Register(string username, string password, string email, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            List<Account> accounts = Load();
            // Only emptiness is checked here, while PlayFab also limits a username to 3 to 20
            // characters and a password to 6 to 100.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                errorCallback(Error(ServiceErrorCode.InvalidJSONContent, "Username and password are required"));
            else if (accounts.Any(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase)))
                errorCallback(Error(ServiceErrorCode.InvalidJSONContent, "Username not available"));
            else
            {
                Account created = Create(accounts, a => { a.Username = username; a.Password = password; a.Email = email; });
                resultCallback(SignIn(created, AccountProfile(created)));
            }
        }

        /// <summary>Sends the account recovery mail; answers whether an account has that e-mail.</summary>
        public void ForgetPassword(string email, Action<bool> callback)
        {
            bool known = Load().Any(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            // Only a log line stands for the mail here, while PlayFab's account recovery call
            // sends an e-mail to the account's address.
            if (known) Debug.Log("PlayFabService: account recovery mail sent to " + email);
            callback(known);
        }

        /// <summary>A PlayFab profile signs in to its account; any other profile to the account of its
        /// user id, made when createAccount allows.</summary>
        public void LoginWithProfile(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            List<Account> accounts = Load();
            Account found = userProfile.ServiceName == ServiceName
                ? accounts.FirstOrDefault(a => a.Id == userProfile.UserId)
                : accounts.FirstOrDefault(a => a.CustomId == userProfile.UserId);
            if (found == null && createAccount && userProfile.ServiceName != ServiceName)
                found = Create(accounts, a => a.CustomId = userProfile.UserId);
            if (found == null)
                errorCallback(Error(ServiceErrorCode.NotLoggedIn, "User not found"));
            else
                resultCallback(SignIn(found, UserProfile.Get(userProfile.UserId)));
        }

        public void LinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            // The custom id is set even if another account already holds it, whereas PlayFab's
            // custom id linking refuses an id claimed by another player unless the link is forced.
            Change(a => a.CustomId = userProfile.UserId);
            resultCallback(new LoginResult { Profile = profile });
        }

        public void UnlinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => a.CustomId = null);
            resultCallback(new LoginResult { Profile = profile });
        }

        public void PurchaseItem(string itemId, string virtualCurrency, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            // Price and availability come from the game's own EconomySettings catalog, not from a
            // catalog kept on the server as with PlayFab.
            CatalogItem item = EconomySettings.Settings.FindItemWithItemId(itemId);
            if (item == null || !item.CanBePurchasedWithCurrency(virtualCurrency))
            {
                errorCallback(Error(ServiceErrorCode.ItemNotFound, "Item not found"));
                return;
            }
            int price = item.GetPriceTag(virtualCurrency);
            int balance;
            account.Currencies.TryGetValue(virtualCurrency, out balance);
            if (balance < price)
            {
                errorCallback(Error(ServiceErrorCode.InsufficientFunds, "Insufficient funds"));
                return;
            }
            Change(a => { a.Currencies[virtualCurrency] = balance - price; a.Items[itemId] = a.Items.GetValueOrDefault(itemId) + 1; });
            resultCallback(new PurchaseResult { PurchaseData = new List<PurchasedItem> { new PurchasedItem { ItemId = itemId, Count = 1, PurchaseType = item.PurchaseType.ToString() } } });
        }

        public void UnlockItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => a.Items[itemId] = a.Items.GetValueOrDefault(itemId) + 1);
            resultCallback(new PurchaseResult { PurchaseData = new List<PurchasedItem> { new PurchasedItem { ItemId = itemId, Count = 1 } } });
        }

        public void ConsumeItem(string itemId, int used, Action<CloudConsumeResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            if (account.Items.GetValueOrDefault(itemId) < used)
            {
                errorCallback(Error(ServiceErrorCode.ItemNotFound, "Item not found"));
                return;
            }
            // An item used up stays in the inventory with a count of zero here, while PlayFab
            // removes an item instance once its remaining uses reach zero.
            Change(a => a.Items[itemId] -= used);
            resultCallback(new CloudConsumeResult { ItemId = itemId, RemainingUses = account.Items[itemId] });
        }

        public void GetUserInventory(Action<CloudInventoryResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => { });
            resultCallback(new CloudInventoryResult { VirtualCurrencies = new Dictionary<string, int>(account.Currencies), Items = Items(account) });
        }

        private static CloudItem[] Items(Account of)
        {
            return of.Items.Select(i => new CloudItem { ItemId = i.Key, Count = i.Value }).ToArray();
        }

        public void AddCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => a.Currencies[currency] = a.Currencies.GetValueOrDefault(currency) + amount);
            resultCallback(new CloudUserCurrencyResult { UserId = account.Id, VirtualCurrency = currency, BalanceChange = amount, Balance = account.Currencies[currency] });
        }

        public void SubCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => a.Currencies[currency] = a.Currencies.GetValueOrDefault(currency) - amount);
            resultCallback(new CloudUserCurrencyResult { UserId = account.Id, VirtualCurrency = currency, BalanceChange = -amount, Balance = account.Currencies[currency] });
        }

        private static UserDataResult Data(Dictionary<string, string> data, List<string> keys)
        {
            return new UserDataResult { Data = data.Where(d => keys == null || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) };
        }

        public void GetUserData(List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => { });
            resultCallback(Data(account.UserData, keys));
        }

        public void SetUserData(Dictionary<string, string> userData, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => { foreach (var d in userData) a.UserData[d.Key] = d.Value; });
            resultCallback(Data(account.UserData, userData.Keys.ToList()));
        }

        public void GetUserReadOnlyData(List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => { });
            resultCallback(Data(account.ReadOnlyData, keys));
        }

        /// <summary>Sets or clears one bit of a user-data value of hex digits (four bits a digit, lowest bit first).</summary>
        private void Bit(string key, int bitIndex, int bitLength, bool set, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a =>
            {
                char[] digits = a.UserData.GetValueOrDefault(key, "").PadRight(bitLength / 4, '0').ToCharArray();
                int digit = Convert.ToInt32(digits[bitIndex / 4].ToString(), 16);
                digit = set ? digit | (1 << (bitIndex % 4)) : digit & ~(1 << (bitIndex % 4));
                digits[bitIndex / 4] = digit.ToString("X")[0];
                a.UserData[key] = new string(digits);
            });
            resultCallback(Data(account.UserData, new List<string> { key }));
        }

        public void AddBit(string key, int bitIndex, int bitLength, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            Bit(key, bitIndex, bitLength, true, resultCallback, errorCallback);
        }

        public void DelBit(string key, int bitIndex, int bitLength, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            Bit(key, bitIndex, bitLength, false, resultCallback, errorCallback);
        }

        public void InitBits(string key, string value, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            SetUserData(new Dictionary<string, string> { { key, value } }, resultCallback, errorCallback);
        }

        /// <summary>The title's data: this game keeps none on the server.</summary>
        public void GetGameData(List<string> keys, Action<GameDataResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Always empty in this stub, whereas PlayFab returns the title data set for the game
            // on the server.
            resultCallback(new GameDataResult { GameData = new Dictionary<string, string>() });
        }

        public void SetUserStatistics(Dictionary<string, int> userStatistics, Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            // Each value replaces the stored one, while PlayFab can aggregate a statistic by its
            // leaderboard's setting, such as keeping the maximum or adding to a sum.
            Change(a => { foreach (var s in userStatistics) a.Statistics[s.Key] = s.Value; });
            resultCallback(new UserStatisticsResult { UserStatistics = new Dictionary<string, int>(account.Statistics) });
        }

        public void GetUserStatistics(Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (NotLoggedIn(errorCallback)) return;
            Change(a => { });
            resultCallback(new UserStatisticsResult { UserStatistics = new Dictionary<string, int>(account.Statistics) });
        }

        /// <summary>The account data that came with the profile's sign-in, until the inventory took it.</summary>
        private static Account LoginData(IUserProfile userProfile)
        {
            string json = UserProfile.Get(userProfile.UserId).GetField("login_data");
            return json == null ? null : JsonSerializer.Deserialize<Account>(json);
        }

        public Dictionary<string, int> GetCurrencies(IUserProfile userProfile)
        {
            return LoginData(userProfile)?.Currencies;
        }

        public UserDataResult GetUserData(IUserProfile userProfile)
        {
            Account data = LoginData(userProfile);
            return data == null ? null : Data(data.UserData, null);
        }

        public UserDataResult GetUserDataReadOnly(IUserProfile userProfile)
        {
            Account data = LoginData(userProfile);
            return data == null ? null : Data(data.ReadOnlyData, null);
        }

        public GameDataResult GetGameData(IUserProfile userProfile)
        {
            // Always null here, since the sign-in data kept on the profile holds no title data,
            // while PlayFab's combined sign-in info can carry it.
            return null;
        }

        public CloudItem[] GetUserItems(IUserProfile userProfile)
        {
            Account data = LoginData(userProfile);
            return data == null ? null : Items(data);
        }
    }
}
