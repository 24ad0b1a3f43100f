/*
 * Turns in-app purchase results into content unlocks. Each Buy method asks PluginManager to buy
 * one product id; in the Windows or macOS editor it fakes success by passing that id to
 * OnRestoreQuerySuccess. While enabled, the component listens to PluginManager's purchase and
 * restore events. Successful ids go through CheckIapId, which updates LockModel and broadcasts
 * "UnlockByType" so that views such as CakeMakeView can react.
 */
using UnityEngine;
using UnityEngine.Events;

public class Purchases : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnClickClose()
    {
    }

    public void BuyDecoration(bool isAutoClose = true)
    {
        // In the editor no store is called; the id goes through the restore path, which also shows
        // the restored dialog.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            string[] _purchases = { AppConfigs.Iapid_decoration };
            OnRestoreQuerySuccess(_purchases);
            if (isAutoClose)
                OnClickClose();
        }
        else
        {
            // On a device the result arrives later through OnPurchaseSuccessEvent, which is
            // handled only while this component is enabled.
            PluginManager.Instance.PurchaseById(AppConfigs.Iapid_decoration, SkuType.INAPP);
        }
    }

    public void BuyAds(bool isAutoClose = true)
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            string[] _purchases = { AppConfigs.Iapid_ads };
            OnRestoreQuerySuccess(_purchases);
            if (isAutoClose)
                OnClickClose();
        }
        else
        {
            PluginManager.Instance.PurchaseById(AppConfigs.Iapid_ads, SkuType.INAPP);
        }
    }

    public void BuyFoods(bool isAutoClose = true)
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            string[] _purchases = { AppConfigs.Iapid_food };
            OnRestoreQuerySuccess(_purchases);
            if (isAutoClose)
                OnClickClose();
        }
        else
        {
            PluginManager.Instance.PurchaseById(AppConfigs.Iapid_food, SkuType.INAPP);
        }
    }

    public void BuyAll(bool isAutoClose = true)
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            string[] _purchases = { AppConfigs.Iapid_unlockall };
            OnRestoreQuerySuccess(_purchases);
            if (isAutoClose)
                OnClickClose();
        }
        else
        {
            PluginManager.Instance.PurchaseById(AppConfigs.Iapid_unlockall, SkuType.INAPP);
        }
    }
    public void Restore()
    {
        PluginManager.Instance.RestoreAllPurchases();
    }

    /// <summary>
    /// Handlers are added here and the same ones are removed in OnDisable, so PluginManager does
    /// not call into a disabled or destroyed component.
    /// </summary>
    void OnEnable()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }

    void OnDisable()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    }

    private void OnPurchaseSuccess(string iapId)
    {
        CheckIapId(iapId);
    }

    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        Debug.LogWarning("======OnRestoreQuerySuccess==="+iapIds);
        // A null or empty list shows the no-record dialog; otherwise every id is checked before a
        // single restored dialog is shown.
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                string _id = iapIds[i];
                CheckIapId(_id);
            }
            PluginManager.Instance.internalSDk.popAlertDialog("Your content has been restored!");
        }
        else {
            PluginManager.Instance.internalSDk.popAlertDialog("No purchase record has been found.");
        }
    }

    private void OnRestoreSuccess(string iapId)
    {
        // The id is not inspected; any restore success sets the ad-removal flag.
        PluginManager.Instance.IsAdRemovedByIAP = true;
    }

    private void OnProductRequestBegin()
    {
    }

    private void OnProductRequestEnd()
    {
    }

    /// <summary>
    /// An unknown id matches no branch and changes nothing.
    /// </summary>
    void CheckIapId(string iapId)
    {
        Debug.LogWarning("======CheckIapId==="+iapId);
        if (iapId == AppConfigs.Iapid_decoration)
        {
            // LockModel is updated before the event is dispatched, so listeners that query it
            // during "UnlockByType" already see the unlock.
            Singleton<LockModel>.Instance.setDecorationUnlocked(true);
            Messenger.DispatchEvent("UnlockByType", LockModel.UnlockContent.UnlockDecoration);
        }
        else if (iapId == AppConfigs.Iapid_food)
        {
            Singleton<LockModel>.Instance.setFoodUnlocked(true);
            Messenger.DispatchEvent("UnlockByType", LockModel.UnlockContent.UnlockFood);
        }
        else if (iapId == AppConfigs.Iapid_unlockall)
        {
            // Unlock-all and remove-ads also set the ad-removal flag; decoration and food
            // purchases do not.
            PluginManager.Instance.IsAdRemovedByIAP = true;
            Singleton<LockModel>.Instance.setAllUnlocked(true);
            Messenger.DispatchEvent("UnlockByType", LockModel.UnlockContent.UnlockAll);
        }
        else if (iapId == AppConfigs.Iapid_ads)
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
            Singleton<LockModel>.Instance.setAdsUnlocked(true);
            Messenger.DispatchEvent("UnlockByType", LockModel.UnlockContent.UnlockAds);
        }
    }
}
