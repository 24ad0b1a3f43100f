/*
 * Prepares shared state when a scene's root object wakes: it clears the lock ID, hands this
 * object's RectTransform and scene view to the view manager, resets the scene manager and zeroes
 * step and progress, and then Start initializes game paths.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class BaseScene : MonoBehaviour
{
    public BaseView _sceneView;

    public virtual void Awake()
    {   
        Singleton<LockModel>.Instance.LockedID = string.Empty;
        ViewManager.Instance.Init(this.GetComponent<RectTransform>());
        ViewManager.Instance.CurrentView = _sceneView;
        SceneManger.Instance.Init();
        Singleton<GameModel>.Instance.CurrentStep = 0;
        Singleton<GameModel>.Instance.Progress = 0;
    }


    public virtual void Start()
    {
        Debug.LogWarning("SceneManger.Instance.lastScene = " + SceneManger.Instance.lastScene);
        Singleton<GameModel>.Instance.PathInit();
    }

    void onInterstitialWillShow() {
        SceneManger.Instance.SetMaskStatus(true);
    }
    

    void closeMask(AdType type)
    {
        SceneManger.Instance.SetMaskStatus(false);
    }
    
    private void Update()
    {
         // On Android the back key shows an Exit tip in any scene except launch, and the tip's
         // confirm callback quits the game.
         if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && SceneManger.Instance.currentScene != "launch")
        {
            Singleton<GameModel>.Instance.ShowTips("Exit", () => { PluginManager.Instance.QuitGame(); }, null);
        }
    }
    
    public virtual void OnDestroy()
    {
     
    }
}
