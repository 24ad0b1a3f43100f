/*
 * Runs the cookie frosting and decoration step. Init picks the painter, coverage checker and
 * finished-frosting sprite for the chosen cookie form, and Begin raises the pen tray and spawns
 * twelve pens one by one. Picking a pen goes through the Click setter, which sends the previous
 * pen home and tracks pen numbers. When a drag starts, a pen that differs from the last one used
 * loads a new paint texture and resets progress. Update paints under the dragged pen and copies
 * checker coverage into GameModel.Progress. The first Next press finalises the frosting and opens
 * the decoration widget, and the second press sends the finish message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Frosting step: the player picks one of 12 pens, paints the cookie until at most 15% is left
/// uncovered, then picks one of 5 decorations; the second Next press ends the step.
/// </summary>
public class CookieMakeStep9 : BaseStep
{
    /// <summary>
    /// One painter per cookie form. Init indexes this list with ChooseForm - 1, so form 1 uses
    /// element 0 and the list needs an entry for every form value.
    /// </summary>
    [SerializeField] private List<RenderTexturePainter> _paints = new List<RenderTexturePainter>();
    /// <summary>
    /// Finished-frosting sprites, indexed the same way as _paints. One replaces the painter once
    /// the frosting counts as done.
    /// </summary>
    [SerializeField] private List<DynamicAsset> _paintFinishs = new List<DynamicAsset>();
    [SerializeField] private RectTransform _bg;
    [SerializeField] private Button _nextButton;
    /// <summary>
    /// The painter, checker and finish sprite picked by Init for the current form. Every later
    /// paint, coverage and completion call goes through these three.
    /// </summary>
    private RenderTexturePainter _paintCanvas;
    private PaintCompleteChecker _checker;
    private DynamicAsset _paintFinish;

    [SerializeField] private CookieMakeFrostingPen _frostingPenItem;
    [SerializeField] private RectTransform grid;
    [SerializeField] private RectTransform parent;
    [SerializeField] private DynamicAsset _cookie;
    [SerializeField] private RectTransform _cookiesParent;
    [SerializeField] private DynamicAsset _dec;
    [SerializeField] private GameObject _decEffect;
    [SerializeField] private Image _dragImage;

    /// <summary>
    /// Pens in spawn order, so pen 12 comes first. SetDragStatus and AllMove walk this list.
    /// </summary>
    private List<CookieMakeFrostingPen> foodList = new List<CookieMakeFrostingPen>();
    /// <summary>
    /// Lets Begin start the intro animation only once after each Init.
    /// </summary>
    private bool begin = false;
    /// <summary>
    /// oldIndex is the number of the pen whose texture is loaded or was last held, and chooseIndex
    /// is the pen held now. frostingPenNameRight compares them to decide whether a drag must load a
    /// new texture. A value of 0 means no pen.
    /// </summary>
    private int oldIndex;
    private int chooseIndex;
    /// <summary>
    /// Set from the CookieFrostingPenDrag message. Update paints only while this is true.
    /// </summary>
    private bool frostingPenDrag;

    private CookieMakeFrostingPen _click;
    /// <summary>
    /// Setter: a pen already held gives its number to oldIndex, and every pen plus the drag image
    /// stop taking drags until it has animated back. The new pen's number goes to chooseIndex, and
    /// null zeroes both values. For example, holding pen 3 and then picking pen 7 gives 3 and 7, so
    /// the next drag reloads. Picking pen 3 again gives 3 and 3, which keeps the painted canvas.
    /// </summary>
    private CookieMakeFrostingPen Click
    {
        get { return _click; }
        set
        {
            if (_click != null)
            {
                // Pen names are the numbers given in frostingPenAnimation, so this parse matches
                // the pen's index.
                oldIndex = int.Parse(_click.gameObject.name);
                SetDragStatus(false);
                _click.dragPositionBack(()=> {
                    SetDragStatus(true);
                });
            }

            _click = value;
            if (_click != null)
            {
                chooseIndex = int.Parse(_click.gameObject.name);
            }
            else
            {
                chooseIndex = 0;
                oldIndex = 0;
            }
        }
    }

    /// <summary>
    /// Turns raycasts on the drag image and every spawned pen on or off together.
    /// </summary>
    public void SetDragStatus(bool status)
    {
        _dragImage.raycastTarget = status;
        for (int i = 0; i < foodList.Count; i++)
        {
            foodList[i].SetDragStatus(status);
        }
    }

    /// <summary>
    /// Resets the step for a fresh run. The tray is lowered to y -703, Next is hidden, the cookie
    /// sprite path is built from ChooseForm and the lower-cased ChooseFood, and the form's painter
    /// is activated at the local origin.
    /// </summary>
    public override void Init()
    {
        base.Init();
        _dragImage.raycastTarget = false;
        _bg.transform.SetAsLastSibling();
        ShowNextButton(false);
        // The pen tray's grandparent container. beginAnimation raises it to y -303, and the first
        // Next press lowers it back to -703.
        parent.transform.parent.parent.localPosition = new Vector3(0, -703, 0);
        _nextButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-56, -53, 0);
        // Clearing listeners first means a repeated Init still attaches the click handler only
        // once.
        _nextButton.onClick.RemoveAllListeners();
        _nextButton.onClick.AddListener(nextButtonClickHandler);
        _cookie.url = "CCATS1073/UI/cookie/9/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/" + Singleton<GameModel>.Instance.ChooseFood.ToString().ToLower() + ".png";
        _cookie.onInited.AddListener(() =>
        {
            _cookie.GetComponent<Image>().SetNativeSize();
        });
        _cookie.LoadSprite();
        _paints[(int)Singleton<GameModel>.Instance.ChooseForm - 1].gameObject.SetActive(true);

        _paintCanvas = _paints[(int)Singleton<GameModel>.Instance.ChooseForm - 1];

        _paintFinish = _paintFinishs[(int)Singleton<GameModel>.Instance.ChooseForm - 1];


        _paintFinish.gameObject.SetActive(false);
        _paintCanvas.transform.localPosition = Vector3.zero;
        // The checker must sit on the same GameObject as the chosen painter.
        _checker = _paintCanvas.GetComponent<PaintCompleteChecker>();

        begin = false; ShowNextButton(false);
    }

    public override void Begin()
    {
        base.Begin();
        if (begin == false)
        {
            begin = true;
            beginAnimation();
        }
    }

    /// <summary>
    /// The message listeners follow enable and disable, so drag messages reach the step only while
    /// it is active.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Messenger.AddListener<bool>("CookieFrostingPenDrag", frostingPenDragStatus);
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Messenger.RemoveListener<bool>("CookieFrostingPenDrag", frostingPenDragStatus);
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    private void beginAnimation()
    {
        parent.transform.parent.parent.DOLocalMove(new Vector3(0, -303, 0), 1);
        _cookiesParent.gameObject.SetActive(true);

        frostingPenAnimation();
    }

    /// <summary>
    /// True when the held pen is the one whose texture is already on the canvas.
    /// </summary>
    private bool frostingPenNameRight { get { return oldIndex == chooseIndex; } }

    /// <summary>
    /// True while a new pen texture loads. Update does nothing until the load callback clears it.
    /// </summary>
    private bool isloading = false;

    /// <summary>
    /// Called when a pen drag starts or ends. On start it loops the smear sound, and if the pen
    /// changed it zeroes Progress, hides Next and loads that pen's texture. The load callback
    /// resets and initialises the painter, then gives the checker the same texture, pen and brush
    /// scale, so coverage follows the strokes actually drawn.
    /// </summary>
    private void frostingPenDragStatus(bool status)
    {
        frostingPenDrag = status;
        if (frostingPenDrag)
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_SmearCream,1,true,false,true);
            if (!frostingPenNameRight)
            {
                Singleton<GameModel>.Instance.Progress = 0;
                oldIndex = chooseIndex;
                ShowNextButton(false);

                isloading = true;
                // The path holds the form and pen number, so form 2 with pen 7 loads
                // ".../cookiesDraw/2/7.png".
                string url = "CCATS1073/UI/cookie/cookiesDraw/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/" + chooseIndex + ".png";
                ResManager.Instance.LoadTexture2DFromStreamingAsset(url, obj => {
                    _paintCanvas.gameObject.SetActive(true);
                    isloading = false;
                    _paintCanvas.sourceTexture = obj;
                    _paintCanvas.ResetCanvas();
                    _paintCanvas.Init();
                    _checker.SetDataByTexture((Texture2D)_paintCanvas.sourceTexture, _paintCanvas.penTex, _paintCanvas.brushScale, 10);
                    _checker.Reset();
                }, true, false, null, true);
                // The finish sprite loads from the same path as the painter's source, so the
                // completed image matches the chosen pen.
                _paintFinish.url = url;
                _paintFinish.LoadSprite();
                _paintFinish.gameObject.SetActive(false);
            }
        }
        else
        {
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SmearCream);
            // Release restores the pen's idle sprite. Reaching 85% mid-drag has already cleared
            // Click (Update) and sent the pen home, so then there is no pen to restore.
            if (Click != null)
            {
                Click._dragItem.url = "CCATS1073/UI/cookie/9/pen1/" + "frostiong_pen" + chooseIndex + ".png";
                Click._dragItem.LoadSprite();
            }
            // Coverage of at least 85% counts as done. For example, Progress 0.9 leaves 0.1
            // uncovered, which is no more than 0.15, so the frosting completes on release.
            if (1-Singleton<GameModel>.Instance.Progress <= 0.15f)
            {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SmearCream);
                ShowNextButton(true);
                _paintCanvas.ShowScribbleComplete();
                _paintFinish.gameObject.SetActive(true);
                _paintCanvas.gameObject.SetActive(false);
                showEffect();
            }
        }
    }

    /// <summary>
    /// Switches the effect object off and on to restart it, plays its particles, and hides it after
    /// 2 s. The check skips the hide if the step was destroyed in the meantime.
    /// </summary>
    private void showEffect()
    {
        _decEffect.gameObject.SetActive(false);
        _decEffect.gameObject.SetActive(true);
        _decEffect.gameObject.GetComponent<Particle2DSystem>().Play();
        SetTimeout.add(2f, () => {
            if (this != null&&this.gameObject != null)
            {
                _decEffect.gameObject.SetActive(false);
            }
        });
    }

    private void dragTriggerHandler(bool status, string trigger)
    {
    }

    /// <summary>
    /// Picking a pen moves its drag item under the step's own transform, so it is no longer laid
    /// out with the tray. The item is scaled to 1 and slid to (302, 0).
    /// </summary>
    private void frostingPenClickHandler(CookieMakeFrostingPen choose)
    {

        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(),1,0.8f,true);
        chooseIndex = int.Parse(choose.gameObject.name);
        Click = choose;

        _cookie.gameObject.SetActive(true);
        choose.transform.SetAsLastSibling();
        choose._dragItem.transform.SetParent(transform);
        choose._dragItem.transform.DOScale(1, 0.5f);
        choose._dragItem.transform.DOLocalMove(new Vector3(302, 0, 0), 0.8f);
    }

    /// <summary>
    /// Counts pens down from 12 to 1. The first Next press later reuses it for decorations from 5
    /// down.
    /// </summary>
    private int index = 12;
    /// <summary>
    /// Each call spawns pen number index at sibling 1 and shifts the earlier pens right. Pen 12
    /// starts the next call when its slide tween finishes, and each later pen schedules the next
    /// 0.25 s on. After pen 1 a voice prompt plays, and 0.45 s later all pens move into the grid
    /// and the drag image takes raycasts.
    /// </summary>
    private void frostingPenAnimation()
    {

        if (index > 0)
        {
            var foodItem = Utils.AddChild<CookieMakeFrostingPen>(_frostingPenItem.gameObject, parent);
            foodItem.gameObject.SetActive(true);
            foodItem.name = index.ToString();
            AllMove();
            foodList.Add(foodItem);
            foodItem.transform.SetSiblingIndex(1);
            foodItem.InitData(index, frostingPenClickHandler);
            foodItem.transform.DOLocalMove(new Vector3(-275, -273, 0), 0.3f).OnComplete(() => {
                if (index == 12)
                {
                    index--;
                    frostingPenAnimation();
                }
            });

            if (index != 12)
            {
                SetTimeout.add(0.25f, () => {
                    index--;
                    if (index > 0)
                    {
                        frostingPenAnimation();
                    }
                    else
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Frost_the_cookies_some_sweetness,1,0,true);

                        SetTimeout.add(0.45f, () => {
                            // Walking backwards reparents pen 1 first, so the grid's children end
                            // up ordered pen 1 through pen 12.
                            for (int i = foodList.Count - 1; i >= 0; i--)
                            {
                                foodList[i].GetComponent<RectTransform>().SetParent(grid.transform);
                                foodList[i].SetBackPosition();
                            }
                            _dragImage.raycastTarget = true;
                        }, true);
                    }
                }, true);
            }
        }
    }

    /// <summary>
    /// Places the existing pens 60 units apart to the right of -275, with the oldest farthest out.
    /// With three pens present, pen 12 goes to -95, pen 11 to -155 and pen 10 to -215, and the new
    /// pen lands at -275.
    /// </summary>
    private void AllMove()
    {
        for (int i = 0; i < foodList.Count; i++)
        {
            Vector3 currentPos = new Vector3(-275 + (foodList.Count - i) * 60, -273, 0);
            foodList[i].transform.DOLocalMove(currentPos, 0.5f);
        }
    }

    /// <summary>
    /// While a pen is dragged and the mouse is held, both the painter and the checker draw at the
    /// pen's screen position. Reaching 85% completes the frosting, and clearing Click sends the pen
    /// home, which stops further drawing. Mouse-up ends the current stroke on both.
    /// </summary>
    private void Update()
    {
        if (isloading) { return; }
        if (frostingPenDrag)
        {
                if (Input.GetMouseButton(0) && Click != null)
                {
                    _paintCanvas.Drawing(Camera.main.WorldToScreenPoint(Click._dragItem.transform.position));
                _checker.Drawing(Camera.main.WorldToScreenPoint(Click._dragItem.transform.position));
                Singleton<GameModel>.Instance.Progress = _checker.Progress;
                if (1-Singleton<GameModel>.Instance.Progress <= 0.15f)
                    {
                        ShowNextButton(true);
                        Click = null;
                        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SmearCream);
                        _paintFinish.gameObject.SetActive(true);
                        _paintCanvas.gameObject.SetActive(false);
                        showEffect();
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    _paintCanvas.EndDraw();
                    _checker.EndDraw();
                }
        }
    }

    /// <summary>
    /// Mirrors Next's visibility. The click handler ignores presses while this is false.
    /// </summary>
    private bool enableNext;
    private void ShowNextButton(bool status)
    {
        enableNext = status;
        _nextButton.gameObject.SetActive(status);
        // Re-enables the button that the click handler disabled, and resets its scale.
        _nextButton.enabled = true;
        _nextButton.transform.localScale = Vector3.one;
    }

    private int nextClickNumber = 0;
    /// <summary>
    /// The click sound plays even for ignored presses. The first press finalises the frosting, with
    /// the effect only when coverage is reached, then lowers the tray. When the tween ends it
    /// clears the pens, opens DecWidget with foodChooseCallBack, starts the decoration feed and
    /// counts the press. The second press closes the widget and finishes the step after 0.5 s.
    /// </summary>
    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton,1,0,true);
        if (!enableNext) { return; }
        _nextButton.enabled = false;
        if (nextClickNumber == 0)
        {
            ShowNextButton(false);
            Click = null;
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SmearCream);
            _paintCanvas.ShowScribbleComplete();
            _paintFinish.gameObject.SetActive(true);
            _paintCanvas.gameObject.SetActive(false);
            if (1-Singleton<GameModel>.Instance.Progress <= 0.15f)
            {
            showEffect();
            }
            parent.transform.parent.parent.DOLocalMove(new Vector3(0, -703, 0), 0.8f).OnComplete(() => {

                Utils.clearChild(grid);
                // index now counts decorations from 5 down to 1; decAnimation uses it before it
                // counts down.
                index = 5;

                Singleton<LockModel>.Instance.LockedID = "CookieMakeView_Step10_";
                _decWidget= WidgetManager.OpenWidget<DecWidget>();
                _decWidget.clickCall = foodChooseCallBack;
                _decUrl = "CCATS1073/UI/cookie/9/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/dec_icon/dec";
                decAnimation();
                nextClickNumber++;
            });
        }
        else if (nextClickNumber == 1)
        {

            // Counted at once, so a decoration picked in the next 0.5 s, which shows Next again,
            // cannot end the step a second time.
            nextClickNumber++;
            SetTimeout.add(0.5f, () => {
                _decEffect.gameObject.SetActive(false);
                ShowNextButton(false);
                _decWidget.Close(true);
                _nextButton.gameObject.SetActive(false);
                my();
            });
        }
    }

    private DecWidget _decWidget;

    private string _decUrl;
    private void decAnimation()
    {
        // For example, index 5 gives "<_decUrl>5.png", the prefix being set from ChooseForm before
        // decAnimation starts.
        string url = _decUrl+ index.ToString()+".png";
        // Decoration 4 waits for its widget callback; the others follow every 0.2 s.
        if (index == 4)
        {
            _decWidget.InitClickData(url, index, () => { index--; if (index > 0) { decAnimation(); } });
        }
        else
        {
            _decWidget.InitClickData(url, index, null);
            SetTimeout.add(0.2f, () => {
                index--;
                if (index > 0)
                {
                    decAnimation();
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Which_lace_is_the_best,1,0,true);
                }
            });
        }
    }


    /// <summary>
    /// Loads the chosen decoration from the form and the item's numeric name. The one-shot onInited
    /// listener removes itself, sizes the image and only then shows Next, so Next waits for the
    /// sprite. The effect restarts for each choice.
    /// </summary>
    private void foodChooseCallBack(DecFoodItem choose)
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_MagicEffect,1,0,true);
        _decEffect.gameObject.SetActive(false);
        _dec.url = "CCATS1073/UI/cookie/9/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/dec" + int.Parse(choose.name) + ".png";
        _dec.onInited.AddListener(() => {
            _dec.onInited.RemoveAllListeners();
            _dec.GetComponent<Image>().SetNativeSize();
            ShowNextButton(true);
        });
        _dec.LoadSprite();
        _dec.gameObject.SetActive(true);
        _decEffect.gameObject.SetActive(true);

        _decEffect.GetComponent<Particle2DSystem>().Play();
    }

    /// <summary>
    /// Ends the step through BaseStep's finish message.
    /// </summary>
    private void my()
    {
        SendFinishMessage();
    }
}
