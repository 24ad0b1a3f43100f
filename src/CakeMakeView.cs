/*
 * Runs the cake-making game as an ordered list of BaseStep objects, with GameModel.CurrentStep as
 * the shared position. Open either unlocks everything and stops, or holds startGame behind
 * LockedObj. startGame begins step 0 or resumes the saved step. Each "GameFinishStep" message
 * advances to the next step and preloads the one after it, while an "UnlockByType" message
 * re-checks the lock after a purchase. Listeners added in Awake are removed in Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System;

public class CakeMakeView : BaseView
{

    [SerializeField]
    Button _homeButton;

    [SerializeField]
    private LockedObj _locked;

    /// <summary>
    /// When false, Open unlocks all content, sets the ad-removal flag and returns without starting
    /// a game.
    /// </summary>
    public bool start = false;

    /// <summary>
    /// Guards startGame so that the unlock callback and the direct call cannot begin the steps
    /// twice.
    /// </summary>
    bool gameIsStart = false;
    [SerializeField]
    List<BaseStep> _steps = new List<BaseStep>();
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
        _steps[0].LoadAllImages();
    }

    void UnlockedByType(LockModel.UnlockContent _unlockContent)
    {
        WidgetManager.CloseWidget("MiniStoreWidget");
        WidgetManager.CloseWidget("StoreWidget");

        // The stores are closed first; if content is still locked, the lock screen stays up with
        // startGame as its unlock callback.
        if (_locked.isLocked())
        {
            _locked.gameObject.SetActive(true);
            _locked.SetUnLockCallBack(startGame, null);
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
            Singleton<LockModel>.Instance.setAllUnlocked (true);
            PluginManager.Instance.IsAdRemovedByIAP = true;
            return;
        }
        
        // This is counted only on the start path and before the lock check, so an attempt that
        // stays locked still counts.
        Singleton<GameModel>.Instance.PlayGameTimes++;

        if (_locked.isLocked())
        {
            _locked.gameObject.SetActive(true);
            _locked.SetUnLockCallBack(startGame, null);
            _locked.SetLockStatus();
            _locked.OpenMiniStore();
        }
        else
        {
            _locked.gameObject.SetActive(false);
            startGame();
        }
    }
    
    void startGame()
    {
        if (gameIsStart)
        {
            return;
        }
        gameIsStart = true;
        // Both voice lines play on every game start, including a resume.
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Birthday_Cake_looks_gorgeous,1,0,true);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Decorate_cake,1,2,true);
        if (Singleton<GameModel>.Instance.CurrentStep <= 0)
        {
            Singleton<GameModel>.Instance.CurrentStep = 0;
            _steps[0].Begin();
        }
        else
        {
            // On a resume every step is hidden and only the saved one is reshown, so CurrentStep
            // must be below _steps.Count.
            for (int i = 0; i < _steps.Count; i++)
            {
                _steps[i].gameObject.SetActive(false);
            }
            _steps[Singleton<GameModel>.Instance.CurrentStep].ReShow();
        }
        // Example: with three steps and CurrentStep 1, step 2's images are preloaded; at
        // CurrentStep 2 nothing is.
        if (Singleton<GameModel>.Instance.CurrentStep + 1 < _steps.Count)
        {
            _steps[Singleton<GameModel>.Instance.CurrentStep + 1].LoadAllImages();
        }
    }

    public override void Close()
    {
        base.Close();
        Messenger.RemoveListener<LockModel.UnlockContent>("UnlockByType", UnlockedByType);
        Messenger.RemoveListener<int>("GameFinishStep", stepFinishHandler);
    }

    void stepFinishHandler(int step)
    {
        // A finish message for a step that has already been passed is ignored, so repeated
        // messages cannot run Begin again.
        if (Singleton<GameModel>.Instance.CurrentStep > step) 
        {
            return;
        }
        _steps[step].Finish();
        int _next = step + 1;
        // Example: with three steps, finishing step 2 gives _next 3, which opens EatWidget
        // instead.
        if (_next < _steps.Count)
        {
            Singleton<GameModel>.Instance.CurrentStep = _next;

            _steps[_next].Begin();

            if (_next + 1 < _steps.Count)
            {
                _steps[_next + 1].LoadAllImages();
            }
        }
        else
        {
            WidgetManager.OpenWidget<EatWidget>(null, true);
        }
    }
    void homeButtonClickHandler()
    {
         AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        Singleton<GameModel>.Instance.ShowTips("StartOver", new CallBack(() => {
            // The button is disabled first so a second confirmation cannot run this again;
            // CurrentStep is reset so the next entry begins at step 0.
            _homeButton.enabled = false;
            StopAllCoroutines();
            SetTimeout.RemoveAll();
            Messenger.Cleanup();

            Singleton<GameModel>.Instance.CurrentStep = 0;
            WidgetManager.CloseWidget("TipsWidget");

            Singleton<GameModel>.Instance.ChangeScene("FoodChoose", "food1.0_select");
        }), null);
    }
}
