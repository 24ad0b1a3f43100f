/*
 * Sets up the rice-making scene. Awake records "RiceMake" as the current scene name. Start plays
 * the background music, enters the named module and opens RiceView only when the inspector flag
 * start is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RiceMakeScene : BaseScene
{
    [SerializeField] private bool start;

    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene = "RiceMake";
    }

    public override void Start()

    {
        base.Start();
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusci_Claps, true, true);
        ModuleManager.Instance.EnterModule("food1.0_core_mexicanriceskillet", false);
        if(start)
            ViewManager.Instance.OpenView<RiceView>();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
