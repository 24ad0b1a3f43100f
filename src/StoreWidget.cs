/*
 * Store panel that wires five buttons to purchase actions and greys out the buying buttons once
 * content is unlocked. Every handler plays a click sound first. In debug mode a handler sets the
 * LockModel flag itself and dispatches "UnlockByType" with the matching content. Otherwise it
 * returns early when everything is already unlocked, or asks Purchases to buy. Restore always
 * forwards to Purchases.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoreWidget : BaseWidget 
{
    /// <summary>
    /// Inspector switch that makes the buy buttons unlock content locally instead of going through
    /// Purchases.
    /// </summary>
    [SerializeField]
    private bool isDebug;

    [SerializeField]
    private Button _decorationsButton;

    [SerializeField]
    private Button _fullVersionButton;

    [SerializeField]
    private Button _allFoodButton;

    [SerializeField]
    private Button _noadsButton;
    [SerializeField]
    private Button _restorePurchaseButton;
    /// <summary>
    /// Must be assigned in the inspector; the non-debug handlers and restore all call it.
    /// </summary>
    [SerializeField]
    private Purchases _purchases = null;


	public override void Init () {
		base.Init ();
		_decorationsButton.onClick.AddListener(decorationsButtonClickHandler);
		_fullVersionButton.onClick.AddListener(fullVersionButtonClickHandler);
		_allFoodButton.onClick.AddListener(allFoodButtonClickHandler);
		_noadsButton.onClick.AddListener(noadsButtonClickHandler);
		_restorePurchaseButton.onClick.AddListener(restorePurchaseButtonClickHandler);

        // Either every separate unlock or the single all-unlocked flag disables the four buying
        // buttons. Setting enabled on the Button stops clicks, and the grey tint marks the button
        // visually. Restore stays active.
        if (Singleton<LockModel>.Instance.isFoodUnlocked 
            && Singleton<LockModel>.Instance.isAdsUnlocked
            && Singleton<LockModel>.Instance.isDecorationUnlocked)
        {
            _allFoodButton.enabled = false;
            _allFoodButton.GetComponent<Image>().color = Color.gray;

            _decorationsButton.enabled = false;
            _decorationsButton.GetComponent<Image>().color = Color.gray;

            _noadsButton.enabled = false;
            _noadsButton.GetComponent<Image>().color = Color.gray;

            _fullVersionButton.enabled = false;
            _fullVersionButton.GetComponent<Image>().color = Color.gray;
        }

        if(Singleton<LockModel>.Instance.isAllUnlocked)
        {
            _allFoodButton.enabled = false;
            _allFoodButton.GetComponent<Image>().color = Color.gray;

            _decorationsButton.enabled = false;
            _decorationsButton.GetComponent<Image>().color = Color.gray;

            _noadsButton.enabled = false;
            _noadsButton.GetComponent<Image>().color = Color.gray;

            _fullVersionButton.enabled = false;
            _fullVersionButton.GetComponent<Image>().color = Color.gray;
        }
	}

	public override void Close(bool isOpenLast = true)
	{
		base.Close (isOpenLast);
	}

	void decorationsButtonClickHandler() {
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
        if (isDebug)
        {
            // The debug path skips the isAllUnlocked check and the store, and other listeners
            // learn of the unlock only through the dispatched event.
            Singleton<LockModel>.Instance.setDecorationUnlocked(true);
            Messenger.DispatchEvent<LockModel.UnlockContent>("UnlockByType", LockModel.UnlockContent.UnlockDecoration);
        }
        else
        {
            // Decoration buying is blocked only by the all-unlocked flag, not by the decoration
            // flag itself.
            if (Singleton<LockModel>.Instance.isAllUnlocked)
            {
                return;
            }
            _purchases.BuyDecoration();
        }
	}

	void fullVersionButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
        if (isDebug)
        {
            Singleton<LockModel>.Instance.setAllUnlocked(true);
            Messenger.DispatchEvent<LockModel.UnlockContent>("UnlockByType", LockModel.UnlockContent.UnlockAll);
        }
        else
        {
            // The full version checks the three separate flags rather than isAllUnlocked, matching
            // the first greying condition in Init.
            if (Singleton<LockModel>.Instance.isFoodUnlocked && Singleton<LockModel>.Instance.isAdsUnlocked && Singleton<LockModel>.Instance.isDecorationUnlocked)
            {
                return;
            }
            _purchases.BuyAll();
        }
    }

	void allFoodButtonClickHandler() {//解锁食物
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
        if (isDebug)
        {
            Singleton<LockModel>.Instance.setFoodUnlocked(true);
            Messenger.DispatchEvent<LockModel.UnlockContent>("UnlockByType", LockModel.UnlockContent.UnlockFood);
        }
        else
        {
            // As with decorations, food buying is gated only on isAllUnlocked.
            if (Singleton<LockModel>.Instance.isAllUnlocked)
            {
                return;
            }
            _purchases.BuyFoods();
        }
	}

	void noadsButtonClickHandler() {//去除广告
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
        if(isDebug)
        {
            Singleton<LockModel>.Instance.setAdsUnlocked(true);
            Messenger.DispatchEvent<LockModel.UnlockContent>("UnlockByType", LockModel.UnlockContent.UnlockAds);
        }
        else
        {
            // Same gate as the other single-item purchases.
            if (Singleton<LockModel>.Instance.isAllUnlocked)
            {
                return;
            }
            _purchases.BuyAds();
        }
	}

	private void restorePurchaseButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
		
		// Restore runs regardless of debug mode or unlock state.
		_purchases.Restore();
	}
}
