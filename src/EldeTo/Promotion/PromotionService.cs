/*
 * Static front for whichever promotion service BaseService currently selects. Each query forwards
 * to Current, and when none is selected it falls back to an error callback, zero, null or an empty
 * array instead of throwing. ClaimReward goes to the current inventory instead, passing the item's
 * name, install id, currency and amount.
 */
using System;
using UnityEngine;
using EldeTo.Promotion;

namespace EldeTo.Promotion
{
    public class PromotionService : BaseService<IPromotionService>
    {
        public static void LoadPromotions(SoftwareStore store, Action<PromotionResult> resultCallback = null, Action<ServiceError> errorCallback = null)
        {
            if (Current != null)
                Current.LoadPromotions(store, resultCallback, errorCallback);
            else if (errorCallback != null)
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Promotion service not foud or not selected." });
        }
        public static int Count
        {
            get { return Current != null ? Current.Count : 0; }
        }
        public static PromotionItem GetPromotionItem(int index)
        {
            return Current != null ? Current.GetPromotionItem(index) : null;
        }
        public static PromotionItem[] GetPromotionItems(PromotionItemType type)
        {
            // An empty array rather than null, so callers can loop over the result without a
            // check.
            return Current != null ? Current.GetPromotionItems(type) : new PromotionItem[0];
        }
        public static void ClaimReward(PromotionItem promoItem)
        {
            // promoItem is read only when an inventory exists; with none the claim is dropped
            // without any notice.
            if (Inventory.Current != null)
                Inventory.Current.ClaimReward(promoItem.Name, promoItem.InstallId, promoItem.Currency, promoItem.Amount);
        }
    }
}
