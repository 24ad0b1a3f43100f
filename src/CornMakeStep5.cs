/*
 * Runs the corn-topping step: it slides the desk and the chosen corn into place, then guides the
 * player through five toppings one at a time. Mayo is painted with a dragged brush whose coverage
 * is measured by a PaintCompleteChecker. Pepper, cheese and caraway are bowls dragged onto a plate
 * and shaken over the corn. Lemon is squeezed by a button press. Each finish path sets its flag in
 * _finishMaterial and calls showNext, which brings in the next unfinished topping or, once all are
 * set, ends the step. Drops arrive through the "UguiDragTriggers" message, and currentMaterial
 * decides which bowl reacts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CornMakeStep5 : BaseStep
{
    [SerializeField] private RectTransform _desk;
    [SerializeField] private RectTransform _shelf;
    [SerializeField] private RectTransform _maize;
    /// <summary>
    /// Its sprite URL is built in Begin from the model's corn choice.
    /// </summary>
    [SerializeField] private DynamicAsset _maizeIcon;
    [SerializeField] private RectTransform _materials;

    [SerializeField] private UGUIDrag _brush;
    /// <summary>
    /// The mayo layer the brush paints into; the same texture also feeds _checker so measured
    /// coverage matches what is drawn.
    /// </summary>
    [SerializeField, Tooltip("涂抹")] private RenderTexturePainter _paintCanvas;
    /// <summary>
    /// Exists only while the brush is being dragged: it is added on drag begin with overrideSorting
    /// and sortingOrder 2 so the brush draws above its siblings, and it is destroyed on release.
    /// </summary>
    private Canvas _canvas;
    /// <summary>
    /// Assigned inside the mayo texture load callback in myyoInit, from the painter's own
    /// GameObject.
    /// </summary>
    private PaintCompleteChecker _checker;

    [SerializeField] private RectTransform _bowlMeyo;
    [SerializeField] private GameObject _maizeMeyo;

    [SerializeField, Tooltip("辣椒粉")] private RectTransform _bowlPepper;
    [SerializeField] private GameObject _pepperEffect;
    [SerializeField] private GameObject _maizePepper;
    [SerializeField] private ImageFillAnimation _pepper;
    [SerializeField] private UGUIDrag _pepperDrag;

    [SerializeField, Tooltip("干奶酪")] private RectTransform _bowelCheese;
    [SerializeField] private UGUIDrag _cheeseDrag;
    [SerializeField] private GameObject _maizeCheese;
    [SerializeField] private GameObject _cheeseEffct;
    [SerializeField] private ImageFillAnimation _cheese;

    [SerializeField, Tooltip("香菜")] private RectTransform _bowelCaraway;
    [SerializeField] private UGUIDrag _carawayDrag;
    [SerializeField] private ImageFillAnimation _caraway;
    [SerializeField] private GameObject _carawayEffect;
    [SerializeField] private GameObject _maizeCaraway;

    [SerializeField, Tooltip("柠檬")] private RectTransform _lemon;
    [SerializeField] private Button _lemonButton;
    [SerializeField] private FrameAnimation _lemonAnimation;
    [SerializeField] private RectTransform _lemonDrop;
    [SerializeField] private RectTransform _maizeLemon;

    [SerializeField] private GameObject _triggerPlate;
    [SerializeField] private Button _nextButton;

    /// <summary>
    /// Set by each bowl's drag-begin handler and read by dragTriggerHandler; while it is empty a
    /// trigger message matches no branch and does nothing.
    /// </summary>
    private string currentMaterial = string.Empty;

    /// <summary>
    /// One flag per topping, keyed by the same strings used in showNext and dragTriggerHandler; a
    /// topping counts as done once its flag is true.
    /// </summary>
    [SerializeField] private Dictionary<string, bool> _finishMaterial = new Dictionary<string, bool>();
    /// <summary>
    /// Reset in myyoInit and cleared on the first brush release that leaves the mayo below the
    /// completion threshold.
    /// </summary>
    private bool firstEndDrag = true;
    /// <summary>
    /// Shared shake path for the caraway, cheese and pepper bowls: ten points at y 155 swinging x
    /// through 240, 90, -34 and back, so a bowl wobbles side to side over the corn for 1.5 seconds.
    /// </summary>
    private Vector3[] movePath = new Vector3[] {
        new Vector3(240f,155f,0),
        new Vector3(90f,155f,0),
        new Vector3(-34f,155f,0),
        new Vector3(90f,155f,0),
        new Vector3(240f,155f,0),
        new Vector3(90f,155f,0),
        new Vector3(-34f,155f,0),
        new Vector3(90f,155f,0),
        new Vector3(240f,155f,0),
        new Vector3(90f,155f,0)
    };

    /// <summary>
    /// Resets progress, wires the next button and parks every tool at its start position before
    /// Begin runs any animation.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Clearing first keeps the Add calls below from throwing on keys that already exist.
        _finishMaterial.Clear();
        _finishMaterial.Add("meyo", false);
        _finishMaterial.Add("caraway", false);
        _finishMaterial.Add("cheese", false);
        _finishMaterial.Add("pepper", false);
        _finishMaterial.Add("lemon", false);

        // Removing old listeners leaves exactly one click handler on the button.
        _nextButton.onClick.RemoveAllListeners();
        _nextButton.onClick.AddListener(nextButtonClicKHandler);
        _nextButton.gameObject.SetActive(false);

        // The Init methods subscribe with += and AddListener, so each is meant to run once per
        // instance; calling them again would stack handlers.
        myyoInit();
        pepperInit();
        carawayInit();
        cheeseInit();
        lemonInit();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // The subscription lives only while the step is enabled and is removed in OnDisable, so a
        // disabled step ignores drops.
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    public override void Begin()
    {
        base.Begin();
        // The file name is the model's MaizeChoose value followed by "_1.png"; a choice value c
        // loads ".../2-3/c_1.png".
        _maizeIcon.url = "CCATS1073/UI/corn/2-3/"+ Singleton<CornMakeModel>.Instance.MaizeChoose + "_1.png";
        _maizeIcon.LoadSprite();
        beginAnimation();
    }

    /// <summary>
    /// Runs two tweens at once: the desk slides to the origin in 0.8 s and then reveals the shelf
    /// and materials, while the corn follows a 1 s curved path ending at (-2, -125). Mayo is always
    /// brought in first from here, not through showNext.
    /// </summary>
    private void beginAnimation()
    {
        _desk.transform.DOLocalMove(new Vector3(0,0,0), 0.8f).OnComplete(()=> {
            _shelf.gameObject.SetActive(true);
            _materials.gameObject.SetActive(true);
        });
        Vector3[] path = new Vector3[] { new Vector3(-737f, -125f, 0f),  new Vector3(-737f, -125f, 0f), new Vector3(-610f, 120, 0f), new Vector3(-274, 328f, 0f),new Vector3(43f, 165f, 0f),new Vector3(-2f, -125f, 0f) };
        _maize.transform.DOLocalPath(path, 1f, PathType.CatmullRom, PathMode.TopDown2D,10).OnComplete(()=> {
            myyoExterAnimation();
        });
    }

    private void myyoInit()
    {
        firstEndDrag = true;
        _bowlMeyo.transform.localPosition = new Vector3(-633f,270,0);
        // Loads asynchronously; the painter and checker are configured only when the texture
        // arrives, with the checker sized from the same texture, pen and brush scale as the
        // painter.
        ResManager.Instance.LoadTexture2DFromStreamingAsset("CCATS1073/UI/corn/corn_meyo.png", (Texture2D obj) =>
        {
            _paintCanvas.sourceTexture = obj;
            _checker = _paintCanvas.GetComponent<PaintCompleteChecker>();
            _paintCanvas.ResetCanvas();
            _paintCanvas.Init();
            _checker.SetDataByTexture((Texture2D)_paintCanvas.sourceTexture, _paintCanvas.penTex, _paintCanvas.brushScale, 10);
            _checker.Reset();
            
        },true);
        // Drag start lifts the brush above other UI, hides the hint finger and starts the looping
        // pour sound.
        _brush.OnBeginDragAction += (UGUIDrag G,PointerEventData B)=> {
            if(_canvas == null)
            {
                _canvas = _brush.gameObject.AddComponent<Canvas>();
                _canvas.overrideSorting = true;
                _canvas.sortingOrder = 2;

            }
            FingerView.Instance.Hide();
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce,1,true,false,true);
        };
        _brush.OnEndDragAction += (UGUIDrag G, PointerEventData B) => {
            if (_canvas != null) {
                UnityEngine.GameObject.Destroy(_canvas);
                _canvas = null;
                // Progress is the covered fraction, so the mayo completes at 80% or more: with
                // Progress 0.85, 1 - 0.85 = 0.15 <= 0.2 finishes; with 0.7, 0.3 > 0.2 does not.
                if(1- _checker.Progress <= 0.2f)
                {
                    _paintCanvas.ShowScribbleComplete();
                    finishMeyo();
                }
                else
                {
                    if (firstEndDrag)
                    {
                        firstEndDrag = false;
                    }
                }
            }
            // Runs on every release, including ones that do not finish, so the pour sound never
            // outlives the drag.
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
        };
    }
    /// <summary>
    /// Slides the mayo bowl from x -633 to 17, then shows a finger hint from the brush to the plate
    /// and re-enables the next button. The button object itself stays inactive until Update sees
    /// enough coverage.
    /// </summary>
    private void myyoExterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f,0,true);
        _bowlMeyo.transform.DOLocalMove(new Vector3(17f, 270, 0), 1f).OnComplete(()=> {
            FingerView.Instance.ShowFingerMove(_brush.transform.position, _triggerPlate.transform.position, 5, 1);
            _nextButton.enabled = true;
            _nextButton.GetComponent<Image>().raycastTarget = true;
        });
    }

    private void myyoExitAnimation()
    {
        _bowlMeyo.transform.DOLocalMove(new Vector3(-633, 270, 0), 1f);
    }

    /// <summary>
    /// Paints only while the brush is dragged and the mouse button is held; painter and checker
    /// receive the same point each frame so their coverage stays in step.
    /// </summary>
    private void Update()
    {
        if (_brush.isDragging)
        {
            if (Input.GetMouseButton(0))
            {
                // The point is the brush's screen position moved 140 pixels down, so paint lands
                // below the brush rather than at its pivot.
                _paintCanvas.Drawing(Camera.main.WorldToScreenPoint(_brush.transform.position) - new Vector3(0,140,0));
                _checker.Drawing(Camera.main.WorldToScreenPoint(_brush.transform.position) - new Vector3(0, 140, 0));
                Debug.LogWarning("_checker.Progress = "+ _checker.Progress);
                // Uses the same 80% threshold as the drag-end check, but here it only reveals the
                // next button, letting the player finish early by clicking.
                if (1- _checker.Progress <= 0.2f)
                {
                    _nextButton.gameObject.SetActive(true);
                }
            }
            // Closes the stroke in both painter and checker when the button is released.
            if (Input.GetMouseButtonUp(0))
            {
                _paintCanvas.EndDraw();
                _checker.EndDraw();
            }
        }
    }
    /// <summary>
    /// The manual finish path; it ends the mayo the same way as reaching the threshold on a brush
    /// release.
    /// </summary>
    private void nextButtonClicKHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1f,0,true);
        FingerView.Instance.Hide();
        finishMeyo();
    }
    private void finishMeyo()
    {
        _nextButton.enabled = false;
        _brush.enabled = false;
        // The delay lets the current brush stroke and the audio settle before the brush is hidden
        // and the next topping is brought in. Once the button and the brush are disabled, a second
        // click or brush release can't schedule this twice.
        SetTimeout.add(0.5f, new CallBack(()=> {
            _nextButton.gameObject.SetActive(false);
            _brush.gameObject.SetActive(false);
            _paintCanvas.ShowScribbleComplete();
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_GoodJob, 1f,0,true);
            myyoExitAnimation();
            // The flag is set before showNext so that scan skips mayo and brings in the next
            // topping.
            _finishMaterial["meyo"] = true;
            showNext();
        }),true);
    }

    private void carawayInit()
    {
        _carawayDrag.OnBeginDragAction += carawayDragBegin;
        _bowelCaraway.transform.localPosition = new Vector3(606,220,0);
    }
    /// <summary>
    /// Drag is disabled during the 1 s slide from x 606 to -9 so the bowl can't be picked up
    /// mid-move; it is enabled again on arrival along with the hint finger.
    /// </summary>
    private void carawayEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f,0,true);
        _carawayDrag.enabled = false;
        _bowelCaraway.transform.DOLocalMove(new Vector3(-9f, 220, 0), 1f).OnComplete(()=> {
            _carawayDrag.enabled = true;
            FingerView.Instance.ShowFingerMove(_bowelCaraway.position, _triggerPlate.transform.position, 5, 1);
        });
    }

    private void carawayExitAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Know_what_I_want, 1f,0,true);
        // Slides the bowl back to its parked position at x 606.
        _bowelCaraway.transform.DOLocalMove(new Vector3(606,220,0), 1f);
    }


    /// <summary>
    /// Records which bowl is being dragged so the next trigger message is routed to the caraway
    /// branch.
    /// </summary>
    private void carawayDragBegin(UGUIDrag g, PointerEventData b)
    {
        currentMaterial = "caraway";
        FingerView.Instance.Hide();
    }

    private void cheeseInit()
    {
        _bowelCheese.transform.localPosition = new Vector3(606, 220, 0);
        // The cheese drag stays disabled until cheeseEnterAnimation finishes its slide.
        _cheeseDrag.enabled = false;
        _cheeseDrag.OnBeginDragAction += cheeseDragBegin;
    }

    /// <summary>
    /// Slides the cheese bowl from x 606 to -14, then enables its drag and shows the hint finger
    /// toward the plate.
    /// </summary>
    private void cheeseEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f,0,true);
        _bowelCheese.transform.DOLocalMove(new Vector3(-14f, 220, 0), 1f).OnComplete(()=> {
            _cheeseDrag.enabled = true;
            FingerView.Instance.ShowFingerMove(_bowelCheese.position, _triggerPlate.transform.position, 5, 1);
        });
    }
    private void cheeseExitAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Uh_huh, 1f,0,true);
        _bowelCheese.transform.DOLocalMove(new Vector3(606, 220, 0), 1f);
    }

    private void cheeseDragBegin(UGUIDrag g, PointerEventData b)
    {
        currentMaterial = "cheese";
        FingerView.Instance.Hide();
    }

    private void pepperInit()
    {
        // The pepper bowl parks on the left at x -606 while caraway and cheese park on the right
        // at 606.
        _bowlPepper.transform.localPosition = new Vector3(-606, 220, 0);
        _pepperDrag.OnBeginDragAction += pepperDragBegin;
    }

    private void pepperEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f,0,true);
        _pepperDrag.enabled = false;
        // Slides from x -108 in from the left; drag stays off until the bowl arrives.
        _bowlPepper.transform.DOLocalMove(new Vector3(-108f, 220, 0), 1f).OnComplete(()=> {
            _pepperDrag.enabled = true;
            FingerView.Instance.ShowFingerMove(_bowlPepper.position, _triggerPlate.transform.position, 5, 1);
        });
    }
    private void pepperExitAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_AhHa, 1f,0,true);
        _bowlPepper.transform.DOLocalMove(new Vector3(-606, 220, 0), 1f);
    }

    private void pepperDragBegin(UGUIDrag g, PointerEventData b)
    {
        currentMaterial = "pepper";
        FingerView.Instance.Hide();
    }

    private void lemonInit()
    {
        // The lemon button stays disabled until lemonEnterAnimation finishes, so it can't be
        // pressed while off-screen.
        _lemonButton.enabled = false;
        _lemonButton.onClick.AddListener(lemonButtonClickHandler);
    }

    private void lemonEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f,0,true);
        // Enables the button and shows a tap hint at it once the lemon reaches (283, 49).
        _lemon.transform.DOLocalMove( new Vector3(283f, 49f, 0f), 1f).OnComplete(()=> {
            _lemonButton.enabled = true;
            FingerView.Instance.ShowFinger(_lemonButton.transform.position, 0);
        });
    }

    private void lemonExitAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Fabulous, 1f, 0, true);
        _lemon.transform.DOLocalMove(new Vector3(531f, -149, 0), 1f);
    }

    private void lemonButtonClickHandler()
    {
        // Disabling the button right away keeps a second click from restarting the squeeze.
        _lemonButton.enabled = false;
        FingerView.Instance.Hide();
        Vector3[] path = new Vector3[] { new Vector3(313f, 25f, 0f), new Vector3(272f, 102, 0f), new Vector3(202, 165, 0f), new Vector3(84f, 200f, 0f) };
        // The 140 degree tilt (0.6 s) runs alongside the 1 s path, so the lemon is fully turned
        // before it reaches the corn at (84, 200).
        _lemon.transform.DOLocalRotate(new Vector3(0,0,140), 0.6f);
        _lemon.transform.DOLocalPath(path, 1f, PathType.CatmullRom, PathMode.TopDown2D, 10).OnComplete(() => {
            _lemon.gameObject.SetActive(false);
            _lemonAnimation.gameObject.SetActive(true);
            // Registers frameEvent on frames 1 through 4 (i < 5), so each pass through those
            // frames spawns drops.
            for (int i = 1; i < 5; i++)
            {
                _lemonAnimation.AddActionAtFrame(i, frameEvent);
            }
            _lemonAnimation.Play();
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_WaterDrop,1,true,false,true);
            Vector3[] path2 = new Vector3[] {new Vector3(129f, 205f, 0f), new Vector3(-210, 205f, 0f), new Vector3(12, 205f, 0f),new Vector3(205, 205f, 0f),new Vector3(12,205f,0), new Vector3(-210, 205f, 0f), new Vector3(129, 205f, 0f), new Vector3(-210, 205f, 0f), new Vector3(12, 205f, 0f), new Vector3(205, 205f, 0f) };
            // The squeezing lemon sweeps x between -210 and 205 at y 205 for 7 seconds; only when
            // the sweep ends is the lemon flagged and the next topping requested.
            _lemonAnimation.transform.DOLocalPath(path2, 7, PathType.CatmullRom, PathMode.TopDown2D, 10).OnComplete(()=> {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_WaterDrop);
                _lemonAnimation.Stop();
                _lemonAnimation.gameObject.SetActive(false);
                _finishMaterial["lemon"] = true;
                lemonExitAnimation();
                showNext();
            });
            _maizeLemon.gameObject.SetActive(true);
            // Moving the overlay to the last sibling makes it render above earlier topping layers
            // in the UI.
            _maizeLemon.SetAsLastSibling();
        });

    }


    /// <summary>
    /// Reacts only when status is true. The trigger name is not checked, so the branch depends only
    /// on currentMaterial.
    /// </summary>
    private void dragTriggerHandler(bool status, string trigger)
    {
        if (status)
        {
            
            // Each branch follows the same sequence: disable that bowl's drag, tilt it 60 degrees,
            // move it over the corn, then shake it along movePath with looping sound, its effect
            // and corn overlay shown. When shaking ends, it stops the sound, hides the effect,
            // rotates back, exits, sets the flag and calls showNext.
            if(currentMaterial == "caraway")
            {
                _carawayDrag.enabled = false;
                _bowelCaraway.DOLocalRotate(new Vector3(0, 0,60),0.6f);
                _bowelCaraway.DOLocalMove(new Vector3(90f, 155, 0), 0.8f).OnComplete(() => {
                    AudioManager.Instance.PlayMusic(SoundConfig.Sound_ShakeSprinkles, 1f,true, false, true);
                    _bowelCaraway.DOLocalPath(movePath, 1.5f, PathType.CatmullRom, PathMode.TopDown2D, 10).OnComplete(()=> {
                        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_ShakeSprinkles);
                        _carawayEffect.gameObject.SetActive(false);
                        _bowelCaraway.DOLocalRotate(Vector3.zero, 0.6f);
                        // Puts the bowl back under _materials before its exit slide.
                        _bowelCaraway.SetParent(_materials);
                        carawayExitAnimation();
                        _finishMaterial["caraway"] = true;
                        showNext();
                    });
                    _carawayEffect.SetActive(true);
                    _maizeCaraway.gameObject.SetActive(true);
                    _maizeCaraway.transform.SetAsLastSibling();
                    _caraway.Play();
                });
                
            }
            else if(currentMaterial == "cheese")
            {
                _cheeseDrag.enabled = false;
                _bowelCheese.DOLocalRotate(new Vector3(0, 0, 60), 0.6f);
                _bowelCheese.transform.DOLocalMove(new Vector3(90f, 155, 0), 0.8f).OnComplete(() => {
                    AudioManager.Instance.PlayMusic(SoundConfig.Sound_ShakeSprinkles,1f,true, false, true);
                    _bowelCheese.transform.DOLocalPath(movePath, 1.5f, PathType.CatmullRom, PathMode.TopDown2D, 10).OnComplete(() => {
                        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_ShakeSprinkles);
                        _cheeseEffct.SetActive(false);
                        _bowelCheese.DOLocalRotate(Vector3.zero, 0.6f);
                        cheeseExitAnimation();
                        _finishMaterial["cheese"] = true;
                        showNext();
                    });
                    _cheeseEffct.SetActive(true);
                    _maizeCheese.transform.SetAsLastSibling();
                    _maizeCheese.gameObject.SetActive(true);
                    _cheese.Play();
                });
                
            }
            else if (currentMaterial == "pepper")
            {
                _pepperDrag.enabled = false;
                _bowlPepper.transform.DOLocalRotate(new Vector3(0, 0, 60), 0.6f);
                // Pepper stops at x 150 rather than 90 before shaking.
                _bowlPepper.transform.DOLocalMove(new Vector3(150f, 155, 0), 0.8f).OnComplete(() => {
                    AudioManager.Instance.PlayMusic(SoundConfig.Sound_ShakeSprinkles, 1f,true, false, true);
                    _bowlPepper.transform.DOLocalPath(movePath, 1.5f, PathType.CatmullRom, PathMode.TopDown2D, 10).OnComplete(() => {
                        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_ShakeSprinkles);
                        _pepperEffect.SetActive(false);
                        _bowlPepper.transform.DOLocalRotate(Vector3.zero, 0.6f);
                        pepperExitAnimation();
                        _finishMaterial["pepper"] = true;
                        showNext();
                    });
                    _pepperEffect.SetActive(true);
                    _maizePepper.gameObject.SetActive(true);
                    _maizePepper.transform.SetAsLastSibling();
                    
                });
                // Unlike caraway and cheese, the pepper fill animation starts at drop time, not
                // after the bowl arrives over the corn.
                _pepper.Play();
            }
        }
    }
    /// <summary>
    /// Brings in only one topping per call: it starts the enter animation of the first unfinished
    /// entry it meets, then stops scanning. If entries enumerate in the order they were added,
    /// finishing mayo brings caraway next, then cheese, pepper and lemon.
    /// </summary>
    private void showNext()
    {
        bool isAllfinish = true;
        foreach(KeyValuePair<string,bool> value in _finishMaterial)
        {
            if (!value.Value)
            {
                isAllfinish = false;
                switch (value.Key)
                {
                    case "meyo":
                        myyoExterAnimation();
                        break;
                    case "pepper":
                        pepperEnterAnimation();
                        break;
                    case "cheese":
                        cheeseEnterAnimation();
                        break;
                    case "caraway":
                        carawayEnterAnimation();
                        break;
                    case "lemon":
                        lemonEnterAnimation();
                        break;
                }
                break;
            }
        }

        // Only reached when every flag is true. After a 0.5 s pause it hides the shelf and reports
        // the step finished.
        if (isAllfinish)
        {
            SetTimeout.add(0.5f,new CallBack(()=> {
                _shelf.gameObject.SetActive(false);
                base.SendFinishMessage();
            }),true);
        }

    }

    /// <summary>
    /// Spawns one juice drop: a copy of _lemonDrop under this step, placed where the lemon
    /// currently is.
    /// </summary>
    private void frameEvent()
    {
        GameObject go = Utils.addChild(_lemonDrop.gameObject, base.transform);
        go.gameObject.SetActive(true);
        go.transform.localPosition = _lemonAnimation.transform.localPosition;
        // Moves to local y -20 (an absolute target, not an offset) in 0.2 s, then fades from alpha
        // 1 to 0 over 0.5 s.
        go.transform.DOLocalMoveY(-20, 0.2f).OnComplete(()=> {
            // Reuses an AlphaAnimation copied with the template if there is one; clearing the list
            // makes the fade exactly [1, 0] either way.
            AlphaAnimation alphaAnimation = go.GetComponent<AlphaAnimation>();
            if(alphaAnimation == null)
            {
                alphaAnimation = go.AddComponent<AlphaAnimation>();
            }
            alphaAnimation.alphaList.Clear();
            alphaAnimation.isLoop = false;
            alphaAnimation.alphaList.Add(1f);
            alphaAnimation.alphaList.Add(0);
            alphaAnimation.DurationTime = 0.5f;
            alphaAnimation.OnFinish = () => {
                // Each drop destroys itself when its fade ends, so drops do not pile up during the
                // 7-second squeeze.
                DestroyImmediate(go);
            };
            alphaAnimation.Play();
        });
    }
}
