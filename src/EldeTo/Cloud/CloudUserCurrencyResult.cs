/*
 * Plain result holder for a user's currency change: user id, currency name, balance change and
 * balance.
 */
namespace EldeTo.Cloud
{
    public class CloudUserCurrencyResult
    {
        public string UserId { get; set; }
        public string VirtualCurrency { get; set; }
        public int BalanceChange { get; set; }
        public int Balance { get; set; }
    }
}
