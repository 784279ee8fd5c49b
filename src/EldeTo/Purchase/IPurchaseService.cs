/*
 * Declares the purchase service. It buys items, restores earlier purchases where the store
 * supports it, reads item metadata and ownership, and tells whether a purchase is in progress,
 * either overall or for one item.
 */
using System;

namespace EldeTo.Purchase
{
    public interface IPurchaseService : IBaseService
    {
        bool IsBusy { get; }
        void PurchaseItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        bool PurchaseItemIsBusy(string itemId);
        ProductMetadata GetItemMetadata(string itemId);
        bool RestoreSupported();
        void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        void RestoreItemsAutomatically();
        void GetPurchasedItems(Action<CatalogItem> callback);
        bool IsItemOwned(string itemId);
    }
}
