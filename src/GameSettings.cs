/*
 * Persistent singleton that wires purchase, economy and ad mediator events to game rules. Ad
 * removal is recomputed by HandleRemoveAds from several triggers: a coroutine that waits for the
 * purchase service and then checks purchased items, a coroutine that waits for the cloud store,
 * purchase service initialisation, and purchases of "adremover" or the Coins3–Coins5 packs.
 * Purchase counters coins1–coins5 live in the cloud store, and InitCloudSave must declare them
 * before CloudStore.Init. The class also tracks banner visibility, keeps a daily-fortune timestamp
 * in PlayerPrefs and shows the exit and restore dialogs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using System;
using System.Collections;
using System.Collections.Generic;
using CyveTix.Game.Utility;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Purchase;
using EldeTo.Services;
using AdMediator;
using GameRateLibrary;
using MenuGILibrary;
using UnityEngine.Analytics;

public class GameSettings : MonoBehaviour
{
    public float delay = 0;

    /// <summary>
    /// Static, so it mirrors the last ShowBanner or HideBanner request for the whole session; it is
    /// not read back from the mediator.
    /// </summary>
    private static bool banner_visible = false;

    public static GameSettings Instance
    {
        get; private set;
    }

    void Awake()
    {
        // The first instance claims Instance and subscribes to events; any later copy, for example
        // from reloading a scene that contains one, destroys itself, so handlers are never added
        // twice.
        if (Instance == null)
        {
            Instance = this;

            GameUtility.InitUnitySettings();
            DontDestroyOnLoad(gameObject);

            // Both coroutines poll until their service is ready, so ad removal is applied even if
            // purchases or cloud data arrive after Awake.
            StartCoroutine(HandlePurchasedItems());
            StartCoroutine(HandleCloudItems());

            // purchase items proxy
            PurchaseService.InitializeSucceeded += PurchaseService_InitializeSucceeded;
            EconomyService.PurchaseSucceeded += EconomyService_PurchaseSucceeded;
            EconomyService.PurchaseFailed += EconomyService_PurchaseFailed;

            // rewarded coins
            Mediator.OnAdRewarded += Mediator_OnAdRewarded;

            SetupLanguage();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void SetupLanguage()
    {
        // The language the player chose stays; the default is the second configured language,
        // which throws when fewer than two languages exist.
        if (PlayerPrefs.HasKey("I2 Language")) return;
        List<string> languages = I2.Loc.LocalizationManager.GetAllLanguages();
        string lang = languages[1];
        I2.Loc.LocalizationManager.SetLanguageAndCode(lang, I2.Loc.LocalizationManager.GetLanguageCode(lang));
    }

    private void Mediator_OnAdRewarded(string adId, string viewId, MediatorReward reward)
    {
        // Coins are granted only for the exact pair that GetFreeCoins passes to Mediator.Show; any
        // other rewarded ad or view id is ignored.
        if (string.Equals(adId, "game_reward") && string.Equals(viewId, "free_coins"))
        {
            GameUtility.SendGameAction("reward");
            // Each qualifying reward adds a fixed 25 coins.
            PlayerManager.Instance.Coins += 25;
        }
    }

    public static void ShowBanner()
    {
        if (!banner_visible)
        {
            banner_visible = true;
            Mediator.Show("game_banner");
        }
    }

    public static void HideBanner()
    {
        if (banner_visible)
        {
            banner_visible = false;
            Mediator.Hide("game_banner");
        }
    }

    public static bool BannerVisible()
    {
        return banner_visible;
    }

    public static void InitCloudSave()
    {
        CloudStoreConfig cloudConfig = new CloudStoreConfig();
        // Every counter defaults to 0, so GetInt on an untouched key yields 0 in IsPurchasedCoins.
        cloudConfig.Set("coins1", 0);
        cloudConfig.Set("coins2", 0);

        cloudConfig.Set("coins3", 0);
        cloudConfig.Set("coins4", 0);
        cloudConfig.Set("coins5", 0);

        if (LocalUserService.Instance.UseCloudService)
        {
            // The SSLocalUser slot is declared only when the local user service syncs through the
            // cloud.
            cloudConfig.Set("SSLocalUser", string.Empty);
        }

        CloudStore.Init(new GoogleCloudStore(), cloudConfig);
    }

    // coins > 0
    // Coins3, Coins4, Coins5
    public static bool IsPurchasedCoins()
    {
        // Only coins3–coins5 are summed, and coins1 and coins2 are ignored; for example, counts of
        // 0, 2 and 0 give 2, so the method returns true.
        int count = CloudStore.GetInt("coins3") + CloudStore.GetInt("coins4") + CloudStore.GetInt("coins5");
        Debug.Log("GameSettings.IsPurchasedCoins() - count: " + count.ToString());
        return count > 0;
    }

    public static bool IsAdsRemoved()
    {
		// Masks out the Interstitial bit: true if the mediator already removed interstitials, or
		// if any of the Coins3–Coins5 packs was bought.
		return ((Mediator.AdsRemoved & AdType.Interstitial) == AdType.Interstitial) || IsPurchasedCoins();
    }

	public static void ShowInterstitial()
	{
        Mediator.Show("game_full");
	}

    static DateTime DailyFortune
    {
        get
        {
            // A missing key reads as "0", which becomes the minimum DateTime value, so
            // HasDailyFortune is true on first run; an unparseable value falls back to now, which
            // makes it false for the rest of that day.
            string value = PlayerPrefs.GetString("DailyFortune", "0");
            long number = 0;
            if (Int64.TryParse(value, out number))
            {
                return new DateTime(number);
            }
            return DateTime.Now;
        }
        set
        {
            // Stored as the tick count string so the getter can parse it back exactly.
            PlayerPrefs.SetString("DailyFortune", value.Ticks.ToString());
        }
    }

    public static bool HasDailyFortune()
    {
        // The calendar dates are compared, so only a fortune shown today counts as shown.
        DateTime day = DateTime.Now.Date;
        DateTime lastDay = DailyFortune.Date;

        return day != lastDay;
    }

    public static void ShowDailyFortune()
    {
        // Records the current time, which makes HasDailyFortune false until the calendar date
        // changes.
        DailyFortune = DateTime.Now;
    }

    static void HandleRemoveAds()
    {
        Debug.Log("GameSettings.HandleRemoveAds()");

        // Starts with nothing removed; when either condition holds, all four ad types are removed
        // together and promo icons are turned off. Nothing here brings ads back when neither
        // holds.
        AdType removeAdTypes = AdType.None;

        if (EconomyService.IsItemOwned("adremover") || IsPurchasedCoins())
        {            
            removeAdTypes = AdType.Banner | AdType.Interstitial | AdType.Native | AdType.Video;
        }

        if (removeAdTypes != AdType.None) {
            Mediator.RemoveAdType(removeAdTypes);
            PromoIcons.IsEnabled = false;
        }
    }

    IEnumerator HandlePurchasedItems()
    {
        // Checks once per frame until a purchase service has been selected.
        while (PurchaseService.Current == null)
        {
            yield return null;
        }

        Debug.Log("GameSettings.HandlePurchasedItems() - PurchaseService is initialized!");

        EconomyService.GetPurchasedItems((item) =>
        {
            // Only the "adremover" item triggers a recheck; other purchased items are ignored
            // here.
            if (item.ItemId == "adremover")
            {
                HandleRemoveAds();
            }
        });
    }

    IEnumerator HandleCloudItems()
	{
		Debug.Log("GameSettings.HandleCloudItems()");

		// Waits frame by frame so IsPurchasedCoins reads cloud counters only after the store has
		// loaded them.
		while (!CloudStore.IsInitialized)
		{
			yield return null;
		}
        
		Debug.Log("GameSettings.HandleCloudItems() - CloudStore is initialized!");

		HandleRemoveAds();
	}

	void PurchaseService_InitializeSucceeded(IPurchaseService service)
    {
        HandleRemoveAds();
	}

    void EconomyService_PurchaseSucceeded(CatalogItem item, string currency)
    {
        // Item ids are capitalised ("Coins3"), while cloud keys are lowercase ("coins3"); each
        // case pairs them explicitly.
        switch (item.ItemId)
        {
            case "adremover":
                {
                    HandleRemoveAds();
                }
                break;
            
            case "Coins1":
                {
                    // Coins1 and Coins2 only bump their counters and never recheck ads, because
                    // IsPurchasedCoins does not count them.
                    CloudStore.Set("coins1", CloudStore.GetInt("coins1") + 1);
                }
                break;

            case "Coins2":
                {
                    CloudStore.Set("coins2", CloudStore.GetInt("coins2") + 1);
                }
                break;

            // upgrades
            case "Coins3":
                {
                    // The counter is raised before HandleRemoveAds runs, so the recheck already
                    // sees this purchase.
                    CloudStore.Set("coins3", CloudStore.GetInt("coins3") + 1);
                    HandleRemoveAds();
                }
                break;

            case "Coins4":
                {
                    CloudStore.Set("coins4", CloudStore.GetInt("coins4") + 1);
                    HandleRemoveAds();
                }
                break;

            case "Coins5":
                {
                    CloudStore.Set("coins5", CloudStore.GetInt("coins5") + 1);
                    HandleRemoveAds();
                }
                break;
        }
    }

    void EconomyService_PurchaseFailed(CatalogItem item, string currency, ServiceError error)
    {
        // Shows an error only for real-money ("RM") failures the user did not cancel, and only
        // when the purchase panel is not open.
        if (currency == "RM" && error.ErrorCode != ServiceErrorCode.UserCancelled)
        {
            if (!EldeTo.Purchase.PurchasePanel.IsOpen)
            {
                MessageBox.Show("Purchase Error", error.ErrorMessage, new string[] { "OK" });
            }
        }
    }

    public static void PurchaseRemoveAds(Action<bool> callback = null)
    {
        // The callback receives true from the success path and false from the error path; the
        // error details are not passed on.
        EconomyService.PurchaseItem("adremover", "RM", (PurchaseResult result) =>
        {
            Debug.Log("GameSettings.PurchaseRemoveAds() - success");

            if (callback != null)
            {
                callback(true);
            }

        }, (ServiceError error) => {

            Debug.Log("GameSettings.PurchaseRemoveAds() - failed");

            if (callback != null)
            {
                callback(false);
            }            
        });
    }

    public static void RateMe()
    {
        Analytics.CustomEvent("RateMe");
        GameRateBox.OpenRateLink();
    }

    public static void ShowGameExit()
    {
        MessageBox.Show("EXIT GAME", null, new string[] { "MORE GAMES", "RATE NOW", "YES", "CLOSE" }, (int index) =>
        {
            // Button 0 opens more games, 1 opens the rate link, and 2 ("YES") quits, as does index
            // -1; 3 ("CLOSE") matches no case and just dismisses the box.
            switch (index)
            {
                case 0:
                    GameUtility.ShowMoreGames();
                    break;

                case 1:
                    RateMe();
                    break;
                
                case -1:
                case 2:
                    Application.Quit();
                    break;
            }
        });
    }

    public static void GetFreeCoins()
    {
        Mediator.Show("game_reward", "free_coins");
    }

    public static bool IsRewardsAvailable()
    {
        return Mediator.IsLoaded("game_reward");
    }

    public static void RestoreProducts()
    {
        GameUtility.RestoreProducts((success, error) =>
        {
            if (success)
            {
                EldeTo.MessageDialog.Show(null, "Products Restored", "Products are successfully restored.", new string[] { "OK" });

                // Refreshes the word purchase dialog only if one exists, so restored items show as
                // owned without reopening it.
                if (WordPurchaseDialog.Instance != null)
                {
                    WordPurchaseDialog.Instance.UpdateItemStates();
                }

            }
            else
            {
                EldeTo.MessageDialog.Show(null, "Restore Failed", error, new string[] { "OK" });
            }
        });
    }

    // returns 1-based index
    public static int GetIntFromString(string value)
    {
        // SI-000
        string digits = string.Empty;

        // Collects every digit anywhere in the string and joins them, so "SI-004" yields "004",
        // which parses to 4, and the method returns 5.
        foreach (char c in value)
        {
            if (Char.IsDigit(c))
            {
                digits += c;
            }
        }

        // A string without digits gives an empty string and Int32.Parse throws FormatException; a
        // digit run above the int range throws OverflowException.
        return Int32.Parse(digits) + 1;
    }
}
