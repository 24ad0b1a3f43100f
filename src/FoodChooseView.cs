/*
 * Shows the food menu as three pages that flip by rotating the parents of the food images around
 * Y, and turns a chosen food into a cook action. Horizontal swipes on any food call nextPage or
 * lastPage, which track currentPage 1–3, and going forward from page 3 wraps to page 1. Taps that
 * are not part of a drag store the food as the current GameType and place the cook button under
 * it. The cook button then loads or reopens that food's make scene. Food raycasts are off while a
 * flip animates, and the back and cook flags stop repeated taps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class FoodChooseView : BaseView
{
    [SerializeField]
    private List<RectTransform> _foodList = new List<RectTransform>();
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Button _cookButton;
    [SerializeField]
    private RectTransform _start;
    [SerializeField]
    private RectTransform _end;

    /// <summary>
    /// Set by the first back tap and cleared only in Close, so later taps still click but start no
    /// second scene change.
    /// </summary>
    private bool clickBackButton;
    /// <summary>
    /// Cook guard: cleared 1.5 s after a cook tap's delayed work, by the timer a repeated tap
    /// queues, or by selecting a food.
    /// </summary>
    private bool clickCookButton;
    /// <summary>
    /// True from drag start to drag end; foodClickHandler ignores pointer-up while it is set, so a
    /// swipe is not also read as a selection.
    /// </summary>
    private bool isDrag;
    /// <summary>
    /// While set, drag start and end are ignored and lastPage flips in 0.15 s instead of 0.3 s.
    /// </summary>
    private bool isReset;           //是否复位
    private string sceneName = string.Empty;
    /// <summary>
    /// Screen positions from Input.mousePosition; only the x difference between start and end is
    /// used.
    /// </summary>
    private Vector2 startPos = new Vector2();
    private Vector2 endPos = new Vector2();
    /// <summary>
    /// Ranges 1 to 3 and changes only in tween completion callbacks, so it still holds the old page
    /// while a flip runs.
    /// </summary>
    private int currentPage = 1;

    public override void Init()
    {
        base.Init();
        AudioManager.Instance.StopAll(false);

        _cookButton.gameObject.SetActive(false);
        _backButton.onClick.AddListener(backButtonClickHandler);
        _cookButton.onClick.AddListener(cookButtonClickHandler);

        // Every food gets the same four callbacks; the GameObject argument tells which one was
        // touched.
        for (int i = 0; i < _foodList.Count; i++)
        {
            UGUIEventListener.Get(_foodList[i].gameObject).onDragStart = foodTouchDragBegin;
            UGUIEventListener.Get(_foodList[i].gameObject).onDragEnd = foodTouchDragEnd;
            UGUIEventListener.Get(_foodList[i].gameObject).onDrag = foodTouchDraging;
            UGUIEventListener.Get(_foodList[i].gameObject).onUp = foodClickHandler;
        }

        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Choose_favorite_food, 1, 1, true);
        // Page 1 layout: only parent 0 is shown. Parents 3 and 4 start turned to -180 on Y so
        // flips can rotate them in to 0, while 1 and 2 face forward. _foodList needs at least five
        // entries, or indexing fails.
        _foodList[0].transform.parent.gameObject.SetActive(true);
        _foodList[0].transform.parent.transform.localEulerAngles = Vector3.zero;
        _foodList[1].transform.parent.gameObject.SetActive(false);
        _foodList[1].transform.parent.transform.localEulerAngles = Vector3.zero;
        _foodList[2].transform.parent.gameObject.SetActive(false);
        _foodList[2].transform.parent.transform.localEulerAngles = Vector3.zero;
        _foodList[3].transform.parent.gameObject.SetActive(false);
        _foodList[3].transform.parent.transform.localEulerAngles = new Vector3(0, -180, 0);
        _foodList[4].transform.parent.gameObject.SetActive(false);
        _foodList[4].transform.parent.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    public override void Open()
    {
        base.Open();
        AudioManager.Instance.PlayBgMusic(SoundConfig.BGMusic_Home, true, true);

        // No finger is left over when the menu opens. The swipe hint is shown once per install; the
        // PlayerPrefs flag is written as soon as it appears.
        FingerView.Instance.Hide();
        if (PlayerPrefs.GetInt(AppConfigs.foodChooseFingerShow, 0) == 0)
        {
            FingerView.Instance.ShowFingerMove(_start.position, _end.position, -1, 1);
            PlayerPrefs.SetInt(AppConfigs.foodChooseFingerShow, 1);
        }

        clickCookButton = false;
        // When PlayGameTimes is exactly 2 it is reset to 0, and the rate widget opens unless
        // GetRateused returns true; any other count leaves both untouched.
        if (Singleton<GameModel>.Instance.PlayGameTimes == 2)
        {
            Singleton<GameModel>.Instance.PlayGameTimes = 0;
            if (!Singleton<LockModel>.Instance.GetRateused())
            {
                WidgetManager.OpenWidget<RateUsWidget>();
            }
        }
    }

    public override void Close()
    {
        base.Close();
        // Re-arms the back button for the next time this view opens.
        clickBackButton = false;
    }

    private void backButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        // The click sound plays before the guard, so every tap is heard but only the first
        // schedules the exit.
        if (clickBackButton)
        {
            return;
        }

        clickBackButton = true;
        // After 0.5 s, pending timers, coroutines and messenger listeners are cleared so none of
        // them runs after the change to the NPC scene, and CurrentStep returns to 0.
        SetTimeout.add(0.5f, () =>
        {
            StopAllCoroutines();
            SetTimeout.RemoveAll();
            Messenger.Cleanup();
            Singleton<GameModel>.Instance.CurrentStep = 0;
            SceneManger.Instance.ChangeScene("NPC");
        }, true);
    }

    private void cookButtonClickHandler()
    {
        Singleton<GameModel>.Instance.CurrentStep = 0;
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);

        // A tap while the guard is set starts no second transition; it only queues another clear
        // of the flag 1.5 s later.
        if (clickCookButton)
        {
            SetTimeout.add(1.5f, () =>
            {
                // this != null uses Unity's destroyed-object check, so the callback does nothing
                // if the view was destroyed before the timer fired.
                if (this != null && gameObject != null)
                {
                    clickCookButton = false;
                }
            }, true);
            return;
        }

        clickCookButton = true;
        SetTimeout.add(0.5f, () =>
        {
            Singleton<GameModel>.Instance.CurrentStep = 0;

            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ShopDoorBell, 1, 0, true);

            SetTimeout.add(1.5f, () =>
            {
                if (this != null && gameObject != null)
                {
                    clickCookButton = false;
                }
            }, true);

            sceneName = string.Empty;
            // Maps the chosen GameType to its make scene. If that scene is already current, its
            // view opens in place; otherwise the check below loads it. Example: Game = Rice while
            // currentScene is "FoodChoose" gives "RiceMake", which differs, so
            // ChangeScene("RiceMake") runs.
            switch (Singleton<GameModel>.Instance.Game)
            {
                case GameType.Corn:
                    sceneName = "CornMake";
                    if (sceneName == SceneManger.Instance.currentScene)
                    {
                        ViewManager.Instance.OpenView<CornMakeView>();
                    }
                    break;
                case GameType.Rice:
                    sceneName = "RiceMake";
                    if (sceneName == SceneManger.Instance.currentScene)
                    {
                        ViewManager.Instance.OpenView<RiceView>();
                    }
                    break;
                case GameType.Taco:
                    sceneName = "TacoMake";
                    if (sceneName == SceneManger.Instance.currentScene)
                    {
                        ViewManager.Instance.OpenView<TacoView>();
                    }
                    break;
                case GameType.Cake:
                    sceneName = "CakeMake";
                    if (sceneName == SceneManger.Instance.currentScene)
                    {
                        ViewManager.Instance.OpenView<CakeMakeView>();
                    }
                    break;
                case GameType.Cookie:
                    sceneName = "CookieMake";
                    if (sceneName == SceneManger.Instance.currentScene)
                    {
                        ViewManager.Instance.OpenView<CookieMakeView>();
                    }
                    break;
            }

            // Coroutines and messenger listeners are cleared before the change. Unlike the back
            // path, SetTimeout timers are kept, including the 1.5 s flag reset queued above.
            if (SceneManger.Instance.currentScene != sceneName)
            {
                StopAllCoroutines();
                Messenger.Cleanup();
                SceneManger.Instance.ChangeScene(sceneName);
            }
        }, true);
    }

    /// <summary>
    /// Pointer-up on a food selects it when no drag is in progress.
    /// </summary>
    private void foodClickHandler(GameObject go)
    {
        // Selecting a food clears the cook guard, so the next cook tap goes through at once.
        clickCookButton = false;
        FingerView.Instance.Hide();

        if (!isDrag)
        {
            // Each voice clip is stopped before it is replayed, so quick repeated taps restart it
            // instead of layering it. Names not listed play no clip.
            switch (go.name)
            {
                case "Corn":
                    AudioManager.Instance.StopSoundEffect(SoundConfig.VO_MexicanStreetCorn);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_MexicanStreetCorn, 1, 0, true);
                    break;
                case "Cookie":
                    AudioManager.Instance.StopSoundEffect(SoundConfig.VO_MexicanCookies);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_MexicanCookies, 1, 0, true);
                    break;
                case "Cake":
                    AudioManager.Instance.StopSoundEffect(SoundConfig.VO_MexicanBirthdayCake);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_MexicanBirthdayCake, 1, 0, true);
                    break;
                case "Taco":
                    AudioManager.Instance.StopSoundEffect(SoundConfig.VO_Taco);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Taco, 1, 0, true);
                    break;
                case "Rice":
                    AudioManager.Instance.StopSoundEffect(SoundConfig.VO_MexicanRiceSkillet);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_MexicanRiceSkillet, 1, 0, true);
                    break;
            }

            // The object name must be a GameType member name; Enum.Parse throws ArgumentException
            // otherwise, and the cook button is then left as it was.
            Singleton<GameModel>.Instance.Game = (GameType)Enum.Parse(typeof(GameType), go.name);
            // The cook button moves only horizontally to the tapped food, keeping its own y and z.
            _cookButton.transform.position = new Vector3(go.transform.position.x, _cookButton.transform.position.y, _cookButton.transform.position.z);
            _cookButton.gameObject.SetActive(true);
            _cookButton.enabled = true;
        }
    }

    private void foodTouchDragBegin(GameObject go)
    {
        if (isReset)
        {
            return;
        }

        // A drag hides the cook button, but Game keeps the last selected value.
        startPos = Input.mousePosition;
        isDrag = true;
        _cookButton.gameObject.SetActive(false);
        FingerView.Instance.Hide();
    }

    private void foodTouchDraging(GameObject go, PointerEventData eventData)
    {

    }

    private void foodTouchDragEnd(GameObject go, PointerEventData eventData)
    {
        if (isReset)
        {
            return;
        }

        endPos = Input.mousePosition;

        // Only horizontal movement beyond 0.1 px counts: a positive dx (rightward) goes back and a
        // negative dx goes forward. Example: start x 500 and end x 320 give -180, so nextPage
        // runs.
        if (endPos.x - startPos.x > 0.1f)
        {
            lastPage();
        }
        else if (endPos.x - startPos.x < -0.1f)
        {
            nextPage();
        }
        // Cleared even when the movement was too small to flip.
        isDrag = false;
    }

    /// <summary>
    /// Flips one page forward. Each branch turns food raycasts off, runs 0.3 s DOTween Y rotations,
    /// and in the completion callback hides the page left behind, resets the other leaves to their
    /// start angles, moves currentPage and turns raycasts back on.
    /// </summary>
    private void nextPage()
    {
        // Page 1 to 2: parent 3 turns in from -180 to 0 while parent 0 turns out to -180, with
        // parent 1 shown beneath.
        if (currentPage == 1)
        {
            AudioManager.Instance.StopSoundEffect(SoundConfig.Sound_PlasticBag);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PlasticBag, 1, 0, true);
            allFoodClickType(false);
            _foodList[1].transform.parent.gameObject.SetActive(true);
            _foodList[3].transform.parent.gameObject.SetActive(true);
            _foodList[3].transform.parent.DOLocalRotate(Vector3.zero, 0.3f, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[3].transform.parent.DOKill();
            });
            _foodList[0].transform.parent.DOLocalRotate(new Vector3(0, -180, 0), 0.3f, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[0].transform.parent.DOKill();
                _foodList[0].transform.parent.gameObject.SetActive(false);
                _foodList[0].transform.parent.SetAsLastSibling();

                _foodList[4].transform.parent.gameObject.SetActive(false);
                _foodList[4].transform.parent.transform.localEulerAngles = new Vector3(0, -180, 0);
                _foodList[2].transform.parent.gameObject.SetActive(false);
                _foodList[2].transform.parent.transform.localEulerAngles = Vector3.zero;
                // Clears the x = -301 offset that the page-3 wrap gives parent 2.
                _foodList[2].transform.parent.localPosition = Vector3.zero;
                currentPage++;
                allFoodClickType(true);
            });
        }
        else if (currentPage == 2)
        {
            // Page 2 to 3: parent 4 turns in and parent 1 turns out. Afterwards parent 0 is
            // restored to 0° as first sibling and shown, so it is drawn behind the page-3 leaves.
            AudioManager.Instance.StopSoundEffect(SoundConfig.Sound_PlasticBag);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PlasticBag, 1, 0, true);
            allFoodClickType(false);
            _foodList[2].transform.parent.gameObject.SetActive(true);
            _foodList[4].transform.parent.gameObject.SetActive(true);
            _foodList[4].transform.parent.DOLocalRotate(Vector3.zero, 0.3f, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[4].transform.parent.DOKill();
            });
            _foodList[1].transform.parent.DOLocalRotate(new Vector3(0, -180, 0), 0.3f, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[1].transform.parent.DOKill();
                _foodList[1].transform.parent.gameObject.SetActive(false);

                _foodList[3].transform.parent.gameObject.SetActive(false);
                _foodList[0].transform.parent.localEulerAngles = Vector3.zero;
                _foodList[0].transform.parent.SetAsFirstSibling();
                _foodList[0].transform.parent.gameObject.SetActive(true);
                currentPage++;
                allFoodClickType(true);
            });
        }
        else
        {
            // Any other value, in practice page 3, wraps to page 1: parent 2 turns out and
            // currentPage is set straight to 1. Parent 2 is then returned to 0° at x = -301 and
            // left active, which is what later lets lastPage go from page 1 back to page 3.
            AudioManager.Instance.StopSoundEffect(SoundConfig.Sound_PlasticBag);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PlasticBag, 1, 0, true);
            allFoodClickType(false);
            _foodList[2].transform.parent.DOLocalRotate(new Vector3(0, -180, 0), 0.3f, RotateMode.Fast).OnComplete(() =>
            {
                currentPage = 1;
                _foodList[2].transform.parent.localEulerAngles = Vector3.zero;
                _foodList[2].transform.parent.localPosition = new Vector3(-301, 0, 0);
                _foodList[4].transform.parent.gameObject.SetActive(false);
                _foodList[4].transform.parent.localEulerAngles = new Vector3(0, -180, 0);
                _foodList[0].transform.parent.localEulerAngles = Vector3.zero;
                _foodList[0].transform.parent.gameObject.SetActive(true);
                _foodList[0].transform.parent.SetAsLastSibling();
                _foodList[1].transform.parent.transform.localEulerAngles = Vector3.zero;
                _foodList[3].transform.parent.gameObject.SetActive(false);
                _foodList[3].transform.parent.localEulerAngles = new Vector3(0, -180, 0);
                allFoodClickType(true);
            });
        }
    }

    /// <summary>
    /// Flips one page back, mirroring nextPage; the flip time is 0.3 s, or 0.15 s while isReset is
    /// set.
    /// </summary>
    private void lastPage()
    {
        var time = 0.3f;
        if (isReset)
        {
            time = 0.15f;
        }
        // From page 1, going back to page 3 works only while parent 2 is active, which holds after
        // nextPage has wrapped from page 3. After Init it is inactive, so a rightward swipe on
        // page 1 then does nothing, not even the sound.
        if (currentPage == 1 && _foodList[2].transform.parent.gameObject.activeSelf)
        {
            AudioManager.Instance.StopSoundEffect(SoundConfig.Sound_PlasticBag);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PlasticBag, 1, 0, true);
            allFoodClickType(false);
            _foodList[4].transform.parent.gameObject.SetActive(true);
            _foodList[4].transform.parent.localEulerAngles = Vector3.zero;
            _foodList[0].transform.parent.SetAsFirstSibling();
            _foodList[0].transform.parent.localEulerAngles = Vector3.zero;
            _foodList[0].gameObject.SetActive(true);
            // Parent 2 comes from x = -301 to the center, turned to -180, and rotates in over
            // parent 0, which is hidden when it completes; currentPage is set directly to 3.
            _foodList[2].transform.parent.localPosition = Vector3.zero;
            _foodList[2].transform.parent.localEulerAngles = new Vector3(0, -180, 0);
            _foodList[2].transform.parent.DOLocalRotate(Vector3.zero, time, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[0].transform.parent.gameObject.SetActive(false);
                allFoodClickType(true);
                currentPage = 3;
            });
        }
        else if (currentPage == 2)
        {
            // Page 2 to 1: parent 0 is shown as last sibling, drawn on top, and turns in from
            // -180. Parent 3 turns out, and then parents 1 and 3 are hidden.
            AudioManager.Instance.StopSoundEffect(SoundConfig.Sound_PlasticBag);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PlasticBag, 1, 0, true);
            allFoodClickType(false);

            _foodList[0].transform.parent.gameObject.SetActive(true);
            _foodList[0].transform.parent.SetAsLastSibling();
            _foodList[0].transform.parent.localEulerAngles = new Vector3(0, -180, 0);
            _foodList[0].transform.parent.DOLocalRotate(Vector3.zero, time, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[0].transform.parent.DOKill();
            });
            _foodList[3].transform.parent.DOLocalRotate(new Vector3(0, -180, 0), time, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[3].transform.parent.DOKill();
                _foodList[1].transform.parent.gameObject.SetActive(false);
                _foodList[3].transform.parent.gameObject.SetActive(false);
                currentPage--;
                allFoodClickType(true);
            });
        }
        else if (currentPage == 3)
        {
            // Page 3 to 2: parent 1 turns in from -180 while parent 4 turns out, and then parents
            // 2 and 4 are hidden.
            _foodList[0].transform.parent.gameObject.SetActive(false);
            AudioManager.Instance.StopSoundEffect(SoundConfig.Sound_PlasticBag);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PlasticBag, 1, 0, true);
            allFoodClickType(false);
            _foodList[1].transform.parent.localEulerAngles = new Vector3(0, -180, 0);
            _foodList[1].transform.parent.gameObject.SetActive(true);
            _foodList[3].transform.parent.gameObject.SetActive(true);
            _foodList[3].transform.parent.localEulerAngles = Vector3.zero;
            _foodList[1].transform.parent.DOLocalRotate(Vector3.zero, time, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[1].transform.parent.DOKill();
            });
            _foodList[4].transform.parent.DOLocalRotate(new Vector3(0, -180, 0), time, RotateMode.Fast).OnComplete(() =>
            {
                _foodList[4].transform.parent.DOKill();
                _foodList[2].transform.parent.gameObject.SetActive(false);
                _foodList[4].transform.parent.gameObject.SetActive(false);
                currentPage--;
                allFoodClickType(true);
            });
        }
    }
    /// <summary>
    /// Sets raycastTarget on every food Image. With false, no food gets taps or drag events, which
    /// blocks new flips and selections while a flip runs.
    /// </summary>
    private void allFoodClickType(bool status)
    {
        for (int i = 0; i < _foodList.Count; i++)
        {
            _foodList[i].GetComponent<Image>().raycastTarget = status;
        }
    }
}
