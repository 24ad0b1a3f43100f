/*
 * Marks the current scene as "CookieMake", then in Start plays the upbeat music and enters the
 * cookie module. The cookie view opens only when start is ticked on this component.
 */
using UnityEngine;

public class CookieMakeScene : BaseScene
{
    [SerializeField]
    private bool start = false;

    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene = "CookieMake";
    }

    public override void Start()
    {
        base.Start();
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Upbeat);
        ModuleManager.Instance.EnterModule("food1.0_core_mexicancookies", false);
        if (start)
        {
            ViewManager.Instance.OpenView<CookieMakeView>();
        }
    } 

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
