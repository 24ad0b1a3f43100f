/*
 * Runs the fifth taco screen, where the player picks a cheese and grates it onto the taco. Begin
 * opens a DecWidget menu, flies the grinder in and fills the menu with ten cheeses. Choosing one
 * in foodChooseCallBack loads that cheese into the grinder and its flake image into
 * _addCheeseItem. Each tap on the grinder restarts the StartAddCheese coroutine, which spawns
 * flakes onto the plate for about a second and then shows the next button. The next button sets
 * isFinish, flies the grinder out, closes the menu and takes a photo.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 制作taco 第五步
/// </summary>
public class TacoMakeStep5 : BaseStep
{
    private DecWidget _decWidget;
    [SerializeField]
    private RectTransform _grinder;
    [SerializeField]
    private DynamicAsset _grinderCheese;
    [SerializeField]
    private DynamicAsset _addCheeseItem;//动态加载
    [SerializeField]
    private RectTransform _plateTaco1Cheese;
    [SerializeField]
    private RectTransform _plateTaco2Cheese;
    [SerializeField]
    private Button nextButton;

    /// <summary>
    /// The number parsed from the chosen menu item's name, used to pick both cheese images.
    /// </summary>
    private int chooseIndex;
    /// <summary>
    /// Set by the next button. It ends the flake loop early and keeps the next button from
    /// reappearing.
    /// </summary>
    private bool isFinish = false;//是否拖拽乳酪动画完成
    /// <summary>
    /// Scaled frame time gathered in the current coroutine run. The loop ends once it passes 1.
    /// </summary>
    private float time;
    private Coroutine addCheese;//the cheese run in progress
    /// <summary>
    /// Flakes on the plate, oldest first, capped in StartAddCheese. Init clears it without
    /// destroying the flakes.
    /// </summary>
    private Queue<GameObject> cheeseList = new Queue<GameObject>();
    private Vector3 movePosition = Vector3.zero;
    /// <summary>
    /// The rotation the next flake will use, updated after each use.
    /// </summary>
    private Vector3 randomRotation = Vector3.zero;

    public override void Init()
    {
        base.Init();
        cheeseList.Clear();
        _grinder.GetComponent<Button>().onClick.AddListener(grinderClickHandler);
        // Parks the grinder off screen to the right. beginAnimation flies it in along a path that
        // ends at (101, 258).
        _grinder.transform.localPosition = new Vector3(740f, 0f, 0f);
        nextButton.onClick.RemoveAllListeners();
        ShowNextButton(false);
        nextButton.onClick.AddListener(nextButtonClickHandler);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Which_one_do_you_want_to_try);
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    private void beginAnimation()
    {
        _decWidget = WidgetManager.OpenWidget<DecWidget>();
        _decWidget.clickCall = foodChooseCallBack;
        Vector3[] wayPoints = new[]{
                 new  Vector3(730f,0f,0f),
                  new  Vector3(684f,139f,0f),
                  new  Vector3(548,266,0),
                  new  Vector3(355,479,0),
                  new  Vector3(54,420,0),
                  new  Vector3(-156,333,0),
                  new  Vector3(101,258,0),
                  };

        _grinder.transform.DOLocalPath(wayPoints, 0.8f, PathType.Linear, PathMode.Full3D, 10);
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_SlideTheSight);
        // The menu starts filling while the grinder is still flying in.
        showFoodChooseAnimation();
    }

    private int index = 10;//食材

    /// <summary>
    /// 菜单项显示动画
    /// </summary>
    private void showFoodChooseAnimation()
    {
        // cheese0_N is the menu image for item N, and the same file is loaded into the grinder
        // when that item is chosen.
        string foodPath = "CCATS1073/UI/taco/7/cheese0_" + index + ".png";
        if (index == 10)
        {
            // The first entry continues only when the widget calls the callback passed to
            // InitClickData. Entries 9 down to 1 follow on a 0.2s timer, and the slide music stops
            // after the last one.
            _decWidget.InitClickData(foodPath, index, () =>
            {
                index--;
                if (index > 0)
                {
                    showFoodChooseAnimation();
                }
            });
        }
        else
        {
            _decWidget.InitClickData(foodPath, index);
            SetTimeout.add(0.2f, () =>
            {
                index--;
                if (index > 0)
                {
                    showFoodChooseAnimation();
                }
                else
                {
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SlideTheSight);
                }
            }, true);
        }
    }

    /// <summary>
    /// 菜品点击回调
    /// </summary>
    /// <param name="choose"></param>
    private void foodChooseCallBack(DecFoodItem choose)
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        FingerView.Instance.Hide();
        // int.Parse throws if the item's name is not an integer, so menu items must be named by
        // their number.
        chooseIndex = int.Parse(choose.name);
        string grinderFood = "CCATS1073/UI/taco/7/cheese0_" + chooseIndex + ".png";
        // cheese1_N is the flake image. Every flake StartAddCheese spawns is cloned from this
        // object.
        _addCheeseItem.url = "CCATS1073/UI/taco/7/cheese1_" + chooseIndex + ".png";
        _addCheeseItem.LoadSprite();
        _grinderCheese.gameObject.SetActive(false);
        _grinderCheese.url = grinderFood;
        _grinderCheese.LoadSprite();
        // Stops any shaking left from an earlier grating before the cheese restarts its path.
        _grinderCheese.GetComponent<PositionAnimation>().Stop();
        _grinderCheese.transform.localPosition = new Vector3(-122f, -469f, 0);
        Vector3[] wayPoints = new[]{
                 new  Vector3(-122f,-469f,0f),
                  new  Vector3(144f, -368, 0),
                  new  Vector3(349,-217,0),
                  new  Vector3(212,-63,0),
                  new  Vector3(-148,18,0),
                  };
        _grinderCheese.gameObject.SetActive(true);

        // A temporary Canvas with sorting order 5 draws the cheese above lower-ordered UI during
        // its flight. It is destroyed when the flight ends, so normal sorting returns.
        Canvas mCanvas = _grinderCheese.GetComponent<Canvas>();
        if (mCanvas == null)
        {
            mCanvas = _grinderCheese.gameObject.AddComponent<Canvas>();
        }
        mCanvas.overrideSorting = true;
        mCanvas.sortingOrder = 5;
        _grinderCheese.transform.DOLocalPath(wayPoints, 0.8f, PathType.Linear, PathMode.Full3D, 10).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose());
            // The finger hint points at the cheese in its final spot, prompting a tap on the
            // grinder.
            FingerView.Instance.ShowFinger(_grinderCheese.transform.position);
            if (_grinderCheese.GetComponent<Canvas>() != null)
            {
                GameObject.DestroyImmediate(_grinderCheese.GetComponent<Canvas>());
            }
        });
    }

    /// <summary>
    /// 点击摩擦器，开始动画
    /// </summary>
    private void grinderClickHandler()
    {
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_Rubbing);
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_Rubbing);
        FingerView.Instance.Hide();
        _grinderCheese.GetComponent<PositionAnimation>().Play();
        // A new tap stops the running coroutine and starts the one-second run again.
        if (addCheese != null)
        {
            StopCoroutine(addCheese);
        }
        addCheese = StartCoroutine(StartAddCheese());
    }

    /// <summary>
    /// 显示NextButton
    /// </summary>
    /// <param name="status"></param>
    private void ShowNextButton(bool status)
    {
        nextButton.gameObject.SetActive(status);
        nextButton.transform.localScale = Vector3.one;
        // Showing or hiding the button also stops the flake coroutine, which ends any grating in
        // progress.
        if (addCheese != null)
        {
            StopCoroutine(addCheese);
        }
    }

    /// <summary>
    /// nextButton 点击事件
    /// </summary>
    private void nextButtonClickHandler()
    {
        // Setting this first makes a running StartAddCheese stop at its next loop pass and skip
        // showing the button.
        isFinish = true;
        nextButton.enabled = false;
        _grinder.transform.DOLocalMove(new Vector3(730f, 0f, 0f), 0.5f).OnComplete(() =>
         {
             _decWidget.Close();
             nextButton.onClick.RemoveAllListeners();
             SetTimeout.add(0.3f, () =>
             {
                 // Requires a TakePhotoSetting component on this GameObject.
                 GetComponent<TakePhotoSetting>().TakePhoto();
             }, true);
         });
    }

    /// <summary>
    /// 开始添加乳酪动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartAddCheese()
    {
        // The first flake appears after 0.1s of real time, which ignores the time scale, while the
        // run length uses scaled deltaTime.
        time = 0f;
        yield return new WaitForSecondsRealtime(0.1f);
        while (time <= 1)
        {
            if (isFinish)
            {
                break;
            }

            time += Time.deltaTime;
            // Spawns one flake per frame, cloned under the grinder cheese and placed 80 units
            // below it.
            GameObject cheeseItem = Utils.addChild(_addCheeseItem.gameObject, _grinderCheese.transform);
            cheeseItem.transform.localPosition = new Vector3(0f, -80f, 0f);
            long tick = System.DateTime.Now.Ticks;
            // Creates a new Random every frame, seeded from the current clock ticks.
            System.Random ran = new System.Random((int)(tick & 0xffffffffL) | (int)(tick >> 32));
            // The flake takes the angle drawn on the previous frame, and the new draw is kept for
            // the next flake. The very first flake therefore uses zero.
            cheeseItem.transform.localEulerAngles = randomRotation;
            randomRotation.z = ran.Next(0, 360);

            if (GameModel.Instance.TacoType == 1)
            {
                // SetParent keeps the world position, so the flake starts at the grinder and then
                // tweens to its local target on the plate.
                cheeseItem.transform.SetParent(_plateTaco1Cheese);
                // y is drawn from -100 to 99, and the x range depends on which band y falls in.
                // For example, y = 50 lands in the 1 to 70 band, so x is drawn from -151 to -35.
                movePosition.y = ran.Next(-100, 100);
                if (movePosition.y <= 0)
                {
                    movePosition.x = ran.Next(-230, -100);
                }
                else if (movePosition.y <= 70)
                {
                    movePosition.x = ran.Next(-151, -34);
                }
                else if (movePosition.y <= 100)
                {
                    movePosition.x = ran.Next(-72, 23);
                }
                cheeseItem.transform.DOLocalMove(movePosition, 0.5f);
            }
            else if (GameModel.Instance.TacoType == 2)
            {
                cheeseItem.transform.SetParent(_plateTaco2Cheese);
                // x is drawn from -200 to 159 and y from -70 to 29.
                movePosition.x = ran.Next(-200, 160);
                movePosition.y = ran.Next(-70, 30);
                cheeseItem.transform.DOLocalMove(movePosition, 0.5f);
            }

            // Destroys the oldest flake once more than 35 are queued, so at most 36 remain,
            // counting flakes from earlier taps.
            if (cheeseList.Count > 35)
            {
                GameObject cheeseObj = cheeseList.Dequeue();
                GameObject.DestroyImmediate(cheeseObj);
            }
            cheeseList.Enqueue(cheeseItem);
            // Waits one frame before spawning the next flake.
            yield return 0;
        }
        _grinderCheese.GetComponent<PositionAnimation>().Stop();
        // After the shaking stops, puts the cheese back at the end point of its entry path.
        _grinderCheese.transform.localPosition = new Vector3(-148f, 18f, 0);
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_Rubbing);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Well_done);
        if (!isFinish)
        {
            ShowNextButton(true);
        }
    }
}
