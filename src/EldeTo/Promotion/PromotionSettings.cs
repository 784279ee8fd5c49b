/*
 * Loads the promotion list asset from Resources on first access and caches it in a static field.
 * PromotionData is a plain holder with the same list shape, outside the asset system.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EldeTo.Promotion;

namespace EldeTo.Promotion
{
    [Serializable]
    public class PromotionSettings : ScriptableObject
    {
        private static PromotionSettings settings = null; 
        [SerializeField]
        public List<PromotionItem> promos = new List<PromotionItem>();

        public static PromotionSettings Settings
        {
            get
            {
                // A failed or missing load leaves settings null, so every later access tries to
                // load again; Resources.Load returns null for a missing asset rather than
                // throwing.
                if (settings == null)
                {
                    try
                    {
                        settings = Resources.Load<PromotionSettings>("GCPromotionSettings");
                    }
                    catch (Exception e)
                    {
                        Debug.Log("PromotionSettings.Settings failed: " + e.Message);
                    }
                }
                return settings;
            }
        }
    }
    public class PromotionData
    {
        public List<PromotionItem> promos = new List<PromotionItem>();
    }
}
