/*
 * Describes one promotion entry: an app-update or reward offer for a store, with display text,
 * placement and orientation, plus app fields used for install links and reward fields for currency
 * and amount. The enums and the class are marked Serializable so Unity can store them, as in the
 * list kept by PromotionSettings.
 */
using System;
using UnityEngine;

namespace EldeTo.Promotion
{
    [Serializable]
    public enum PromotionItemType
    {
        AppUpdate = 0,
        /// <summary>
        /// Takes the next implicit value, 1, after AppUpdate.
        /// </summary>
        Reward
    }
    [Serializable]
    public enum PromotionItemOrientation
    {
        Landscape = 0,
        Portrait
    }
    [Serializable]
    public class PromotionItem
    {
        public SoftwareStore Store;
        public PromotionItemType Type;
        public int Amount = 0;
        public bool Active = true;
        public string Name = string.Empty;
        public string Description = string.Empty;
        public string Placement = string.Empty;
        public PromotionItemOrientation Orientation = PromotionItemOrientation.Landscape;
        // App promotion properties
        public string StoreId = string.Empty;
        public string BundleId = string.Empty;
        public string InstallId = string.Empty;
        public string IconUrl = string.Empty;
        // Promotion reward properties
        public string Currency = string.Empty;
        public string Secret = string.Empty;
        public Sprite Sprite { get; set; }
        public void LoadIcon(Action<bool> callback)
        {
            if (!string.IsNullOrEmpty(IconUrl))
            {
            }
            else
            {
                // With a null or empty icon address the callback gets false at once.
                callback(false);
            }
        }
    }
}
