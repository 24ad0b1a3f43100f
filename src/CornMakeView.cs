/*
 * Runs the corn steps in order. Awake subscribes to the step-finish and unlock messages, and Open
 * (only when start is set) counts a play and either shows the lock or starts at once. startGame
 * begins step 0 or re-shows the saved CurrentStep, and preloads the following step's images. Each
 * GameFinishStep message finishes that step, begins the next one and preloads the one after. After
 * the last step the eating widget opens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CornMakeView : BaseView
{
    public bool start;
    [SerializeField] private List<BaseStep> _steps = new List<BaseStep>();
    [SerializeField] private LockedObj _locked;
    [SerializeField] private Button _homeButton;

    protected override void Awake()
    {
        base.Awake();
        Messenger.AddListener<int>("GameFinishStep",stepFinishHandler);
        Messenger.AddListener<LockModel.UnlockContent>("UnlockByType",UnlockedByType);
    }

    public override void Init()
    {
        base.Init();
        ViewManager.Instance.ViewParent.Find("BackGround").gameObject.SetActive(false);
        _homeButton.onClick.AddListener(homeButtonClickHandler);
    }

    /// <summary>
    /// After an unlock the store widgets close and the lock is checked again. startGame runs
    /// directly, or later through the lock's callback.
    /// </summary>
    private void UnlockedByType(LockModel.UnlockContent _unlockContent)
    {
        WidgetManager.CloseWidget("MiniStoreWidget");

        WidgetManager.CloseWidget("StoreWidget");

        if (_locked.isLocked())
        {
            _locked.gameObject.SetActive(true);
            _locked.SetUnLockCallBack(startGame);
            _locked.SetLockStatus();
        }
        else
        {
            _locked.gameObject.SetActive(false);
            startGame();
        }

    }

    public override void Open()
    {
        base.Open();

        if (!start)
        {
            return;
        }
        Singleton<GameModel>.Instance.PlayGameTimes++;
        if (_locked.isLocked())
        {
            _locked.gameObject.SetActive(true);
            _locked.SetUnLockCallBack(startGame);
            _locked.SetLockStatus();
            _locked.OpenMiniStore();
        }
        else
        {
            _locked.gameObject.SetActive(false);
            startGame();
        }
    }

    /// <summary>
    /// Both Open and the unlock path can reach startGame, and this flag lets only the first call
    /// start the steps.
    /// </summary>
    private bool gameIsStart;
    private void startGame()
    {
        if (gameIsStart) { return; }
        gameIsStart = true;
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Corn_looks_sooooooo_yummy,1.0f);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Make_with_beautiful_glass_gem_corn,1.0f,2.5f);
        if (Singleton<GameModel>.Instance.CurrentStep <= 0)
        {
            Singleton<GameModel>.Instance.CurrentStep = 0;
            _steps[0].Begin();
        }
        else
        {
            // On resume every step is hidden before the saved one re-shows.
            for (int i = 0; i < _steps.Count; i++)
            {
                _steps[i].gameObject.SetActive(false);
            }
            _steps[Singleton<GameModel>.Instance.CurrentStep].ReShow();
        }
        if (Singleton<GameModel>.Instance.CurrentStep + 1 < _steps.Count)
        {
            _steps[Singleton<GameModel>.Instance.CurrentStep + 1].LoadAllImages();
        }
    }

    public override void Close()
    {
        base.Close();
        Messenger.RemoveListener<int>("GameFinishStep",stepFinishHandler);
        Messenger.RemoveListener<LockModel.UnlockContent>("UnlockByType",UnlockedByType);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Finish messages for a step earlier than CurrentStep are ignored. For example, with
    /// CurrentStep 4, step 2 returns here. Finishing step 3 also closes step 2.
    /// </summary>
    private void stepFinishHandler(int step)
    {
        if (Singleton<GameModel>.Instance.CurrentStep > step)
            return;
        if (step == 3)
        {
            _steps[step - 1].Close();
        }
        _steps[step].Finish();
        
        int nextStep = step+1;
        if (nextStep < _steps.Count)
        {
            Singleton<GameModel>.Instance.CurrentStep = nextStep;
            _steps[nextStep].Begin();
            if (nextStep + 1 < _steps.Count)
            {
                _steps[nextStep+1].LoadAllImages();
            }
        }
        else
        {
            WidgetManager.OpenWidget<EatWidget>();
        }

    }

    /// <summary>
    /// On confirmation this stops coroutines, pending timeouts and all Messenger listeners, resets
    /// CurrentStep to 0 and returns to the food selection scene.
    /// </summary>
    private void homeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        Singleton<GameModel>.Instance.ShowTips("StartOver", () => {
            _homeButton.enabled = false;
            StopAllCoroutines();
            SetTimeout.RemoveAll();
            Messenger.Cleanup();
            Singleton<GameModel>.Instance.CurrentStep = 0;
            WidgetManager.CloseWidget("TipsWidget");
            Singleton<GameModel>.Instance.ChangeScene("FoodChoose", "food1.0_select");
        });
    }
}
