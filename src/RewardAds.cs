/*
 * One-shot reward-video popup: on Start it asks PluginManager to show a video, relays the plugin's
 * reward and failure events to its own OnReward and OnFailed, and then destroys itself. In the
 * editor it reports an unskipped reward at once instead.
 */
using UnityEngine;
using System;

public class RewardAds : MonoBehaviour
{
	public RewardAds()
	{
		
	}

	/// <summary>
	/// The on reward.
	/// 奖励之后的回调，只做一次，并不再监听回调
	/// </summary>
	public event Action<string,int,bool> OnReward;
	//失败回调
	public event Action<AdType> OnFailed;
	// Use this for initialization
	void Start ()
	{
		showAds();
	}
	
	private void showAds()
	{
		// Editor platforms show no real ad, so a reward of amount 1 is reported immediately.
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			OnAdsRewardHandler("itemName",1,false);
			removeAdsView();
		}
		else
		{
			//播放视频
			bool flag = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady(null);

			if(flag)
			{
				AudioManager.Instance.bgMusicVolume = 1;
			}
			else
			{
				// No video could be shown: the caller hears it as a failed video.
				if(OnFailed != null)
					OnFailed(AdType.VideoAds);
				removeAdsView();
			}
		}
	}

	void OnEnable()
	{
		// Subscribed in OnEnable, which runs before Start, so results from showAds are caught;
		// OnDisable unsubscribes when the popup is destroyed.
		PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
		PluginManager.Instance.OnAdsShowHandler += OnAdsShowHander;
		PluginManager.Instance.OnAdsFailedHandler += OnAdsFailedHandler;
	}

	void OnDisable()
	{
		PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
		PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHander;
		PluginManager.Instance.OnAdsFailedHandler -= OnAdsFailedHandler;
	}

	private void OnAdsRewardHandler(string itemName,int amount,bool isSkipped)
	{
		AudioManager.Instance.bgMusicVolume = 1;
		if(OnReward != null)
			OnReward(itemName,amount,isSkipped);

		removeAdsView();
	}



	private void OnAdsShowHander(AdType adType)
	{
		AudioManager.Instance.bgMusicVolume = 0;
	}
	
	private void OnAdsFailedHandler(AdType adType)
	{
		AudioManager.Instance.bgMusicVolume = 1;
		if(OnFailed != null)
			OnFailed(adType);

		// Only video failures close the popup; other ad types report OnFailed but leave it open.
		if(adType == AdType.VideoAds)
		{
			removeAdsView();
		}
	}

	private void removeAdsView()
	{
		UnityEngine.Object.Destroy(gameObject);
	}
}
