using System;
using UnityEngine;
using EldeTo.Social;

namespace EldeTo.Cloud
{
	/// <summary>
	/// CloudService
	/// </summary>
	public class CloudService : BaseService<ICloudService>
	{
		/// <summary>
		/// Once a service is selected, every call below checks the login state first. Failures go
		/// to errorCallback rather than being thrown. With a null errorCallback a failed call does
		/// nothing at all.
		/// </summary>
		public static System.Action UserNotAuthenticated;

		/// <summary>
		/// CloudPermissionGranted
		/// </summary>
		public static bool PermissionGranted 
		{ 
			// The flag is kept in PlayerPrefs, so it survives restarts. Any stored value other
			// than 1, or no stored value, reads as false.
			get { return PlayerPrefs.GetInt("CloudServicePermission", 0) == 1; }
			set { PlayerPrefs.SetInt("CloudServicePermission", value ? 1 : 0); } 
		}

		/// <summary>
		/// CloudService Profile
		/// </summary>
		public static IUserProfile Profile { get { return (Current != null) ? Current.Profile : null; } }

		/// <summary>
		/// Only when logged in is profile.UserId read, so profile must be non-null in that case.
		/// When logged out this returns false and never touches profile.
		/// </summary>
		public static bool IsUserLoggedIn(IUserProfile profile)
		{
			// IsLoggedIn already covers a null Current, so Current.Profile is only dereferenced
			// once a service is selected.
			if (IsLoggedIn)
				return Current.Profile.UserId == profile.UserId;
			else
				return false;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="EldeTo.Cloud.CloudService"/> is logged in.
		/// </summary>
		/// <value><c>true</c> if is logged in; otherwise, <c>false</c>.</value>
		public static bool IsLoggedIn { get { return (Current != null) ? Current.IsLoggedIn : false; } }

		/// <summary>
		/// Serrvices not selected.
		/// </summary>
		/// <param name="errorCallback">Error callback.</param>
		static void ServiceNotSelectedError(Action<ServiceError> errorCallback)
		{
			// A null callback is allowed; the error is then dropped with no log.
			if (null != errorCallback)
				errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "CloudService not selected." });
		}

		/// <summary>
		/// Services not logged in.
		/// </summary>
		/// <param name="errorCallback">Error callback.</param>
		static void ServiceNotLoggedInError(Action<ServiceError> errorCallback)
		{
			if (null != errorCallback)
				errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.NotLoggedIn, ErrorMessage = "Not logged in." });
		}

		/// <summary>
		/// Logs in with profile.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void LoginWithProfile(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// Login is the one remote call that skips the logged-in check, since it is the call
			// that establishes the session.
			if (null != Current)
				Current.LoginWithProfile(userProfile, createAccount, resultCallback, errorCallback);
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Links the with profile.
		/// </summary>
		public static void LinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// Unlike login, linking needs an existing session and reports NotLoggedIn without one.
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.LinkWithProfile(userProfile, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Unlinks the with social service.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		void UnlinkWithSocialService(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.UnlinkWithProfile(userProfile, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Purchases the item.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="virtualCurrency">Virtual currency.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void PurchaseItem(string itemId, string virtualCurrency, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// itemId and virtualCurrency are passed on unchecked; empty or null values reach
			// Current as they are.
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.PurchaseItem(itemId, virtualCurrency, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Unlocks the item.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void UnlockItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.UnlockItem(itemId, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Consumes the item.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="used">Used.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void ConsumeItem(string itemId, int used, Action<CloudConsumeResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// used is not range-checked here, so zero or negative counts are passed through.
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.ConsumeItem(itemId, used, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Gets the user inventory.
		/// </summary>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void GetUserInventory(Action<CloudInventoryResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.GetUserInventory(resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Adds the currency.
		/// </summary>
		/// <param name="currency">Currency.</param>
		/// <param name="amount">Amount.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void AddCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// amount is forwarded as given; sign and overflow are not checked at this level.
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.AddCurrency(currency, amount, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Subs the currency.
		/// </summary>
		/// <param name="currency">Currency.</param>
		/// <param name="amount">Amount.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void SubCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.SubCurrency(currency, amount, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Gets the user data.
		/// </summary>
		/// <param name="keys">Keys.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void GetUserData(System.Collections.Generic.List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.GetUserData(keys, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Sets the user data.
		/// </summary>
		/// <param name="UserData">User data.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void SetUserData(System.Collections.Generic.Dictionary<string, string> UserData, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.SetUserData(UserData, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Gets the user read only data.
		/// </summary>
		/// <param name="keys">Keys.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void GetUserReadOnlyData(System.Collections.Generic.List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.GetUserReadOnlyData(keys, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Adds the bit.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="bitIndex">Bit index.</param>
		/// <param name="bitLength">Bit length.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void AddBit(string key, int bitIndex, int bitLength, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			// bitIndex and bitLength go through unvalidated. Any bounds are for Current to
			// enforce.
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.AddBit(key, bitIndex, bitLength, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}    
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Dels the bit.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="bitIndex">Bit index.</param>
		/// <param name="bitLength">Bit length.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void DelBit(string key, int bitIndex, int bitLength, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.DelBit(key, bitIndex, bitLength, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}    
			else
				ServiceNotSelectedError(errorCallback);
		}


		/// <summary>
		/// Inits the bits.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void InitBits(string key, string value, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.InitBits(key, value, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}    
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Gets the game data.
		/// </summary>
		/// <param name="keys">Keys.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void GetGameData(System.Collections.Generic.List<string> keys, Action<GameDataResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.GetGameData(keys, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Sets the user statistics.
		/// </summary>
		/// <param name="UserStatistics">User statistics.</param>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void SetUserStatistics(System.Collections.Generic.Dictionary<string, int> UserStatistics, Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.SetUserStatistics(UserStatistics, resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Gets the user statistics.
		/// </summary>
		/// <param name="resultCallback">Result callback.</param>
		/// <param name="errorCallback">Error callback.</param>
		public static void GetUserStatistics(Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback)
		{
			if (null != Current)
			{
				if (Current.IsLoggedIn)
					Current.GetUserStatistics(resultCallback, errorCallback);
				else
					ServiceNotLoggedInError(errorCallback);
			}
			else
				ServiceNotSelectedError(errorCallback);
		}

		/// <summary>
		/// Gets the currencies.
		/// </summary>
		/// <returns>The currencies.</returns>
		/// <param name="profile">Profile.</param>
		public static System.Collections.Generic.Dictionary<string, int> GetCurrencies(IUserProfile profile)
		{
			// These synchronous lookups skip the login check the callback methods make. They
			// return null when no service is selected, so callers must handle null.
			return (null != Current) ? Current.GetCurrencies(profile) : null;
		}

		/// <summary>
		/// Gets the user data.
		/// </summary>
		/// <param name="profile">Profile.</param>
		public static UserDataResult GetUserData(IUserProfile profile)
		{
			return (null != Current) ? Current.GetUserData(profile) : null;
		}

		/// <summary>
		/// Gets the user data read only.
		/// </summary>
		/// <returns>The user data read only.</returns>
		/// <param name="profile">Profile.</param>
		public static UserDataResult GetUserDataReadOnly(IUserProfile profile)
		{ 
			return (null != Current) ? Current.GetUserDataReadOnly(profile) : null;
		}

		/// <summary>
		/// Gets the game data.
		/// </summary>
		/// <returns>The game data.</returns>
		/// <param name="profile">Profile.</param>
		public static GameDataResult GetGameData(IUserProfile profile)
		{ 
			return (null != Current) ? Current.GetGameData(profile) : null;
		}

		/// <summary>
		/// Gets the user items.
		/// </summary>
		/// <returns>The user items.</returns>
		/// <param name="profile">Profile.</param>
		public static CloudItem[] GetUserItems(IUserProfile profile)
		{
			return (null != Current) ? Current.GetUserItems(profile) : null;
		}
	}
}
