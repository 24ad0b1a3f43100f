/*
 * Marks the active scene as "FoodChoose", enters the select module and starts the home music.
 */
using UnityEngine;

public class FoodChooseScene : BaseScene
{
    [SerializeField]
    private bool start;

    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene = "FoodChoose";
    }

    public override void Start()
    {
        base.Start();
        ModuleManager.Instance.EnterModule("food1.0_select", false);
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Home, true, true);

        // The food menu opens on scene start only when the serialized start flag is ticked.
        if (start)
        {
            ViewManager.Instance.OpenView<FoodChooseView>();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
