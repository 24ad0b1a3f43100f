/*
 * Starts the home screen: it records the scene name, plays home music, and on start notifies the
 * Android activity and opens LoginView. Only when arriving from "launch" does it first raise the
 * scene mask, enter the home module and run the ads check.
 */
using DG.Tweening;
using UnityEngine;

public class GameStartScene : BaseScene
{
    private static CallBack pm;
    public void SendEnterGame()
    {
        // Calls sendEnterGame on the current Android activity through UnityPlayer.currentActivity,
        // then disposes both Java handles.
        AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("sendEnterGame");
        currentActivity.Dispose();
        javaClass.Dispose();
    }
    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene = "GameStart";
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Home, true, true);
    }

    public override void Start()
    {
        // The launch-only steps run once on the first arrival; later returns to this scene skip
        // the mask, module entry and ads check.
        if(SceneManger.Instance.lastScene == "launch")
        {
            SceneManger.Instance.SetMaskStatus(true);
            ModuleManager.Instance.EnterModule("food1.0_home", true);
            SceneManger.Instance.CheckAdsShow(true, () =>
            {
                Debug.Log("进入home");
            });
        }
        SendEnterGame();
        base.Start();
        ViewManager.Instance.OpenView<LoginView>();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }


}
