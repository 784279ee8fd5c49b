/*
 * A static facade for the game economy that ties together three sources: catalog definitions from
 * EconomySettings.Settings, the player's state in Inventory.Current, and the purchase and cloud
 * services resolved through BaseService. Most reads fall back to a default (0, false, null, an
 * empty array or the caller's default) when no inventory or settings are loaded, and most writes
 * do nothing then. Purchases are routed by currency code: "RM" goes to the purchase service, and
 * any other code goes either to the cloud service or to a local deduct-and-grant, depending on the
 * item's price type. Outcomes are announced first through the static events and then through the
 * caller's callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Purchase;

namespace EldeTo.Economy
{
	public static class EconomyService
	{
		#region Events
		/// <summary>
		/// Raised by PurchaseItem when a purchase service or cloud service purchase succeeds, and
		/// by RestoreItems for each restored item, with "R" as the currency.
		/// </summary>
		public static event PurchaseSucceeded PurchaseSucceeded;
		public static event PurchaseFailed PurchaseFailed;
		public static event UnlockSucceeded UnlockSucceeded;
		public static event UnlockFailed UnlockFailed;
		public static event ItemRevoked ItemRevoked;
		/// <summary>
		/// Looks up the catalog item before raising the event, so unknown ids are dropped silently;
		/// with no subscribers the lookup is skipped entirely.
		/// </summary>
		public static void CallRevokeItem(string itemId)
		{
			if (ItemRevoked != null)
			{
				CatalogItem catalogItem = GetCatalogItem(itemId);
				if (catalogItem != null) ItemRevoked(catalogItem);
			}
		}
		public static event ItemGranted ItemGranted;
		/// <summary>
		/// Same pattern as CallRevokeItem: the event fires only when there is a subscriber and the
		/// id resolves to a catalog item.
		/// </summary>
		public static void CallItemGranted(string itemId)
		{
			if (ItemGranted != null)
			{
				CatalogItem catalogItem = GetCatalogItem(itemId);
				if (catalogItem != null) ItemGranted(catalogItem);
			}
		}
		#endregion

		#region API
		public static bool CanMakePurchases { get { return true; } }
		public static void Save()
		{
			Inventory.SaveState();
		}
		/// <summary>
		/// Most methods below check Inventory.Current themselves and degrade to a default or no-op
		/// when this is false.
		/// </summary>
		public static bool HasInventory
		{
			get
			{
				return Inventory.Current != null;
			}
		}
		public static Catalog[] GetCatalogs()
		{
			// Without settings an empty array is returned instead of null, so callers can iterate
			// without a check.
			return EconomySettings.Settings != null ? EconomySettings.Settings.catalogs.ToArray() : new Catalog[0];
		}
		public static Catalog GetCatalog(string name)
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.FindCatalog(name) : null;
		}
		public static CatalogItem[] GetAllItems()
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.GetCatalogItems(string.Empty) : new CatalogItem[0];
		}
		public static void SetActiveCatalog(string name)
		{
		}
		public static CatalogGroup GetCatalogGroup(string name)
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.FindGroupWithName(name, string.Empty) : null;
		}
		public static CatalogItem GetCatalogItem(string itemId)
		{
			return EconomySettings.Settings != null ? EconomySettings.Settings.FindItemWithItemId(itemId, string.Empty) : null;
		}

		public static Store GetStore(string storeId)
		{
			return null;
		}
		public static Store[] GetStores()
		{
			return null;
		}
		/// <summary>
		/// Requires that the item exists, accepts the currency, and that the player holds that
		/// currency at all. For a price of 100 with a balance of 120 this returns true. With no
		/// entry for the currency it returns false, even at a price of 0.
		/// </summary>
		public static bool CanBePurchaseWithCurrency(string itemId, string currency)
		{
			CatalogItem catalogItem = GetCatalogItem(itemId);
			if (catalogItem != null && catalogItem.CanBePurchasedWithCurrency(currency))
			{
				int price = catalogItem.GetPriceTag(currency);
				if (HasCurrency(currency))
				{
					int available = GetCurrency(currency);
					return (available >= price);
				}
			}
			return false;
		}
		public static bool HasCurrency(string currency)
		{
			return Inventory.Current != null ? Inventory.Current.HasCurrency(currency) : false;
		}
		public static int GetCurrency(string currency)
		{
			return Inventory.Current != null ? Inventory.Current.GetCurrency(currency) : 0;
		}
		public static void SetCurrency(string currency, int amount)
		{
			if (Inventory.Current != null) Inventory.Current.SetCurrency(currency, amount);
		}
		public static void AddCurrency(string currency, int amount)
		{
			if (Inventory.Current != null) Inventory.Current.AddCurrency(currency, amount);
		}
		public static void SubCurrency(string currency, int amount)
		{
			if (Inventory.Current != null) Inventory.Current.SubCurrency(currency, amount);
		}
		public static int MaxVirtualGood(string vgood)
		{
			VirtualGood virtualGood = EconomySettings.Settings.GetVirtualGood(vgood);
			// An unclamped or undefined good reports the full int range as its limits, so callers
			// can compare against it without a special case.
			return (virtualGood != null && virtualGood.ClampValue) ? virtualGood.MaxValue : int.MaxValue;
		}
		/// <summary>
		/// Mirrors MaxVirtualGood: an unclamped or unknown good reports int.MinValue.
		/// </summary>
		public static int MinVirtualGood(string vgood)
		{
			VirtualGood virtualGood = EconomySettings.Settings.GetVirtualGood(vgood);
			return (virtualGood != null && virtualGood.ClampValue) ? virtualGood.MinValue : int.MinValue;
		}
		/// <summary>
		/// Virtual goods are read from the same currency storage in the inventory as real
		/// currencies.
		/// </summary>
		public static int GetVirtualGood(string vgood)
		{
			return Inventory.Current != null ? Inventory.Current.GetCurrency(vgood) : 0;
		}
		public static void SetVirtualGood(string vgood, int amount)
		{
			if (Inventory.Current != null)
			{
				VirtualGood virtualGood = EconomySettings.Settings.GetVirtualGood(vgood);
				// With MinValue 0 and MaxValue 10, setting 15 stores 10 and setting -3 stores 0;
				// unclamped goods store the amount as given.
				amount = (virtualGood != null && virtualGood.ClampValue) ? Mathf.Clamp(amount, virtualGood.MinValue, virtualGood.MaxValue) : amount;
				Inventory.Current.SetCurrency(vgood, amount);
			}
		}
		public static void AddVirtualGood(string vgood, int amount)
		{
			if (Inventory.Current != null)
			{
				VirtualGood virtualGood = EconomySettings.Settings.GetVirtualGood(vgood);
				if (virtualGood != null && virtualGood.ClampValue)
				{
					int currency = Inventory.Current.GetCurrency(vgood);
					int ncurrency = Mathf.Clamp(currency + amount, virtualGood.MinValue, virtualGood.MaxValue);
					// Converts the request into the delta that is actually applied. With a balance
					// of 8, a max of 10 and an add of 5, the clamp gives 10, so only 2 is added.
					amount = ncurrency - currency;
				}
				Inventory.Current.AddCurrency(vgood, amount);
			}
		}
		public static void SubVirtualGood(string vgood, int amount)
		{
			if (Inventory.Current != null)
			{
				VirtualGood virtualGood = EconomySettings.Settings.GetVirtualGood(vgood);
				if (virtualGood != null && virtualGood.ClampValue)
				{
					int currency = Inventory.Current.GetCurrency(vgood);
					int ncurrency = Mathf.Clamp(currency - amount, virtualGood.MinValue, virtualGood.MaxValue);
					// With a balance of 3, a min of 0 and a subtract of 5, the clamp gives 0, so
					// only 3 is subtracted.
					amount = currency - ncurrency;
				}
				Inventory.Current.SubCurrency(vgood, amount);
			}
		}
		public static int GetItem(string itemId)
		{
			return Inventory.Current != null ? Inventory.Current.GetItem(itemId) : 0;
		}
		public static bool HasItemToUse(string itemId)
		{
			// Logs every call, including the recursive ones made from IsItemOwned.
			Debug.Log("Economy.HasItemToUse(" + itemId + ")");
			return Inventory.Current != null ? Inventory.Current.HasItemToUse(itemId) : false;
		}
		public static bool IsItemOwned(string itemId)
		{
			// Null, empty and the literal "none" are treated as not owned. This check also ends
			// the parent recursion below when a parent id is empty.
			if (string.IsNullOrEmpty(itemId) || string.Equals(itemId, "none")) return false;
			CatalogItem catalogItem = GetCatalogItem(itemId);
			if (catalogItem != null)
				switch (catalogItem.PurchaseType)
				{
					// Child items defer to their parent. Non-consumables and subscriptions are
					// owned if the purchase service reports them, if the inventory has a usable
					// copy, or if their parent is owned. Consumables never count as owned, and
					// unknown ids return false.
					case PurchaseType.Child: return IsItemOwned(catalogItem.Parent);
					case PurchaseType.Free: return true;
					case PurchaseType.Consumable: return false;
					case PurchaseType.NonConsumable: return PurchaseService.IsItemOwned(itemId) || HasItemToUse(itemId) || IsItemOwned(catalogItem.Parent);
					case PurchaseType.Subscription: return PurchaseService.IsItemOwned(itemId) || HasItemToUse(itemId) || IsItemOwned(catalogItem.Parent);
				}
			return false;
		}

		public static int GetGameDataInt(string key, int defaultValue = 0)
		{
			return Inventory.Current != null ? Inventory.Current.GetGameDataInt(key, defaultValue) : defaultValue;
		}
		public static string GetGameDataString(string key, string defaultValue = "")
		{
			return Inventory.Current != null ? Inventory.Current.GetGameDataString(key, defaultValue) : defaultValue;
		}
		public static float GetGameDataSingle(string key, float defaultValue = 0.0f)
		{
			return Inventory.Current != null ? Inventory.Current.GetGameDataSingle(key, defaultValue) : defaultValue;
		}
		public static void LoadUserData(Action<bool> resultCallback = null)
		{
		}
		public static void SaveUserData(Action<bool> resultCallback = null)
		{
		}
		/// <summary>
		/// All bit operations act only on keys that already exist as user data, and only with a
		/// non-negative index; otherwise the setters do nothing and HasBit returns false.
		/// </summary>
		public static void AddBit(string key, int index)
		{
			if (Inventory.Current != null && !string.IsNullOrEmpty(key) && HasUserData(key) && index >= 0)
				Inventory.Current.AddBit(key, index);
		}
		public static void DelBit(string key, int index)
		{
			if (Inventory.Current != null && !string.IsNullOrEmpty(key) && HasUserData(key) && index >= 0)
				Inventory.Current.DelBit(key, index);
		}
		public static void InitBits(string key, string value)
		{
			// An empty initial value is ignored, leaving the existing bits untouched.
			if (Inventory.Current != null && !string.IsNullOrEmpty(key) && HasUserData(key) && !string.IsNullOrEmpty(value))
				Inventory.Current.InitBits(key, value);
		}
		public static bool HasBit(string key, int index)
		{
			return (Inventory.Current != null && !string.IsNullOrEmpty(key) && HasUserData(key) && index >= 0) ? Inventory.Current.HasBit(key, index) : false;
		}
		public static void SetUserData(string key, int value)
		{
			if (Inventory.Current != null) Inventory.Current.SetUserData(key, value);
		}
		public static void SetUserData(string key, float value)
		{
			if (Inventory.Current != null) Inventory.Current.SetUserData(key, value);
		}
		public static void SetUserData(string key, string value)
		{
			if (Inventory.Current != null) Inventory.Current.SetUserData(key, value);
		}
		public static void SaveUserData(string key, string value)
		{
			if (Inventory.Current != null)
			{
			}
		}
		/// <summary>
		/// Used as the existence gate for the bit operations above.
		/// </summary>
		public static bool HasUserData(string key)
		{
			return Inventory.Current != null ? Inventory.Current.HasUserData(key) : false;
		}
		public static int GetUserDataInt(string key, int defaultValue = 0)
		{
			return Inventory.Current != null ? Inventory.Current.GetUserDataInt(key, defaultValue) : defaultValue;
		}
		public static string GetUserDataString(string key, string defaultValue = "")
		{
			return Inventory.Current != null ? Inventory.Current.GetUserDataString(key, defaultValue) : defaultValue;
		}
		public static float GetUserDataSingle(string key, float defaultValue = 0.0f)
		{
			return Inventory.Current != null ? Inventory.Current.GetUserDataSingle(key, defaultValue) : defaultValue;
		}

		/// <summary>
		/// Statistics pass straight through to the inventory; without one, reads return the
		/// caller's default.
		/// </summary>
		public static int GetStatistic(string key, int defaultValue = 0)
		{
			return Inventory.Current != null ? Inventory.Current.GetStatistic(key, defaultValue) : defaultValue;
		}
		public static void SetStatistic(string key, int value)
		{
			if (Inventory.Current != null)
				Inventory.Current.SetStatistic(key, value);
		}
		public static void AddStatistic(string key, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.AddStatistic(key, amount);
		}
		public static void SubStatistic(string key, int amount)
		{
			if (Inventory.Current != null)
				Inventory.Current.SubStatistic(key, amount);
		}

		// Inventory, CloudSave, IAP
		private static void BundleToInventory(List<BundleItem> items)
		{
			// Both currency entries and virtual-good entries are added to the same currency
			// storage; entries of any other type are skipped.
			if (items != null)
			{
				foreach (BundleItem b in items)
				{
					switch (b.Type)
					{
						case BundleItemType.Currency: Inventory.Current.AddCurrency(b.ItemId, b.Quantity); break;
						case BundleItemType.VirtualGood: Inventory.Current.AddCurrency(b.ItemId, b.Quantity); break;
					}
				}
			}
		}
        /// <summary>
        /// Settles a purchase locally: the price is deducted and the item is granted for the given
        /// duration. No PurchaseSucceeded or PurchaseFailed event is raised here, and errors are
        /// reported only through errorCallback. A price of 50 with a balance of 50 succeeds and
        /// leaves 0.
        /// </summary>
        public static void GrantItem(string itemId, string currency, TimeSpan time, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
        {
			Debug.Log("Economy.GrantItem(" + itemId + ") for seconds: " + time.TotalSeconds);
			// The InvalidCurrencyCode branch is taken both for "RM" and when no inventory is
			// loaded.
			if (currency != "RM" && Inventory.Current != null)
			{
				CatalogItem catalogItem = GetCatalogItem(itemId);
				if (catalogItem != null)
				{
					int price = catalogItem.GetPriceTag(currency);
					int nvalue = Inventory.Current.GetCurrency(currency);
					if (price <= nvalue)
					{
						Inventory.Current.SubCurrency(currency, price);
						Inventory.Current.GrantItem(itemId, time);
						if (resultCallback != null)
						{
							// The synthetic result holds a single entry with a count of 1 and an
							// empty store id and purchase type.
							PurchaseResult result = new PurchaseResult();
							result.PurchaseData = new List<PurchasedItem>();
							result.PurchaseData.Add(new PurchasedItem() { Count = 1, ItemId = itemId, StoreId = string.Empty, PurchaseType = string.Empty });
							resultCallback(result);
						}
					}
					else if (errorCallback != null)
					{
						ServiceError error = new ServiceError() { ErrorCode = ServiceErrorCode.InsufficientFunds, ErrorMessage = "Not enough funds." };
						errorCallback(error);
					}
				}
				else if (errorCallback != null)
				{
					ServiceError error = new ServiceError() { ErrorCode = ServiceErrorCode.ItemNotFound, ErrorMessage = "Item not found in catalog." };
					errorCallback(error);
				}
			}
			else if (errorCallback != null)
			{
				ServiceError error = new ServiceError() { ErrorCode = ServiceErrorCode.InvalidCurrencyCode, ErrorMessage = "You can't grant item with real cash." };
				errorCallback(error);
			}
		}  
		public static void RevokeItem(string itemId)
		{
			if (Inventory.Current != null)
				Inventory.Current.RevokeItem(itemId);
		}
		public static void ResetItem(string itemId)
		{
			if (Inventory.Current != null)
				Inventory.Current.ResetItem(itemId);
		}
		public static bool PurchaseItemIsBusy(string itemId)
		{
			return EldeTo.Purchase.PurchaseService.PurchaseItemIsBusy(itemId);
		}
		/// <summary>
		/// Success and failure are delivered in the same order on every path: the static event
		/// first, then the caller's callback.
		/// </summary>
		public static void PurchaseItem(string itemId, string currency, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
        {
			Debug.Log("Economy.PurchaseItem(" + itemId + ") with currency: " + currency);

			if (currency == "RM")
			{
				IPurchaseService purchaseService = BaseService<IPurchaseService>.Current;
				if (purchaseService != null)
				{
					purchaseService.PurchaseItem(itemId, (PurchaseResult purchaseResult) =>
					{
						// Granting items
						if (Inventory.Current != null) Inventory.Current.FinishPurchaseItem(itemId, currency);
						// Runs after FinishPurchaseItem, so listeners and the callback see the
						// inventory already updated.
						if (PurchaseSucceeded != null) PurchaseSucceeded(GetCatalogItem(itemId), currency);
						if (resultCallback != null) resultCallback(purchaseResult);
					}, (ServiceError purchaseError) =>
					{
						if (PurchaseFailed != null) PurchaseFailed(GetCatalogItem(itemId), currency, purchaseError);
						if (errorCallback != null) errorCallback(purchaseError);
					});
				}
				else
				{
					ServiceError purchaseError = new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Purchase service not found!" };
					// With no purchase service, the failure is reported synchronously, before
					// PurchaseItem returns.
					if (PurchaseFailed != null) PurchaseFailed(GetCatalogItem(itemId), currency, purchaseError);
					if (errorCallback != null) errorCallback(purchaseError);
				}
			}
			else
			{
				ICloudService cloudService = BaseService<ICloudService>.Current;
				if (cloudService != null)
				{
					// Looks the item up in the settings directly, without the null-settings guard
					// used by GetCatalogItem.
					CatalogItem item = EconomySettings.Settings.FindItemWithItemId(itemId, string.Empty);
					if (item != null)
					{
						PriceTag priceTag = item.GetPriceInfo(currency);
						// Only prices of type Item go to the cloud service. Every other pricing
						// type is settled locally through GrantItem, with the grant duration taken
						// from priceTag.Time in seconds.
						if (priceTag.PriceType == ItemPricingType.Item)
						{
							cloudService.PurchaseItem(itemId, currency, (PurchaseResult purchaseResult) =>
							{
								// Granting items
								if (Inventory.Current != null) Inventory.Current.FinishPurchaseItem(itemId, currency);
								if (PurchaseSucceeded != null) PurchaseSucceeded(GetCatalogItem(itemId), currency);
								if (resultCallback != null) resultCallback(purchaseResult);
							}, (ServiceError purchaseError) =>
							{
								if (PurchaseFailed != null) PurchaseFailed(GetCatalogItem(itemId), currency, purchaseError);
								if (errorCallback != null) errorCallback(purchaseError);
							});
						}
						else
						{
							GrantItem(itemId, currency, TimeSpan.FromSeconds(priceTag.Time), resultCallback, errorCallback);
						}
					}
					else
					{
						ServiceError purchaseError = new ServiceError() { ErrorCode = ServiceErrorCode.UnknownApplication, ErrorMessage = "Product not found!" };
						// The event receives a null item here because the catalog lookup has just
						// failed.
						if (PurchaseFailed != null) PurchaseFailed(null, currency, purchaseError);
						if (errorCallback != null) errorCallback(purchaseError);
					}
				}
				else
				{
					ServiceError purchaseError = new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Cloud service not found!" };
					if (PurchaseFailed != null) PurchaseFailed(GetCatalogItem(itemId), currency, purchaseError);
					if (errorCallback != null) errorCallback(purchaseError);
				}
			}
		}
        /// <summary>
        /// Unlocking goes only through the cloud service; this method does not change the local
        /// inventory itself.
        /// </summary>
        public static void UnlockItem(string itemId, Action<PurchaseResult> resultCallback = null, Action<ServiceError> errorCallback = null)
        {
            ICloudService cloudService = BaseService<ICloudService>.Current;
			if (cloudService != null)
			{
				cloudService.UnlockItem(itemId, (PurchaseResult unlockResult) =>
				{
					if (UnlockSucceeded != null) UnlockSucceeded(GetCatalogItem(itemId));
					if (resultCallback != null) resultCallback(unlockResult);
				}, (ServiceError unlockError) =>
				{
					if (UnlockFailed != null) UnlockFailed(GetCatalogItem(itemId), unlockError);
					if (errorCallback != null) errorCallback(unlockError);
				});
			}
			else
			{
				ServiceError unlockError = new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Cloud service not found!" };
				if (UnlockFailed != null) UnlockFailed(GetCatalogItem(itemId), unlockError);
				if (errorCallback != null) errorCallback(unlockError);
			}
        }
        /// <summary>
        /// Each restored entry is written to the inventory with its count, and the state is saved
        /// once after the loop. When no inventory is loaded, neither the events nor resultCallback
        /// run.
        /// </summary>
        public static void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
			PurchaseService.RestoreItems((PurchaseResult result) =>
			{
				// Granting items
				if (Inventory.Current != null)
				{
					foreach(var item in result.PurchaseData)
					{
						Inventory.RestoreItem(item.ItemId, item.Count);
						if (PurchaseSucceeded != null) PurchaseSucceeded(GetCatalogItem(item.ItemId), "R");
					}
					Inventory.SaveState();
					if (resultCallback != null) resultCallback(result);
				}
			}, (ServiceError error) =>
			{
				if (errorCallback != null) errorCallback(error);
			});
        }
        /// <summary>
        /// Passes the callback straight to the purchase service.
        /// </summary>
        public static void GetPurchasedItems(Action<CatalogItem> itemCallback)
        {
			PurchaseService.GetPurchasedItems(itemCallback);
		}

		public static void CheckRewardStates()
        {
			if (Inventory.Current != null)
				Inventory.Current.CheckRewardStates();
        }

		/// <summary>
		/// Both reward queries return false when no inventory is loaded.
		/// </summary>
		public static bool HasReward(string InstallId)
        {
			return (Inventory.Current != null) ? Inventory.Current.HasReward(InstallId) : false;
		}

		public static bool HasRewarded(string InstallId)
		{
			return (Inventory.Current != null) ? Inventory.Current.HasRewarded(InstallId) : false;
		}
		#endregion
	}
}
