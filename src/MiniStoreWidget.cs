/*
 * Shows a small store popup with four choices: buy everything, buy all foods, open the full
 * StoreWidget, or unlock by watching a rewarded video. Init greys out purchase buttons for content
 * that LockModel already reports as unlocked. With isDebug set, the buy buttons unlock directly
 * and dispatch an UnlockByType event instead of calling Purchases. The video path reports back
 * through callbacks set by the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MiniStoreWidget : BaseWidget
{
	[SerializeField]private bool isDebug;
	[SerializeField]
	private Button _fullVersionButton;
	[SerializeField]
	private Button _allFoodButton;
	[SerializeField]
	private Button _shopButton;
	[SerializeField]
	private Button _getForFreeButton;

	[SerializeField]
	private Purchases _purchases;

	/// <summary>
	/// Set by whoever opens the widget; each is cleared after it runs, so it fires at most once per
	/// assignment.
	/// </summary>
	public CallBack videoWatchSuccessCall;
	public CallBack videoWatchFailCall;
	public CallBack startShowVideoCall;

	public override void Init ()
	{
		base.Init ();

		_fullVersionButton.onClick.AddListener (fullVersionButtonClickHandler);
		_allFoodButton.onClick.AddListener (allFoodButtonClickHandler);
		_shopButton.onClick.AddListener (shopButtonClickHandler);
		_getForFreeButton.onClick.AddListener (getForFreeButtonClickHandler);

		// The full version counts as owned once food, ads and decoration are all unlocked;
		// isAllUnlocked greys out both purchase buttons either way.
		if (Singleton<LockModel>.Instance.isFoodUnlocked && Singleton<LockModel>.Instance.isAdsUnlocked && Singleton<LockModel>.Instance.isDecorationUnlocked) {
			_fullVersionButton.enabled = false;
			_fullVersionButton.GetComponent<Image>().color = Color.gray;
		}

		if (Singleton<LockModel>.Instance.isAllUnlocked) {
			_allFoodButton.enabled = false;
			_allFoodButton.GetComponent<Image>().color = Color.gray;

			_fullVersionButton.enabled = false;
			_fullVersionButton.GetComponent<Image>().color = Color.gray;
		}
	}

	public override void Close (bool isOpenLast = true)
	{
		base.Close (isOpenLast);
	}
	private void fullVersionButtonClickHandler() {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		if (isDebug) {
			Singleton<LockModel>.Instance.setAllUnlocked (true);
			Messenger.DispatchEvent<LockModel.UnlockContent>("UnlockByType", LockModel.UnlockContent.UnlockAll);
			return;
		}
		// Buys only while at least one of the three parts is still locked; once all three are
		// unlocked, the click just plays the sound.
		if (!Singleton<LockModel>.Instance.isFoodUnlocked || !Singleton<LockModel>.Instance.isAdsUnlocked || !Singleton<LockModel>.Instance.isDecorationUnlocked) {
			_purchases.BuyAll (true);
		}
	}

	private void allFoodButtonClickHandler() {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		if (isDebug) {
			Singleton<LockModel>.Instance.setFoodUnlocked (true);
			Messenger.DispatchEvent<LockModel.UnlockContent>("UnlockByType", LockModel.UnlockContent.UnlockFood);
			return;
		}
		if (!Singleton<LockModel>.Instance.isAllUnlocked) {
			_purchases.BuyFoods (true);
		}
	}

	private void shopButtonClickHandler() {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		WidgetManager.OpenWidget<StoreWidget> (null, true);
	}

	private void getForFreeButtonClickHandler() {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		// startShowVideoCall runs only when there is a network, as unlockByVideo returns early
		// without one.
		unlockByVideo ();
		if (PluginManager.netAvailable && startShowVideoCall != null) {
			startShowVideoCall ();
			startShowVideoCall = null;
		}
	}
	private void unlockByVideo(){
		Debug.LogWarning ("unlock by video---------->");
		if(!PluginManager.netAvailable )
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.");
			return;
		}

		// Loads the RewardAds prefab from Resources, subscribes to its OnReward event and places
		// it under the view root. If the prefab fails to load, nothing shows and no callback
		// fires.
		var prefab = Resources.Load<RectTransform>("RewardAds");
		if(prefab)
		{

				var clone = GameObject.Instantiate(prefab);
				var reward = clone.GetComponent<RewardAds>();
				reward.OnReward += OnAdsRewardHandler;
				clone.SetParent(ViewManager.Instance.ViewParent,false);
		}
	}

	/// <summary>
	/// A watched video runs the success callback and closes this widget, but only if a success
	/// callback was set. A skipped video runs the fail callback and leaves the widget open.
	/// </summary>
	private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped){
		if (!isSkipped) {
			if (videoWatchSuccessCall != null) {
				videoWatchSuccessCall ();
				videoWatchSuccessCall = null;
				Close (true);
			}
		} else {
			if (videoWatchFailCall != null) {
				videoWatchFailCall ();
				videoWatchFailCall = null;
			}
		}
	}
}
