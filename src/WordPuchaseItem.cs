using UnityEngine;
using UnityEngine.UI;

using TMPro;

using EldeTo.Economy;
using EldeTo.Purchase;

/// <summary>
/// Shows one store item looked up by ItemId, fills its title and its "RM" price, and toggles the
/// noAds marker from the ads-removed setting. A successful purchase asks WordPurchaseDialog to
/// refresh every item. If the catalogue has no such item, the texts keep their prior content.
/// </summary>
public class WordPuchaseItem : MonoBehaviour
{
    public string ItemId;

    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textPrice;
    public GameObject noAds;

    EldeTo.CatalogItem item;

    void Start()
    {
        item = EconomyService.GetCatalogItem(ItemId);
        if (item != null)
        {
            textTitle.text = item.GetTitle();
            textPrice.text = item.GetPrice("RM");
        }

        UpdateAdState();
    }

    public void UpdateAdState()
    {
        // The marker stays visible while ads have not been removed.
        if (noAds != null)
            noAds.SetActive(!GameSettings.IsAdsRemoved());
    }

    public void Purchase()
    {
        SoundPlayer.PlaySound("accept");
        EconomyService.PurchaseItem(ItemId, "RM",
            (result) =>
            {
                // On failure nothing is refreshed, because the error callback is empty.
                WordPurchaseDialog.Instance.UpdateItemStates();
            },
            (error) =>
            {
            }
        );
    }
}
