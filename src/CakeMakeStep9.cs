/*
 * Runs the cake frosting step. Five frosting items slide into a scrolling strip, and tapping one
 * picks it up as a drag tool. "UguiDragTriggers" messages report which of three cake areas the
 * tool is over, and that area shows the painter for the chosen frosting, loading its texture when
 * the area's frosting changes. While "CakeFrostingDrag" reports a drag, Update paints at the
 * tool's screen position and copies the checker's coverage into GameModel.Progress. The next
 * button appears once all three areas have a frosting assigned. Tapping it shows the active
 * painters as complete and, after 0.3s, sends the finish message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CakeMakeStep9 : BaseStep {

    /// <summary>
    /// Current drag tool. Setting it sends the previous item back with dragPositionBack and records
    /// that item's number (its GameObject name, "1" to "5") in oldIndex. Example: switching from
    /// item 2 to item 3 leaves oldIndex 2 and chooseIndex 3. Setting null zeroes both.
    /// </summary>
    private CakeMakeFrostingItem Click
    {
        get { return _click; }
        set
        {
            if (_click != null)
            {
                oldIndex = int.Parse(_click.gameObject.name);
                _click.dragPositionBack();
            }

            _click = value;
            if (_click != null)
            {
                chooseIndex = int.Parse(_click.gameObject.name);
            }
            else
            {
                chooseIndex = oldIndex = 0;
            }
        }
    }

    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private RectTransform _viewport;
    [SerializeField]
    private CakeMakeFrostingItem _materialsItem;
    [SerializeField]
    private List<GameObject> _paintParent = new List<GameObject>();//奶油父节点
    [SerializeField]
    private List<DynamicAsset> _paintFinishs = new List<DynamicAsset>();//奶油完成图片

    private RenderTexturePainter _paintCanvas;
    private PaintCompleteChecker _checker;
    const string frostingPath = "CCATS1073/UI/cake/5/frosting";
    private bool isLoading = false;
    private bool playFinishSound = false;
    private CakeMakeFrostingItem _click;
    private List<CakeMakeFrostingItem> foodList = new List<CakeMakeFrostingItem>();
    private bool enableClickNext = false;
    private int finish = 0;
    private int oldIndex;
    /// <summary>
    /// Counts finished slide-in tweens. frostingAnimation resets it to 0 before the five tweens
    /// start.
    /// </summary>
    private int index = 5;
    private int chooseIndex = 1;
    private bool paintDrag = false;
    /// <summary>
    /// Frosting number assigned to each of the three areas, or -1 while the area has none.
    /// judgeAllFinish reads only this list.
    /// </summary>
    private List<int> _cakePaintIndex = new List<int>();
    private int areaIndex = -1;
    private Vector3[,] _position = new Vector3[,]{
        { new Vector3(0, -95, 0),new Vector3(0, -117, 0),new Vector3(0, -117, 0),new Vector3(0, -117, 0),new Vector3(0, -117, 0) },
        { new Vector3(-3, 5.5f, 0), new Vector3(-3, -22, 0), new Vector3(-3, -20, 0), new Vector3(-3, -20, 0), new Vector3(-3, -20, 0) },
        { new Vector3(0, 95.6f, 0), new Vector3(0, 73, 0), new Vector3(0, 73, 0), new Vector3(0, 73, 0), new Vector3(0, 73, 0) } };
    private Vector3 offset = new Vector3(-70, -170, 0);
    private Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// Listeners are removed before one is added, so calling Init again does not stack click
    /// handlers.
    /// </summary>
    public override void Init()
    {
        base.Init();
        nextButton.onClick.RemoveAllListeners();
        nextButton.enabled = true;

        nextButton.gameObject.SetActive(false);
        nextButton.onClick.AddListener(nextButtonClickHandler);

        cakeFrostingInit();
    }

    public override void Begin()
    {
        base.Begin();

        beginAnimation();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // These subscriptions are paired with the removals in OnDisable, so the step only reacts
        // to drag messages while it is enabled.
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
        Messenger.AddListener<bool>("CakeFrostingDrag", frostingDragHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
        Messenger.RemoveListener<bool>("CakeFrostingDrag", frostingDragHandler);
    }

    private void beginAnimation()
    {
        frostingAnimation();
    }

    private void frostingAnimation()
    {
        index = 0;
        // Item names "1" to "5" are what the Click setter and frostingClickHandler parse into
        // frosting numbers.
        for (int i = 1; i <= 5; i++)
        {
            CakeMakeFrostingItem item = Utils.AddChild<CakeMakeFrostingItem>(_materialsItem.gameObject, transform);
            item.name = i.ToString();
            item.transform.localPosition = new Vector3(-482, 277, 0);
            foodList.Add(item);
            item.transform.SetSiblingIndex(4);
            item.InitData(i, frostingClickHandler);
        }
        AllMove();
    }

    private void AllMove()
    {
        for (int i = 0; i < foodList.Count; i++)
        {
            // Spreads the items 140 apart from x = -250, so the first lands at -250 and the fifth
            // at 310.
            Vector3 position = new Vector3((-250 + i * 140), 277, 0);
            foodList[i].transform.DOLocalMove(position, 0.8f).OnComplete(delegate ()
            {
                index++;
                // Only after all five tweens finish are the items reparented into the scroll
                // content, in reverse list order. This keeps items from moving under the scroll
                // view while they are still tweening.
                if (index >= 5)
                {
                    for (int f = foodList.Count - 1; f >= 0; f--)
                    {
                        foodList[f].GetComponent<RectTransform>().SetParent(_content.transform);
                        foodList[f].SetBackPosition();
                    }
                }
            }
            );
        }
    }

    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        // The click sound plays even when the button is not yet enabled for advancing.
        if (!enableClickNext) return;
        // Disables the button at once, so repeated taps during the 0.3s finish delay do nothing.
        nextButton.enabled = false;

        if (Click != null && Click._dragItem != null)
        {
            Destroy(Click._dragItem.gameObject);
        }
        // For each area, the parent's parent is shown and every currently active painter jumps to
        // its completed look. This includes areas that were assigned a frosting but not fully
        // painted.
        for (int i = 0; i < 3; i++)
        {
            _paintParent[i].transform.parent.gameObject.SetActive(true);
            for (int p = 0; p < _paintParent[i].transform.childCount; p++)
            {
                if (_paintParent[i].transform.GetChild(p).gameObject.activeSelf)
                {
                    _paintParent[i].transform.GetChild(p).GetComponent<RenderTexturePainter>().ShowScribbleComplete();
                }
            }
        }
        Utils.clearChild(_content);
        loadFinish();
    }

    private void loadFinish()
    {
        SetTimeout.add(0.3f, delegate ()
        {
            ShowNextButton(false);
            nextButton.onClick.RemoveAllListeners();
            SendFinishMessage();
        });
    }

    private void ShowNextButton(bool status)
    {
        nextButton.gameObject.SetActive(status);
        nextButton.enabled = status;
        nextButton.transform.localScale = Vector3.one;
    }

    private void frostingClickHandler(CakeMakeFrostingItem choose)
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose());
        // Picking a frosting restarts the progress readout.
        Singleton<GameModel>.Instance.Progress = 0;
        chooseIndex = int.Parse(choose.gameObject.name);
        // chooseIndex is set before assigning Click, and the setter then stores the previous
        // item's number in oldIndex. Tapping the same item twice leaves oldIndex equal to
        // chooseIndex.
        Click = choose;
        choose.transform.SetAsLastSibling();
        // The drag tool leaves its item and joins this step's transform, then tweens into a tilted
        // holding pose.
        choose._dragItem.transform.SetParent(transform);
        choose._dragItem.transform.DOLocalRotate(new Vector3(0, 0, -155), 0.6f);
        choose._dragItem.transform.DOLocalMove(new Vector3(297, -40, 0), 0.8f);
    }

    private void cakeFrostingInit()
    {
        for (int i = 0; i < 3; i++)
        {
            _cakePaintIndex.Add(-1);
        }
    }

    private void frostingDragHandler(bool status)
    {
        paintDrag = status;
    }

    private void dragTriggerHandler(bool status, string trigger)
    {
        if (status)
        {
            // Any trigger name other than the three listed sets areaIndex to -1, and nothing else
            // happens.
            if (trigger == "trigger_0")
            {
                areaIndex = 0;
            }
            else if (trigger == "trigger_1")
            {
                areaIndex = 1;
            }
            else if (trigger == "trigger_2")
            {
                areaIndex = 2;
            }
            else
            {
                areaIndex = -1;
            }
            if (areaIndex != -1)
            {
                // When oldIndex equals chooseIndex (the same item was tapped twice in a row), the
                // area only gets its painter selected, and no texture is loaded.
                if (oldIndex != chooseIndex)
                {
                    if (chooseIndex != _cakePaintIndex[areaIndex])//区域与所选奶油不同
                    {
                        // A new frosting in this area gets a fresh painter and checker. isLoading
                        // then stops Update from painting until the texture arrives. Example:
                        // chooseIndex 3 loads frostingPath + "3.png".
                        _paintCanvas = getRenderTexturePainter();
                        _checker = _paintCanvas.GetComponent<PaintCompleteChecker>();//选中区域
                        _cakePaintIndex[areaIndex] = chooseIndex;
                        Singleton<GameModel>.Instance.Progress = 0;
                        _paintCanvas.ResetCanvas();
                        _checker.Reset();
                        isLoading = true;
                        string path = frostingPath + chooseIndex + ".png";
                        // The texture goes to this area's painter, even if the drag has entered
                        // another area by the time it has loaded.
                        RenderTexturePainter painter = _paintCanvas;
                        PaintCompleteChecker checker = _checker;
                        ResManager.Instance.LoadTexture2DFromStreamingAsset(path, (Texture2D obj) =>
                        {
                            // Each finished load re-arms the one-time finish sound in
                            // judgeAllFinish.
                            playFinishSound = false;
                            painter.sourceTexture = obj;
                            checker.SetDataByTexture((Texture2D)painter.sourceTexture, painter.penTex, painter.brushScale, 10);
                            isLoading = false;
                            checker.transform.parent.gameObject.SetActive(true);
                            Singleton<GameModel>.Instance.Progress = 0;
                        });
                        // Called before the texture has loaded, because assigning the area's
                        // frosting number is enough for the all-areas check.
                        judgeAllFinish();
                    }
                    else
                    {
                        _paintCanvas = getRenderTexturePainter();
                        _checker = _paintCanvas.GetComponent<PaintCompleteChecker>();//选中区域

                    }
                }
                else
                {
                    _paintCanvas = getRenderTexturePainter();
                    _checker = _paintCanvas.GetComponent<PaintCompleteChecker>();//选中区域
                }
            }
        }
        else
        {
            // Leaving a trigger stops the pouring sound.
            PlayPaintSound(false);
        }
    }

    private RenderTexturePainter getRenderTexturePainter()
    {
        RenderTexturePainter tempPainter = null;
        // Activates only the child at position chooseIndex - 1 and hides its siblings. Example:
        // chooseIndex 3 shows child 2. If the area has fewer children than chooseIndex, every
        // child is hidden and null is returned.
        for (int i = 0; i < _paintParent[areaIndex].transform.childCount; i++)
        {
            if (i == chooseIndex - 1)
            {
                _paintParent[areaIndex].transform.GetChild(i).gameObject.SetActive(true);
                tempPainter = _paintParent[areaIndex].transform.GetChild(i).GetComponent<RenderTexturePainter>();
            }
            else
            {
                _paintParent[areaIndex].transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        return tempPainter;
    }

    void Update()
    {
        if (isLoading)
        {
            return;
        }
        if (_paintCanvas == null)
        {
            return;
        }
        // Painting needs all of these: a drag in progress, the tool over an area, the mouse held,
        // and a tool picked.
        if (paintDrag && areaIndex != -1)
        {
            if (Input.GetMouseButton(0))
            {
                if (Click != null)
                {
                    // The sound plays only on frames where the pointer moved since the last frame,
                    // so holding still silences it.
                    if (Input.mousePosition != lastPosition)
                    {
                        lastPosition = Input.mousePosition;
                        PlayPaintSound(true);
                    }
                    else
                    {
                        PlayPaintSound(false);
                    }
                    // Painter and checker both use the drag tool's world position converted to
                    // screen space, not the raw mouse position.
                    _paintCanvas.Drawing(Camera.main.WorldToScreenPoint(Click._dragItem.transform.position));
                    _checker.Drawing(Camera.main.WorldToScreenPoint(Click._dragItem.transform.position));
                    Singleton<GameModel>.Instance.Progress = _checker.Progress;
                    // Counts the area as done once coverage reaches 85%. Example: progress 0.86
                    // leaves 0.14, which is at most 0.15.
                    if ((1.0f - Singleton<GameModel>.Instance.Progress) <= 0.15f)
                    {
                        _paintCanvas.ShowScribbleComplete();
                        judgeAllFinish();
                    }
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                _paintCanvas.EndDraw();
                _checker.EndDraw();
                PlayPaintSound(false);
            }
        }
        // Stops the sound on any release, including releases outside an area or when not dragging.
        if (Input.GetMouseButtonUp(0))
        {
            PlayPaintSound(false);
        }
    }

    private void PlayPaintSound(bool status)
    {
        if (status)
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce, 1, true, false, true);
        }
        else
        {
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
        }
    }

    private void judgeAllFinish()
    {
        bool isAllFinish = true;
        // The flag is cleared first, so it is true only if this pass finds no area still at -1.
        enableClickNext = false;
        for (int i = 0; i < _cakePaintIndex.Count; i++)
        {
            if (_cakePaintIndex[i] == -1)
            {
                isAllFinish = false;
                break;
            }
        }
        if (isAllFinish)
        {
            enableClickNext = true;
            nextButton.gameObject.SetActive(true);
            // playFinishSound keeps the sound to once until the next texture load re-arms it.
            if (!playFinishSound)
            {
                playFinishSound = true;
                AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose());
            }
        }
    }
}
