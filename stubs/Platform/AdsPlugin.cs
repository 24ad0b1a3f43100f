// Stand-in for the platform's interstitial ad plugin (plain: no ad is ever available).
using UnityEngine;

/// <summary>Interstitial ads.</summary>
public class AdsPlugin
{
    /// <summary>Shows the interstitial of a placement; false: no ad to show.</summary>
    public bool ShowAd(int placementId)
    {
        Debug.Log("AdsPlugin.ShowAd(" + placementId + "): no ad");
        return false;
    }
}
