// Stand-in for the platform's Android helper, which hands out the store SDK's Java bridge (plain: no device).
using UnityEngine;

/// <summary>Access to the store SDK's Android objects.</summary>
public static class AndroidHelper
{
    /// <summary>The IAP manager's Java class; its static platformCode reads 0 here.</summary>
    public static AndroidJavaObject getIapManagerAndroidObject()
    {
        return new AndroidJavaClass("com.platform.iap.IapManager");
    }
}
