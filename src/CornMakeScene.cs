/*
 * Corn scene entry: Awake records the scene name, and Start plays upbeat music, enters the corn
 * module and opens CornMakeView only when start is set.
 */
using UnityEngine;

public class CornMakeScene : BaseScene
{
    [SerializeField] private bool start;
    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene ="CornMake";
    }
    public override void Start()
    {
        base.Start();
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Upbeat,true,true);
        ModuleManager.Instance.EnterModule("food1.0_core_mexicanstreetcorn",false);
        if (start)
        {
            ViewManager.Instance.OpenView<CornMakeView>();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
