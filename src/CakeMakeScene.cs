/*
 * Sets up the cake-making scene: Awake records the scene name, and Start plays background music,
 * enters the module and opens CakeMakeView only when the serialized start flag is set.
 */
using UnityEngine;

public class CakeMakeScene : BaseScene
{
    [SerializeField]
    private bool start;

    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene = "CakeMake";
    }

    public override void Start()
    {
        base.Start();
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusci_Claps, true, true);
        ModuleManager.Instance.EnterModule("food1.0_core_mexicanbirthdaycake", false);
        if (start)
        {
            ViewManager.Instance.OpenView<CakeMakeView>(null);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
