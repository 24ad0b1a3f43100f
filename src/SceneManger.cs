/*
 * Persistent singleton that loads scenes asynchronously and decides when a loaded scene may
 * activate. LoadScene preloads without activating and runs its callback once loading is far enough
 * along. ChangeScene starts a load that activates itself, or flags a load already under way.
 * Update polls the shared AsyncOperation every frame, and the mask helpers show or hide an Android
 * overlay around ads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneManger : MonoBehaviour
{ 
    [SerializeField]
    private static SceneManger _instance;
    private bool _start;
    private bool _autoChange;
    public bool Loading;
    private bool changeScene;
    private AsyncOperation operation;

    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private GameObject maskAndroid;

    public string lastScene = string.Empty;

    public string currentScene = "GameStart";

    public string currentLoading = string.Empty;

    private CallBack finish;

    public static SceneManger Instance
    {
        get
        { 
            if (_instance == null)
            {
                // On first access the manager is created from a Resources prefab and kept across
                // scene loads.
                GameObject g = Instantiate(Resources.Load<GameObject>("UIPrefab/Others/SceneManger"));
                _instance = g.GetComponent<SceneManger>();
                g.name = _instance.GetType().ToString();
                DontDestroyOnLoad(_instance);
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    public void Init()
    {
        Loading = false;
        _autoChange = false;
        _start = false;
        operation = null;
        changeScene = false;
        SetMaskStatus(false);
    }

    public void LoadScene(string sceneName, CallBack finishCall=null)
    {
        // Asking for the current scene does nothing and leaves any earlier callback in place.
        if (sceneName == currentScene)
        {
            return;
        }
        finish = finishCall;
        Loading = false;
        _autoChange = false;
        _start = false;
        currentLoading = sceneName;
        StartCoroutine(AsyncLoading(sceneName));
    }
     
    public void SetMaskStatus(bool status)
    {
        maskAndroid.gameObject.SetActive(status);
    }

    /// <summary>
    /// 跳转场景
    /// </summary>
    /// <param name="sceneName"></param>
    public void ChangeScene(string sceneName)
    {
        DG.Tweening.DOTween.KillAll(false);
        lastScene = currentScene;
        if (sceneName == currentScene)
        {
            return;
         }
		  
        // If a load is already running or waiting, only changeScene is set and Update activates
        // that load; sceneName is not used in this case.
        if (Loading)
        {
            changeScene = true;
        }
        else  if (_start)
        {
            changeScene = true;
        }
        else
        {
            _start = false;
            _autoChange = true;
            changeScene = true;
            currentLoading = sceneName;
            StartCoroutine(AsyncLoading(sceneName));
        }

    }
     
    private IEnumerator AsyncLoading(string sceneName)
    {
        _start = true;
        operation = SceneManager.LoadSceneAsync(sceneName);
        // LoadScene loads with activation off, so progress stops near 0.9 until Update allows
        // activation.
        operation.allowSceneActivation = _autoChange;
        yield return operation;
    }

    void Update()
    {
        if (!Loading)
        {
            if (_start)
            {
                Debug.Log("operation.progress = " + operation.progress);

                if (operation.isDone)
                {
                    Loading = false;
                    _start = false;
                }
                // At progress 0.9 or above, activation is allowed only if a change was requested.
                // From 0.75 up to that point, the load is marked ready and the LoadScene callback
                // runs once.
                if (1 - operation.progress <= 0.1f)
                {
                    if (changeScene)
                    {
                        operation.allowSceneActivation = true;
                    }
                }
                else if (1 - operation.progress <= 0.25f)
                {
                    Debug.Log("场景准备完成");
                    Loading = true;
                    if (finish != null)
                    {
                        finish();
                        finish = null;
                    }
                }

            }
        }
        else
        {
            // Once the load is ready, activation waits until ChangeScene sets changeScene. All the
            // flags are then reset for the next load.
            if (changeScene)
            {
                operation.allowSceneActivation = true;
                Loading = false;
                _start = false;
                changeScene = false;
            }

        }
    }

    /// <summary>
    /// Check ads is show or no
    /// </summary>
    /// <returns></returns>
    public bool CheckAdsShow(bool isShowAd,CallBack call)
    {
        bool rel = false;
        if (isShowAd) {

            // An ad is tried only in scenes whose build index is at least one below the plugin's
            // banner index, and only if ads were not removed by purchase.
            if (SceneManager.GetActiveScene().buildIndex >= PluginManager.Instance.showBannerSceneIdx - 1 && !PluginManager.Instance.IsAdRemovedByIAP)
            {
                rel = PluginManager.Instance.adsPlugin.ShowAd(2722);
            }
        }
        if (!rel)
        {
            Instance.SetMaskStatus(false);
        }
        else
        {

            Instance.SetMaskStatus(true);
            // When an ad shows, the mask stays up until the plugin raises its removal event.
            // closeMask then unsubscribes itself, so it runs only once.
            PluginManager.Instance.OnAdsWillRemoveHandler += closeMask;
        }

        // The callback runs right away, whether or not an ad showed.
        call();
        return rel;
    }

    private void closeMask(AdType type)
    {
        Instance.SetMaskStatus(false);
        PluginManager.Instance.OnAdsWillRemoveHandler -= closeMask;
    }
}
