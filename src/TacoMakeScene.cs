using UnityEngine;

/// <summary>
/// Scene host for the taco recipe; records itself as the current scene, plays the recipe music
/// and enters its module.
/// </summary>
public class TacoMakeScene : BaseScene
{
    [SerializeField] private bool start;

    public override void Awake()
    {
        base.Awake();
        // Set in Awake so currentScene is correct before any Start runs.
        SceneManger.Instance.currentScene = "TacoMake";
    }

    public override void Start()
    {
        base.Start();
        // The same music LockedObj.PlayMusic restores for "TacoMake".
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusci_Claps, true, true);
        // No taco key exists in src; this follows the other dishes' "food1.0_core_mexican<dish>".
        ModuleManager.Instance.EnterModule("food1.0_core_mexicantaco", false);
        // The view opens only when the serialized flag is set.
        if (start)
        {
            ViewManager.Instance.OpenView<TacoView>();
        }
    }
}
