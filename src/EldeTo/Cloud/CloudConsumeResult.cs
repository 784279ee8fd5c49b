/*
 * Plain result holder pairing an item id with its remaining use count.
 */
namespace EldeTo.Cloud
{
    public class CloudConsumeResult
    {
        public string ItemId { get; set; }
        public int RemainingUses { get; set; }
    }
}
