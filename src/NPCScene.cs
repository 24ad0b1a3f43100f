/*
 * Marks the current scene as "NPC", then in Start enters the character module and plays the home
 * music. CharacterView opens only when start is ticked on this component.
 */
using UnityEngine;

public class NPCScene : BaseScene
{

    [SerializeField]
    private bool start = false;

    public override void Awake()
    {
        base.Awake();
        SceneManger.Instance.currentScene = "NPC";
    }

    public override void Start()
    {
        base.Start();
        ModuleManager.Instance.EnterModule("food1.0_character", false);
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Home);
        if (start)
        {
            ViewManager.Instance.OpenView<CharacterView>();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
