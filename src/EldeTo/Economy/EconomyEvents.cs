/*
 * Delegate types for the economy's purchase, unlock, grant and revoke events; the failure forms
 * also carry the ServiceError.
 */
namespace EldeTo.Economy
{
    public delegate void PurchaseSucceeded(CatalogItem item, string currency);
    public delegate void PurchaseFailed(CatalogItem item, string currency, ServiceError error);
    public delegate void UnlockSucceeded(CatalogItem item);
    public delegate void UnlockFailed(CatalogItem item, ServiceError error);
    public delegate void ItemRevoked(CatalogItem item);
    public delegate void ItemGranted(CatalogItem item);
}
