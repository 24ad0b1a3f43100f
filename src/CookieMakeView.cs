/*
 * Runs the cookie-making steps in order. In Open, when start is set, it counts a play and starts
 * the game or shows the lock. startGame begins step 0 or resumes CurrentStep, preloading the next
 * step's images. Each "GameFinishStep" message advances CurrentStep and begins the next step, and
 * after the last step it opens EatWidget. An "UnlockByType" message re-checks the lock after a
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CookieMakeView : BaseView
{
    [SerializeField]
    private Button _homeButton;
    [SerializeField]
    private List<BaseStep> _steps = new List<BaseStep>();
    [SerializeField]
    private LockedObj _locked;

    public bool start = false;
    public CookieChooseMaterials ChooseFood = CookieChooseMaterials.None;
    public CookieChooseForm ChooseForm = CookieChooseForm.None;

    private bool gameIsStart = false;

    protected override void Awake()
    {
        base.Awake();
        Messenger.AddListener<int>("GameFinishStep", stepFinishHandler);
        Messenger.AddListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
        _homeButton.onClick.AddListener(homeButtonClickHandler);
        // When start is false, the material and form set on this component overwrite GameModel's
        // choices.
        if (!start)
        {
            Singleton<GameModel>.Instance.ChooseFood = ChooseFood;
            Singleton<GameModel>.Instance.ChooseForm = ChooseForm;
        }
    }

    public override void Init()
    {
        base.Init();
    }

    void UnlockedByType(LockModel.UnlockContent _unlockContent)
    {
        // Store widgets close first, then the lock is checked again. If still locked, the lock
        // stays visible with startGame as its unlock callback.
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
        if (!start) return;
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

    private void startGame() {
        // Guards against starting twice, since both Open and the unlock path can call this.
        if (gameIsStart) return;
        gameIsStart = true;
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Spread_joy_and_happiness);
        
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Make_cookies_with_patterns,1,3);
        if (Singleton<GameModel>.Instance.CurrentStep <= 0)
        {
            Singleton<GameModel>.Instance.CurrentStep = 0;
            _steps[0].Begin();
        }
        else
        {
            // On resume, every step is hidden before the saved one is reshown.
            for (int i = 0; i < _steps.Count; i++)
            {
                _steps[i].gameObject.SetActive(false);
            }
            _steps[Singleton<GameModel>.Instance.CurrentStep].ReShow();
        }
        
        // The next step's images are preloaded; stepFinishHandler then keeps loading one ahead.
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
        // Ignores messages for steps already passed. Example: with CurrentStep 3, a message for
        // step 2 returns at once.
        if (Singleton<GameModel>.Instance.CurrentStep > step)return;
        _steps[step].Finish();
        int nextStep = step + 1;
        // Example with five steps: finishing step 2 sets CurrentStep 3, begins it and preloads
        // step 4. Finishing step 4 gives 5, which is not below 5, so EatWidget opens.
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
            WidgetManager.OpenWidget<EatWidget>(null, true);
        }
    }

    private void homeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

        // Runs only after the player confirms. CurrentStep is reset so the next game starts at the
        // first step.
        Singleton<GameModel>.Instance.ShowTips("StartOver", delegate () {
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
