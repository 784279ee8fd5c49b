using System.Collections.Generic;
using UnityEngine;
using CyveTix.Game.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using EldeTo.Purchase;

/// <summary>
/// Runs the word purchase modal dialog. Initialize records the current EventSystem drag threshold,
/// raises it to 12 pixels, sets the restore, free coins and ads buttons from the services and
/// gathers the child purchase items. HideDialog restores the recorded threshold and clears
/// Instance, so it depends on Initialize having run first. UpdateItemStates is the refresh path
/// that items call after a purchase.
/// </summary>
public class WordPurchaseDialog : UIModalDialog
{
    public static WordPurchaseDialog Instance { get; private set; }

    int pixelDragThreshold;

    public GameObject restoreButton;
    public GameObject freecoinsButton;
    public GameObject purchaseAds;

    List<WordPuchaseItem> purchaseList;

    public static void Show(UnityAction<int> callback)
    {
        var dialog = UIElementList.CreateElement<WordPurchaseDialog>();
        if (dialog != null)
        {
            dialog.callbackResponse = callback;
            dialog.Show();
        }
    }

    protected override void Initialize()
    {
        Instance = this;

        if (EventSystem.current != null)
        {
            pixelDragThreshold = EventSystem.current.pixelDragThreshold;
            // A larger threshold means more finger movement is needed before a drag begins, so
            // small movements over the buttons still count as presses.
            EventSystem.current.pixelDragThreshold = 12;
        }

        // The restore button shows only where the purchase service supports restoring.
        restoreButton.SetActive(PurchaseService.RestoreSupported());
        freecoinsButton.SetActive(GameSettings.IsRewardsAvailable());
        if (purchaseAds != null)
            purchaseAds.SetActive(!GameSettings.IsAdsRemoved());

        // Only items on active objects at this moment are collected, as GetComponentsInChildren
        // skips inactive ones by default, so later items are never refreshed.
        purchaseList = new List<WordPuchaseItem>(GetComponentsInChildren<WordPuchaseItem>());
    }

    void ReleaseDialog()
    {
        // Clearing Instance stops later calls through it from reaching this hidden dialog.
        Instance = null;

        if (EventSystem.current != null)
        {
            EventSystem.current.pixelDragThreshold = pixelDragThreshold;
        }
    }


    protected override void HideDialog()
    {
        if (animator != null)
            animator.SetBool("Visible", false);
        // Runs while hiding, so the global drag threshold goes back to its prior value whether or
        // not the hide animation exists.
        ReleaseDialog();
    }

    public void UpdateItemStates()
    {
        if (purchaseAds != null)
            purchaseAds.SetActive(!GameSettings.IsAdsRemoved());
        // Each item re-reads the ads-removed setting for its own marker.
        for (int i = 0; i < purchaseList.Count; i++)
            purchaseList[i].UpdateAdState();
    }

    public void RestoreItems()
    {
        SoundPlayer.PlaySound(0);
        GameSettings.RestoreProducts();
    }

    public void FreeCoins()
    {
        GameSettings.GetFreeCoins();
    }
}
