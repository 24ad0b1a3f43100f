/*
 * Keeps the game's unlock state in PlayerPrefs and answers whether a given item is still locked.
 * loadData, which Init calls, caches four purchase flags (decoration, food, ads, all) in fields.
 * Each setter writes the field and its PlayerPrefs key together. Islocked checks those flags first
 * and then a per-item key named by lockId. SaveToolUnlock writes that key either as a permanent 1
 * or as the minute of unlocking, for a 24-hour unlock. The rest stores a rate-dialog flag and a
 * level-completion counter.
 */
using UnityEngine;

/// <summary>
/// 管理本地的锁信息
/// </summary>
public class  LockModel:Singleton<LockModel>
{
	public enum UnlockContent 
	{
		None = 0,
		UnlockDecoration = 1,
		UnlockFood = 2,
		UnlockAds = 3,
		UnlockAll = 4,
	}

	public enum UnLockType
	{
		None = 0,
		UnLockCoin = 1,
		UnLockVideo = 2,
		UnLockIap = 3,
		UnLockAds = 4
	}

	public enum UnLockTime
	{
		None = 0,
		UnLockOnce = 1,
		UnLockInTime = 2
	}

	/// <summary>
	/// Message name that LockedObj listens on with an UnlockContent argument; UnlockAll makes every
	/// listener refresh.
	/// </summary>
	public const string UNLOCK = "UnlockByType";
	bool m_isDecorationUnlocked = false;
	bool m_isFoodUnlocked = false;
	bool m_isAdsUnlocked = false;
	bool m_isAllUnlocked = false;
	
	/// <summary>
	/// Prefix that LockedObj.isLocked puts in front of its own id and material index to build the
	/// per-item PlayerPrefs key.
	/// </summary>
	public string LockedID = string.Empty;
	// 能否显示 检查有无网络
	public bool NetStatus{
		// Reading this shows the no-connection alert as a side effect whenever the network is
		// unavailable.
		get{
			if(!PluginManager.netAvailable)
			{
				PluginManager.Instance.internalSDk.popAlertDialog("Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.");
			}
			return PluginManager.netAvailable;
		}
	}
	
	public void Init()
	{
		loadData();
	}

	public static string full_version = "full_version";
	public static string all_content = "all_content";
	public static string all_level = "all_level";
	public static string no_ads = "no_ads";

	public bool isDecorationUnlocked{get{return m_isDecorationUnlocked;}}
	public bool isFoodUnlocked{get{return m_isFoodUnlocked;}}
	public bool isAdsUnlocked{get{return m_isAdsUnlocked;}}
	public bool isAllUnlocked{get{return m_isAllUnlocked;}}

	public void loadData()
	{
		// A stored 1 means unlocked; a missing key reads as 0, so a fresh install starts with
		// every category locked.
		m_isDecorationUnlocked = PlayerPrefs.GetInt(AppConfigs.Iapid_decoration,0) == 1 ? true:false;
		m_isFoodUnlocked = PlayerPrefs.GetInt(AppConfigs.Iapid_food,0) == 1 ? true:false;
		m_isAdsUnlocked = PlayerPrefs.GetInt(AppConfigs.Iapid_ads,0) == 1 ? true:false;
		m_isAllUnlocked = PlayerPrefs.GetInt(AppConfigs.Iapid_unlockall,0) == 1 ? true:false;
		Debug.Log("==========iap loadData == " + m_isFoodUnlocked);
	}

	public void setDecorationUnlocked(bool unlock)
	{
		m_isDecorationUnlocked = unlock;
		if(unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_decoration,1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_decoration,0);
		}
		PlayerPrefs.Save();
	}

	public void setFoodUnlocked(bool unlock)
	{
		m_isFoodUnlocked = unlock;
		if(unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_food,1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_food,0);
		}
		PlayerPrefs.Save();
	}

	public void setAdsUnlocked(bool unlock)
	{
		m_isAdsUnlocked = unlock;
		if(unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_ads,1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_ads,0);
		}
		PlayerPrefs.Save();
	}

	public void setAllUnlocked(bool unlock)
	{
		m_isAllUnlocked = unlock;
		if(unlock)
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_unlockall,1);
		}
		else
		{
			PlayerPrefs.SetInt(AppConfigs.Iapid_unlockall,0);
		}
		PlayerPrefs.Save();
	}

	public void resetAllUnlocked()
	{
		PlayerPrefs.SetInt(AppConfigs.Iapid_decoration,0);
		PlayerPrefs.SetInt(AppConfigs.Iapid_food,0);
		PlayerPrefs.SetInt(AppConfigs.Iapid_ads,0);
		PlayerPrefs.SetInt(AppConfigs.Iapid_unlockall,0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 判断是否锁住
	/// </summary>
	/// <returns><c>true</c>, if locked was ised, <c>false</c> otherwise.</returns>
	public bool Islocked(UnlockContent unlockContent,UnLockType unlockType,UnLockTime unlockTime,string lockId)
	{
		Debug.Log("==========iap purchased ==unlockContent " + unlockContent);

		Debug.Log("==========iap purchased ==unlockContent " + m_isFoodUnlocked);
		
		// A purchased category, or the all flag, unlocks at once; a category that is still locked
		// falls through to the per-item checks.
		if(unlockContent == UnlockContent.UnlockDecoration)
		{
			if(m_isDecorationUnlocked || m_isAllUnlocked)
			{
				Debug.Log("==========iap purchased ==UnlockDecoration");
				return false;
			}
		}

		if(unlockContent == UnlockContent.UnlockFood)
		{
			if(m_isFoodUnlocked || m_isAllUnlocked)
			{
				Debug.Log("==========iap purchased ==UnlockFood");
				return false;
			}
		}

		if(unlockContent == UnlockContent.UnlockAds)
		{
			if(m_isAdsUnlocked || m_isAllUnlocked)
			{
				Debug.Log("==========iap purchased ==UnlockAds");
				return false;
			}
		}

		Debug.Log("lockId    " + lockId);
		// An empty id has no per-item lock, so the item counts as unlocked, as with odd material
		// indexes from LockedObj.
		if(string.IsNullOrEmpty(lockId))
		{
			return false;
		}

		Debug.Log("==========unlockTime ==" + unlockTime);
		// UnLockOnce is unlocked once its key holds 1; UnLockTime.None skips both branches and
		// reaches the final return, so it stays locked.
		if(unlockTime == UnLockTime.UnLockOnce)
		{
			if(PlayerPrefs.GetInt(lockId,0) == 1)
			{
				return false;
			}
		}
		else if(unlockTime == UnLockTime.UnLockInTime)
		{
			// Whole minutes since DateTime's epoch: Ticks are 100 ns units, so multiplying by 1e-7
			// gives seconds and dividing by 60 gives minutes.
			int min = (int)((System.DateTime.Now.Ticks * 1e-7)/60);
			// A missing key defaults to two days ago, so an item that was never unlocked is
			// already past the window and stays locked.
			int savedMin = PlayerPrefs.GetInt(lockId,min - 24 * 60 * 2);
			
			Debug.Log("====================now ticks!!=====" + System.DateTime.Now.Ticks);
			Debug.Log("====================now min=====" + min);
			Debug.Log("====================save min======" + savedMin);
			Debug.Log("==========(nowMin-savedMin) ==" + (min-savedMin));

			// Unlocked for 1440 minutes after saving: saved at minute 1000, it is unlocked at
			// minute 1500 (difference 500) and locked again at minute 2500 (difference 1500).
			if(min-savedMin < 24 * 60)
			{
				return false;
			}
		}

		return true;
	}

	// 本地保存
	public void SaveToolUnlock(UnLockType unlockType,UnLockTime unlockTime,string lockId)
	{
		if(!string.IsNullOrEmpty(lockId))
		{
			Debug.Log("SaveToolUnlock---------->" + lockId);
			if(unlockTime == UnLockTime.UnLockOnce)
			{
				PlayerPrefs.SetInt(lockId,1);
				PlayerPrefs.Save();
			}
			else if(unlockTime == UnLockTime.UnLockInTime)
			{
				// Stores the unlock minute with the same formula Islocked uses, which starts the
				// 24-hour window.
				int min = (int)((System.DateTime.Now.Ticks * 1e-7)/60);
				
				Debug.Log("===============playerprefssave!=====ticks!!=====" + System.DateTime.Now.Ticks);
				Debug.Log("===============playerprefssave!=====now min=====" + min);
				PlayerPrefs.SetInt(lockId,min);
				PlayerPrefs.Save();
			}
		}
	}
	
	//ratedialog 存储
	public void SaveRateused()
	{
		PlayerPrefs.SetInt("rate_us",1);
		PlayerPrefs.Save();
	}

	//ratedialog 获取
	public bool GetRateused()
	{
		return PlayerPrefs.GetInt("rate_us",0) == 1;
	}
	
	public void SaveLvCompleteCount()
	{
		// Reads, increments and writes back, so each call adds one to the stored count, starting
		// from 0.
		PlayerPrefs.SetInt("lv_complete_count",GetLvCompleteCount() + 1);
		PlayerPrefs.Save();
	}

	public void ResetLvCompleteCount()
	{
		PlayerPrefs.SetInt("lv_complete_count",0);
		PlayerPrefs.Save();
	}

	public int GetLvCompleteCount()
	{
		return PlayerPrefs.GetInt("lv_complete_count",0);
	}
}
