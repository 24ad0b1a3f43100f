/*
 * Lock overlay on a material button: the object is active while LockModel reports its item locked
 * and inactive once it is unlocked. Tapping it unlocks by the configured route: an interstitial
 * reward ad, a RewardAds popup for a video, or the mini store. Each route ends in one of two
 * paths. The success path plays _lockedAnimation, hides the overlay, saves the unlock and runs the
 * success callback. The failure path runs the fail callback. While enabled, the overlay listens
 * for LockModel.UNLOCK so that a purchase made elsewhere hides matching overlays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LockedObj : MonoBehaviour
{
	[SerializeField]
	AlphaAnimation _lockedAnimation;
	[SerializeField]
	GameObject _back;
	[SerializeField]
	LockModel.UnLockType unlockType = LockModel.UnLockType.UnLockAds;
	[SerializeField]
	LockModel.UnlockContent unlockContent;
	[SerializeField]
	LockModel.UnLockTime unlockTime;
	[SerializeField]
	string lockedId = string.Empty;
	[SerializeField]
	int index;		// 使用第几个材料
	[SerializeField]
	bool autoLocked;
	MiniStoreWidget _miniStore;

	/// <summary>
	/// Set by SetUnLockCallBack or InitData and cleared after running, so each callback fires at
	/// most once per assignment.
	/// </summary>
	CallBack success;
	CallBack fail;
	Transform pop;

	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(lockedClickHandler);
		// With autoLocked the lock key is built from the serialized index at start; otherwise the
		// key stays as serialized until isLocked(int) is called.
		if(autoLocked)
		{
			isLocked(index);
		}
	}

	void OnEnable()
	{
		Messenger.AddListener<LockModel.UnlockContent>(LockModel.UNLOCK,UnlockedByType);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<LockModel.UnlockContent>(LockModel.UNLOCK,UnlockedByType);
	}
	
	private void UnlockedByType(LockModel.UnlockContent _unlockContent)
	{
		if(_unlockContent == LockModel.UnlockContent.UnlockAll)
		{
			SetLockStatus();
		}
		else if(unlockContent == _unlockContent)
		{
			SetLockStatus();
		}
	}

	public void isLocked(int index)
	{
		// 获取材料自动判断锁，奇数号的材料不锁
		if(index % 2 != 0)
		{
			lockedId = string.Empty;
		}
		else
		{
			// E.g. prefix "A", serialized id "cake" and index 4 give "Acake4"; the result is
			// written back into lockedId.
			lockedId = Singleton<LockModel>.Instance.LockedID + lockedId + index;
		}
		SetLockStatus();
	}

	public void foodLocked()
	{
		SetLockStatus();
	}

	public bool isLocked()
	{
		return Singleton<LockModel>.Instance.Islocked(unlockContent,unlockType,unlockTime,lockedId);
	}

	public void SetLockStatus()
	{
		// Active means locked: the overlay stays over the button only while the item is locked.
		gameObject.SetActive(Singleton<LockModel>.Instance.Islocked(unlockContent,unlockType,unlockTime,lockedId));
	}

	public void SetUnLockCallBack(CallBack _success = null,CallBack _fail = null)
	{
		this.success = _success;
		this.fail = _fail;
	}

	public void InitData(CallBack _success,CallBack _fail)
	{
		this.success = _success;
		this.fail = _fail;
	}


	// 点击材料调用
	public void lockedClickHandler()
	{
		if(unlockType == LockModel.UnLockType.UnLockAds)
		{
			PluginManager.Instance.ShowInterstitialRewardAd((bool flag)=>{
				if(flag)
				{
					AdsOrVideoSuccess();
				}
				else
				{
					AdsOrVideoFail();
				}
			});
		}
		else if(unlockType == LockModel.UnLockType.UnLockVideo)
		{
			//关掉触摸
			GetComponent<Image>().raycastTarget = false;

			// Touch stays off while the video popup is up; the no-network, skipped and failed
			// paths turn it back on.
			unlockByVideo();
		}
		else if(unlockType == LockModel.UnLockType.UnLockIap)
		{
			OpenMiniStore();
		}
	}

	private void OnRemoveAdsHandler(AdType type)
	{
		PluginManager.Instance.OnAdsRemoveHandler -= OnRemoveAdsHandler;
	}

	public void OpenMiniStore()
	{
		_miniStore = WidgetManager.OpenWidget<MiniStoreWidget>(null,false);
		_miniStore.startShowVideoCall = startShowVideo;
		_miniStore.videoWatchSuccessCall = AdsOrVideoSuccess;
		_miniStore.videoWatchFailCall = AdsOrVideoFail;
	}


	public void startShowVideo()
	{
		if(_back != null)
		{
			_back.gameObject.SetActive(false);
		}
	}

	// 广告成功，视频成功
	public void AdsOrVideoSuccess()
	{
		if(_back != null)
		{
			_back.gameObject.SetActive(false);
		}
		// Saving, hiding the overlay and the success callback all wait until the unlock animation
		// finishes.
		_lockedAnimation.OnFinish = ()=>{
			gameObject.SetActive(false);
			Singleton<LockModel>.Instance.SaveToolUnlock(unlockType,unlockTime,lockedId);

			if(success != null)
			{
				success();
				success = null;
			}

			PlayMusic ();
		};

		_lockedAnimation.Play();
	}

	// 视频失败
	public void AdsOrVideoFail()
	{
		if(_back != null)
		{
			_back.gameObject.SetActive(false);
		}
		
		if(fail != null)
		{
			fail();
			fail = null;
		}
		PlayMusic ();
	}

	public void PlayMusic()
	{
		AudioManager.Instance.bgMusicVolume = 1;
		// Picks the background track by scene name and plays it at full volume, falling back to
		// the home track for any other scene.
		if(SceneManger.Instance.currentScene == "CornMake" 
		   || SceneManger.Instance.currentScene == "CookieMake"
		   )
		{
			AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Upbeat,true,true);
		}
		else if(
			SceneManger.Instance.currentScene == "TacoMake"
			|| SceneManger.Instance.currentScene == "RiceMake"
			|| SceneManger.Instance.currentScene == "CakeMake"
			)
		{
			AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusci_Claps,true,true);
		}
		else
		{
			AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Home,true,true);
		}
	}
	
	// 视频广告 
	private void unlockByVideo()
	{
		Debug.LogWarning("unlock by video---------->");
		if(!PluginManager.netAvailable)
		{
			PluginManager.Instance.internalSDk.popAlertDialog("Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.");
			GetComponent<Image>().raycastTarget = true;
			return;
		}
		
		// The RewardAds prefab starts the ad from its own Start once instantiated and reports back
		// through OnReward and OnFailed.
		RectTransform pop_ = Resources.Load<RectTransform>("RewardAds");
		if(pop_)
		{
			pop = Instantiate(pop_) as RectTransform;
			RewardAds adsPop = pop.GetComponent<RewardAds>();
			adsPop.OnReward += OnAdsRewardHandler;
			adsPop.OnFailed += OnAdsFailedHandler;
			// Parented beside this overlay, keeping its local layout rather than its world
			// position.
			pop.SetParent(transform.parent,false);
		}
	}


	
	private void OnAdsRewardHandler(string itemName,int amount,bool isSkipped)
	{
		// A skipped video counts as a failure: touch is restored and the fail callback runs
		// instead of an unlock.
		if(!isSkipped)
		{
			_lockedAnimation.OnFinish = ()=>{
				gameObject.SetActive(false);
				Singleton<LockModel>.Instance.SaveToolUnlock(unlockType,unlockTime,lockedId);
				
				if(success != null)
				{
					success();
					success = null;
				}
			};
			_lockedAnimation.Play();
		}
		else
		{
			GetComponent<Image>().raycastTarget = true;
			if(fail != null)
			{
				fail();
				fail = null;
			}
		}
		
		if(pop != null)
		{
			// Detaches this handler from the popup, which destroys itself after reporting.
			pop.GetComponent<RewardAds>().OnReward -= OnAdsRewardHandler;
		}

		PlayMusic();
	}
	
	private void OnAdsFailedHandler(AdType adType)
	{
		GetComponent<Image>().raycastTarget = true;
		if(fail != null)
		{
			fail();
			fail = null;
		}
		PlayMusic();
		if(pop != null)
		{
			pop.GetComponent<RewardAds>().OnReward -= OnAdsRewardHandler;
		}
	}
}
