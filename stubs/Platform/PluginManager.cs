// Stand-in for the platform SDK bridge: the device's ad, billing, permission and network services (plain: no ad
// or video is ever available, billing answers unpaid, permissions are granted, the network is up).
using System;
using UnityEngine;

/// <summary>
/// The device's ad, billing, permission and network services. Nothing here grants content: a purchase, restore
/// or reward succeeds only when a test calls one of the Raise methods.
/// </summary>
public class PluginManager
{
    private static PluginManager _instance;

    static PluginManager()
    {
        Player.OnReset += () => _instance = null;
    }

    /// <summary>The one bridge (a fresh one after Player.Reset).</summary>
    public static PluginManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PluginManager();
            return _instance;
        }
    }

    /// <summary>Whether the device is online: always.</summary>
    public static bool netAvailable { get; } = true;

    /// <summary>Native alerts.</summary>
    public readonly InternalSDK internalSDk = new InternalSDK();

    /// <summary>Interstitial ads.</summary>
    public readonly AdsPlugin adsPlugin = new AdsPlugin();

    /// <summary>Runtime permissions.</summary>
    public readonly PermissionPlugin permissiom = new PermissionPlugin();

    /// <summary>Interstitials are tried from build index showBannerSceneIdx - 1 onward.</summary>
    public int showBannerSceneIdx = 2;

    /// <summary>True once ads were removed by a purchase.</summary>
    public bool IsAdRemovedByIAP { get; set; }

    /// <summary>Answer to a permission request: (granted, request code).</summary>
    public Action<bool, string> OnPermissionAction;

    /// <summary>An ad is about to close.</summary>
    public event Action<AdType> OnAdsWillRemoveHandler;
    /// <summary>An ad has closed.</summary>
    public event Action<AdType> OnAdsRemoveHandler;
    /// <summary>An ad started showing.</summary>
    public event Action<AdType> OnAdsShowHandler;
    /// <summary>A rewarded video ended: (item name, amount, skipped).</summary>
    public event Action<string, int, bool> OnAdsRewardHandler;
    /// <summary>An ad failed to show or play.</summary>
    public event Action<AdType> OnAdsFailedHandler;
    /// <summary>A product was bought: its id.</summary>
    public event Action<string> OnPurchaseSuccessEvent;
    /// <summary>The restore query answered: the ids owned (empty when none).</summary>
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    /// <summary>A product was restored: its id.</summary>
    public event Action<string> OnRestoreSuccessEvent;
    /// <summary>A store request began.</summary>
    public event Action OnStartIapEvent;
    /// <summary>A store request ended.</summary>
    public event Action OnEndIapEvent;

    /// <summary>Shows a rewarded video, or cross-promotion when none is ready; false: nothing shown.</summary>
    public bool ShowRewardAdOrShowCrossIfRewardNotReady(string placement = null)
    {
        Debug.Log("PluginManager: no rewarded video");
        return false;
    }

    /// <summary>Shows a rewarded interstitial; done(false): none available.</summary>
    public void ShowInterstitialRewardAd(Action<bool> done)
    {
        Debug.Log("PluginManager: no rewarded interstitial");
        if (done != null)
            done(false);
    }

    /// <summary>Buys a product: the request starts and ends unpaid (no success is raised).</summary>
    public void PurchaseById(string productId, SkuType type)
    {
        if (OnStartIapEvent != null)
            OnStartIapEvent();
        Debug.Log("PluginManager: purchase " + productId + " (" + type + ") not paid");
        if (OnEndIapEvent != null)
            OnEndIapEvent();
    }

    /// <summary>Restores purchases: the query answers with no ids.</summary>
    public void RestoreAllPurchases()
    {
        Debug.Log("PluginManager: restore found nothing");
        if (OnRestoreQuerySuccessEvent != null)
            OnRestoreQuerySuccessEvent(new string[0]);
    }

    /// <summary>Checks the network; callback gets the status code ("0": online) at the next frame.</summary>
    public void AddNetworkCheckCallBack(Action<string> callback)
    {
        PluginRunner.NextFrame(() =>
        {
            if (callback != null)
                callback("0");
        });
    }

    /// <summary>Quits the game.</summary>
    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>For tests only: the store reports that productId was bought.</summary>
    public void RaisePurchaseSuccess(string productId)
    {
        if (OnPurchaseSuccessEvent != null)
            OnPurchaseSuccessEvent(productId);
    }

    /// <summary>For tests only: a rewarded video ends with this reward.</summary>
    public void RaiseAdsReward(string itemName, int amount, bool isSkipped)
    {
        if (OnAdsRewardHandler != null)
            OnAdsRewardHandler(itemName, amount, isSkipped);
    }
}
