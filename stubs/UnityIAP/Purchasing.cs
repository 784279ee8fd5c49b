// Stand-in for Unity IAP (UnityEngine.Purchasing): the billing service.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
}
