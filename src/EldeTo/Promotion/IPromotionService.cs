/*
 * Declares a service that loads the promotions for one store and then hands them out by index or
 * by item type.
 */
using System;

namespace EldeTo.Promotion
{
    public interface IPromotionService : IBaseService
    {
        void LoadPromotions(SoftwareStore store, Action<PromotionResult> resultCallback, Action<ServiceError> errorCallback);
        int Count { get; }
        PromotionItem GetPromotionItem(int index);
        PromotionItem[] GetPromotionItems(PromotionItemType type);
    }
}
