using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recipe view for the taco: runs the _steps list in order, driven by "GameFinishStep" events,
/// and gates the start behind the lock. The last step's photo is GameModel.Picture for EatWidget.
/// </summary>
public class TacoView : BaseView
{
    [SerializeField] private Button _homeButton;
    [SerializeField] private LockedObj _locked;

    /// <summary>
    /// Set in the scene: only then does Open start the recipe (behind the lock).
    /// </summary>
    public bool start;
    private bool gameIsStart;
    [SerializeField] private List<BaseStep> _steps = new List<BaseStep>();

    protected override void Awake()
    {
        base.Awake();
        // Added in Awake and removed in Close.
        Messenger.AddListener<int>("GameFinishStep", stepFinishHandler);
        Messenger.AddListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
        _homeButton.onClick.AddListener(homeButtonClickHandler);
    }

    /// <summary>
    /// Called after an unlock: the store widgets close and the game starts if it is now unlocked,
    /// otherwise the lock is shown again.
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
        // Counted before the lock check, as the other recipe views do.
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

    private void startGame()
    {
        // Open, the unlock callback and the unlock event can all call this; only the first runs.
        if (gameIsStart)
        {
            return;
        }
        gameIsStart = true;
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Taco_is_the_most_famous_Mexican_Food, 1, 0, true);
        // Step 0 starts fresh; a saved later step is shown again with every other step hidden.
        if (Singleton<GameModel>.Instance.CurrentStep <= 0)
        {
            Singleton<GameModel>.Instance.CurrentStep = 0;
            _steps[0].Begin();
        }
        else
        {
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
        Messenger.RemoveListener<int>("GameFinishStep", stepFinishHandler);
        Messenger.RemoveListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
    }

    private void stepFinishHandler(int step)
    {
        // Finish messages from steps already passed are ignored.
        if (Singleton<GameModel>.Instance.CurrentStep > step)
        {
            return;
        }
        _steps[step].Finish();
        int nextStep = step + 1;
        if (nextStep < _steps.Count)
        {
            Singleton<GameModel>.Instance.CurrentStep = nextStep;
            _steps[nextStep].Begin();
            if (nextStep + 1 < _steps.Count)
            {
                _steps[nextStep + 1].LoadAllImages();
            }
        }
        else
        {
            // After the last step the eat widget opens.
            WidgetManager.OpenWidget<EatWidget>(null, true);
        }
    }

    private void homeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        Singleton<GameModel>.Instance.ShowTips("StartOver", () =>
        {
            _homeButton.enabled = false;
            // Timers, coroutines and messages are cleared before the scene changes.
            StopAllCoroutines();
            SetTimeout.RemoveAll();
            Messenger.Cleanup();
            Singleton<GameModel>.Instance.CurrentStep = 0;
            WidgetManager.CloseWidget("TipsWidget");
            Singleton<GameModel>.Instance.ChangeScene("FoodChoose", "food1.0_select");
        });
    }
}
