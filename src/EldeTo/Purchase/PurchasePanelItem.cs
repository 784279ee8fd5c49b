/*
 * Drives one shop row. Setup stores the catalog item, currency and a parent refresh action, fills
 * in the icon and texts, then UpdateButtonState shows either a buy button with a price or an owned
 * label. Buy plays a sound and asks EconomyService to purchase. On success the row and the parent
 * panel are refreshed, and any error other than a user cancel opens a dialog. A static Instance,
 * set in Awake and cleared in OnDestroy, lets the purchase callback skip its work once the panel
 * has been destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using EldeTo.Economy;
using EldeTo.Localization;

namespace EldeTo.Purchase
{
    public class PurchasePanelItem : MonoBehaviour
    {
        // Singleton class to check on destroy action when screen rotated.
        private static PurchasePanelItem Instance;
        public Image iconImage;
        public TextMeshProUGUI title;
        public TextMeshProUGUI description;
        public TextMeshProUGUI price;
        public Transform buyButton;

        private CatalogItem catalogItem;
        private string Currency;
        private UnityAction PanelAction;

        private void Awake()
        {
            // Instance holds the most recently awakened panel and is set back to null in
            // OnDestroy.
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public void Setup(UnityAction action, CatalogItem item, string currency)
        {
            PanelAction = action;
            catalogItem = item;
            Currency = currency;
            // The icon object is hidden when the item has no sprite, so no empty image frame is
            // shown.
            iconImage.gameObject.SetActive(item.Sprite != null);
            iconImage.sprite = item.Sprite;
            title.text = item.GetTitle();
            description.text = item.GetDescription();
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            if (!EconomyService.IsItemOwned(catalogItem.ItemId))
            {
                buyButton.gameObject.SetActive(true);
                // For the code "RM" the catalog's formatted price string is shown; any other
                // currency shows the bare decimal from GetPriceValue through ToString, so a value
                // of 100 shows as "100".
                if (Currency == "RM")
                {
                    price.text = catalogItem.GetPrice(Currency);
                }
                else
                {
                    decimal va = catalogItem.GetPriceValue(Currency);
                    price.text = va.ToString();
                }
            }
            else
            {
                // Owned items lose the buy button, and this is what Buy checks before purchasing.
                buyButton.gameObject.SetActive(false);
                price.text = LocalizationService.Translate("Owned");
            }
        }

        private void UpdateParentPanel()
        {
            if (PanelAction != null)
            {
                PanelAction.Invoke();
            }
        }

        public void Buy()
        {
            // A hidden button means the item is owned, so the call is ignored and no second
            // purchase starts.
            if (buyButton.gameObject.activeSelf)
            {
                SoundPlayer.PlaySound(0, 1f);
                EconomyService.PurchaseItem(catalogItem.ItemId, Currency, (PurchaseResult result) =>
                {
                    // The result can arrive after the row was destroyed, for example when the
                    // screen is rebuilt, so the refresh runs only while a panel is alive.
                    if (Instance != null)
                    {
                        UpdateButtonState();
                        UpdateParentPanel();
                    }
                }, (ServiceError error) =>
                {
                    if (error.ErrorCode != ServiceErrorCode.UserCancelled)
                    {
                        MessageDialog.Show(null, "Purchase Error", error.ErrorMessage, new string[] { "OK" }, null);
                    }
                });
            }
        }
    }
}
