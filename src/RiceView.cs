/*
 * Hosts the rice steps and advances through them. Awake subscribes to "GameFinishStep" and
 * "UnlockByType" and wires the home button. Open, when start is set, counts a play, then either
 * shows the lock (with startGame as its unlock callback, opening the mini store) or starts
 * directly; an unlock message repeats this check without opening the store. startGame resumes from
 * GameModel.CurrentStep. stepFinishHandler finishes the reported step, begins the next and
 * preloads the one after, opening EatWidget after the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RiceView : BaseView
{
    [SerializeField] private Button _homeButton;
    [SerializeField] private LockedObj _locked;

    public bool start;
    /// <summary>
    /// startGame can be reached from Open, from the unlock message and from the lock callback; this
    /// flag makes the steps start only once per view.
    /// </summary>
    private bool gameIsStart;
    [SerializeField] private List<BaseStep> _steps = new List<BaseStep>();

    protected override void Awake()
    {
        base.Awake();
        Messenger.AddListener<int>("GameFinishStep", stepFinishHandler);
        Messenger.AddListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
        _homeButton.onClick.AddListener(homeButtonClickHandler);
    }

    public override void Init()
    {
        base.Init();
    }

    private void UnlockedByType( LockModel.UnlockContent _unlockContent)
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
            return;
        Singleton<GameModel>.Instance.PlayGameTimes += 1;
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
        if(gameIsStart)
            return;
        gameIsStart = true;
       
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Mexican_rice_skillet_the_most_common_foods, 1, 0, true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Get_well_done, 1, 3.8f, true);
        // A CurrentStep of zero or less counts as a fresh game: it is reset to 0 and the first
        // step begins. Otherwise every step is hidden and the saved one is re-shown. Example: with
        // CurrentStep 3, all steps hide, _steps[3].ReShow runs and _steps[4] is preloaded if it
        // exists.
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
        // Reports for a step earlier than the current one are ignored. Example: with current step
        // 4, a report of 2 does nothing; a report of 4 finishes step 4, sets current to 5, begins
        // 5 and preloads 6.
        if (Singleton<GameModel>.Instance.CurrentStep > step)
            return;
        _steps[step].Finish();
        int nextStep = step + 1;
        // When nextStep equals the step count, the last step has finished; CurrentStep stays at
        // the last index and the eat widget opens.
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
            WidgetManager.OpenWidget<EatWidget>( null, true);
        }
    }

    private void homeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        // The reset runs only after the "StartOver" tip is confirmed. CurrentStep goes back to 0
        // so the next visit starts from the first step rather than resuming.
        Singleton<GameModel>.Instance.ShowTips("StartOver", delegate
        {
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
