/*
 * Plain inventory result: virtual currency amounts keyed by string, plus an array of items, each
 * with an item id, a store id and a count.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    public class CloudItem
    {
        public string ItemId { get; set; }
        public string StoreId { get; set; }
        public int Count { get; set; }
    }

    public class CloudInventoryResult
    {
        public Dictionary<string, int> VirtualCurrencies;
        public CloudItem[] Items;
    }
}
