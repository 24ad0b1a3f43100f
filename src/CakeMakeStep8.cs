/*
 * Runs one step of a cake-making scene: three cake layers are dragged from moulds onto a stand one
 * at a time, each layer is creamed by dragging a spoon over a paint canvas, and then the whole
 * cake is creamed before the step exits. The index field tracks progress: it is advanced only when
 * a mould finishes sliding out, so painting always works on layer index - 1. Drop results arrive
 * through the "UguiDragTriggers" message, which either places a layer (while a mould cake is being
 * dragged) or arms creamPaint. Update then draws at the spoon's screen position and reads coverage
 * from a PaintCompleteChecker. Init wires the drag events and loads the textures, and Begin starts
 * the entry tweens.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CakeMakeStep8 : BaseStep
{
    [SerializeField]
    private RectTransform _cakeStand;

    [SerializeField]
    private Button _nextButton;

    [SerializeField]
    private GameObject _effect;

    [SerializeField]
    private RectTransform _cream;

    [SerializeField]
    private UGUIDrag _spoonForCream;

    [SerializeField]
    private RectTransform _spoonCream;

    [SerializeField]
    private RectTransform _cakeList;

    [SerializeField]
    private List<RectTransform> _moulds = new List<RectTransform>();

    [SerializeField]
    private List<UGUIDrag> _dragCakes = new List<UGUIDrag>();

    [SerializeField]
    private List<RectTransform> _standCakes = new List<RectTransform>();

    [SerializeField]
    private List<GameObject> _triggers = new List<GameObject>();

    [SerializeField]
    private List<RenderTexturePainter> _paintCanvas = new List<RenderTexturePainter>();

    /// <summary>
    /// One checker per layer canvas, filled only inside the mouldsInit texture callback, so the
    /// entries are null until that load completes.
    /// </summary>
    private PaintCompleteChecker[] _checker = new PaintCompleteChecker[3];

    [SerializeField]
    private List<DynamicAsset> _paintFinishs = new List<DynamicAsset>();

    [SerializeField]
    private DynamicAsset _cakeFinish;

    [SerializeField]
    private RenderTexturePainter _cakePaintCanvas;

    /// <summary>
    /// Assigned in the Init texture callback; the whole-cake painting branch in Update relies on it
    /// being set.
    /// </summary>
    private PaintCompleteChecker _cakeChecker;

    /// <summary>
    /// Starts at -1, is set to 0 by mouldsInit and beginAnimation, and is incremented after each
    /// mould exit, so during painting it runs from 1 to 3.
    /// </summary>
    private int index = -1;
    /// <summary>
    /// The first accepted next-button press starts whole-cake painting; any later press exits the
    /// step.
    /// </summary>
    private int clickNumber;

    /// <summary>
    /// True while the spoon sits in an active trigger. It is cleared on leaving the trigger, on
    /// drag end, and when a layer completes.
    /// </summary>
    private bool creamPaint;
    private bool mouldDrag;
    /// <summary>
    /// Marks the final whole-cake phase and blocks the per-layer branch in Update.
    /// </summary>
    private bool cakePaint;

    /// <summary>
    /// Once set, Update returns immediately for the rest of the step.
    /// </summary>
    private bool finish;

    /// <summary>
    /// Pointer position from the previous painting frame, compared each frame so the pouring sound
    /// plays only while the pointer moves.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;

    public override void Init()
    {
        base.Init();
        // Starts below view; beginAnimation slides it up to y -49.
        _cakeStand.transform.localPosition = new Vector3(-25f, -800f, 0f);
        ResManager.Instance.LoadTexture2DFromStreamingAsset("CCATS1073/UI/cake/4/cream.png", (Texture2D obj) =>
        {
            _cakePaintCanvas.sourceTexture = obj;
            _cakePaintCanvas.ResetCanvas();
            _cakePaintCanvas.Init();
            _cakeChecker = _cakePaintCanvas.GetComponent<PaintCompleteChecker>();
            _cakeChecker.SetDataByTexture((Texture2D)_cakePaintCanvas.sourceTexture, _cakePaintCanvas.penTex, _cakePaintCanvas.brushScale, 10);
            _cakeChecker.Reset();
        }, true, false, null, true);
        // Clearing first keeps a repeated Init from stacking a second click handler.
        _nextButton.onClick.RemoveAllListeners();
        _nextButton.onClick.AddListener(nextButtonClickHandler);
        creamInit();
        mouldsInit();
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Registered here and removed in OnDisable, so drop messages are handled only while
        // enabled.
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
        // Init is what adds these handlers, so after a disable they stay detached until Init runs
        // again.
        _spoonForCream.OnBeginDragAction -= spoonForCreamDragBegin;
        _spoonForCream.OnEndDragAction -= spoonForCreamDragEnd;
        for (int i = 0; i < 3; i++)
        {
            _dragCakes[i].OnBeginDragAction -= mouldsCakeDragBegin;
            _dragCakes[i].OnEndDragAction -= mouldsCakeDragEnd;
        }
    }

    private void nextButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1f, 0f);
        // The button does nothing until index reaches 2, which happens after the second mould has
        // left.
        if (index < 2)
            return;
        if (clickNumber == 0)
        {
            clickNumber = 1;
            _spoonForCream.enabled = true;
            _spoonForCream.GetComponent<Image>().raycastTarget = true;
            // Switches off the layer canvases' BoxCollider2D components before the whole-cake
            // canvas is shown.
            for (int i = 0; i < 3; i++)
                _paintCanvas[i].transform.parent.GetComponent<BoxCollider2D>().enabled = false;
            _cakePaintCanvas.ShowScribbleComplete();
            _cakePaintCanvas.transform.parent.gameObject.SetActive(true);
            FingerView.Instance.ShowFingerMove(_spoonForCream.transform.position, _cakePaintCanvas.transform.position);
            cakePaint = true;
        }
        else
        {
            creamExitAnimation();
        }
    }

    private void beginAnimation()
    {
        index = 0;
        // The stand, the cream and the first mould all tween in parallel over about one second.
        _cakeStand.transform.DOLocalMove(new Vector3(-25f, -49f, 0f), 1f);
        creamEnterAnimation();
        mouldsEnterAnimation();
    }

    #region 奶油操作

    private void creamInit()
    {
        // Off-screen left; creamEnterAnimation moves it to x -188 and creamExitAnimation returns
        // it here.
        _cream.transform.localPosition = new Vector3(-688, 254f, 0);
        _spoonForCream.enabled = false;
        _spoonForCream.gameObject.SetActive(false);
        _spoonForCream.transform.localPosition = new Vector3(-483f, 0, 0);
        // The button handles only the first scoop. It stays disabled until the first mould leaves
        // (mouldsExitAnimation with index 0).
        _spoonForCream.GetComponent<Button>().onClick.AddListener(creamClickHandler);
        _spoonForCream.GetComponent<Button>().enabled = false;
        _spoonForCream.OnBeginDragAction += spoonForCreamDragBegin;
        _spoonForCream.OnEndDragAction += spoonForCreamDragEnd;
    }

    private void creamEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        _cream.transform.DOLocalMove(new Vector3(-188f, 254f, 0f), 1f).OnComplete(() =>
        {
            // Arc that ends at (0,85), the rest position the spoon returns to after each painting
            // round.
            var path = new Vector3[] {
                new Vector3(-483,0,0),
                new Vector3(-346,98,0),
                new Vector3(-188,193,0),
                new Vector3(10,256,0),
                new Vector3(119,169,0),
                new Vector3(0,85,0)
            };
            _spoonForCream.gameObject.SetActive(true);
            _spoonForCream.transform.DOLocalPath(path, 0.8f);
        });
    }

    private void creamExitAnimation()
    {
        _cream.transform.DOLocalMove(new Vector3(-688f, 254f, 0f), 1f).OnComplete(() =>
        {
            _nextButton.gameObject.SetActive(false);
            SendFinishMessage();
        });
    }

    private void creamClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1f, 0f);
        // Disabling the button at once keeps the scoop sequence from running twice.
        _spoonForCream.GetComponent<Button>().enabled = false;
        FingerView.Instance.Hide();
        // The spoon tilts 30 degrees, then rotates back while wiggling along the path. The cream
        // on the spoon appears when the rotation back ends.
        _spoonForCream.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.5f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_LiquidHit, 1f, 0f);
            var path = new Vector3[] {
                new Vector3 (0,85,0),
                new Vector3 (20,85,0),
                new Vector3 (0,85,0),
                new Vector3 (-20,85,0),
                new Vector3 (0,85,0),
                new Vector3 (20,85,0),
                new Vector3 (0,85,0),
                new Vector3 (-20,85,0),
                new Vector3 (0,85,0)
            };
            _spoonForCream.transform.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(() =>
            {
                _spoonCream.gameObject.SetActive(true);
            });
            _spoonForCream.transform.DOLocalPath(path, 0.8f).OnComplete(() =>
            {
                // Resets shown progress before the first layer's painting starts.
                Singleton<GameModel>.Instance.Progress = 0;
                _spoonForCream.enabled = true;
                _spoonForCream.GetComponent<Image>().enabled = true;
                // index is already 1 here, because mouldsExitAnimation advanced it after the first
                // mould left, so the layer to cream is index - 1.
                FingerView.Instance.ShowFingerMove(_spoonForCream.transform.position, _triggers[index - 1].transform.position);
            });
        });
    }

    private void spoonForCreamDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
        // Reuses or adds a nested Canvas with override sorting at order 7 so the spoon draws above
        // the rest of the UI while dragged. The drag end destroys it.
        var canvas = _spoonForCream.GetComponent<Canvas>();
        if (canvas == null)
            canvas = _spoonForCream.gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 7;
    }

    private void spoonForCreamDragEnd(UGUIDrag g, PointerEventData b)
    {
        // Releasing the spoon stops painting until a trigger reports entry again.
        creamPaint = false;
        var canvas = _spoonForCream.GetComponent<Canvas>();
        Destroy(canvas);
    }

    #endregion

    #region 蛋糕操作

    private void mouldsInit()
    {
        index = 0;
        // Shows only the first mould's trigger.
        showTrigger(index);
        for (int i = 0; i < 3; i++)
        {
            // Parks every mould off-screen right at x 695; mouldsEnterAnimation brings the current
            // one to x 195.
            _moulds[i].transform.localPosition = new Vector3(695, 250f, 0);
            _dragCakes[i].enabled = false;
            _dragCakes[i].OnBeginDragAction += mouldsCakeDragBegin;
            _dragCakes[i].OnEndDragAction += mouldsCakeDragEnd;
        }
        ResManager.Instance.LoadTexture2DFromStreamingAsset("CCATS1073/UI/cake/4/cake_cream1.png", (Texture2D obj) =>
        {
            for (int i = 0; i < 3; i++)
            {
                _paintCanvas[i].sourceTexture = obj;
                // The same loaded texture serves as both source and mask for all three layer
                // canvases.
                _paintCanvas[i].maskTexture = obj;
                _paintCanvas[i].ResetCanvas();
                _paintCanvas[i].Init();
                _checker[i] = _paintCanvas[i].GetComponent<PaintCompleteChecker>();
                _checker[i].SetDataByTexture((Texture2D)_paintCanvas[i].sourceTexture, _paintCanvas[i].penTex, _paintCanvas[i].brushScale, 10);
                _checker[i].Reset();
            }
        }, true, false, null, true);
    }

    private void mouldsEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        // Only the trigger for the incoming layer is shown, so a drop can match just that layer.
        showTrigger(index);
        _moulds[index].transform.DOLocalMove(new Vector3(195, 250, 0), 1f).OnComplete(() =>
        {
            Singleton<GameModel>.Instance.Progress = 0;
            _dragCakes[index].enabled = true;
            _dragCakes[index].GetComponent<Image>().raycastTarget = true;
            FingerView.Instance.ShowFingerMove(_moulds[index].transform.position, _triggers[index].transform.position, -1);
        });
    }

    private void mouldsExitAnimation()
    {
        _moulds[index].transform.DOLocalMove(new Vector3(695, 250f, 0), 1f).OnComplete(() =>
        {
            // After the first mould leaves, the spoon still needs the scoop click. After later
            // moulds it already holds cream, so only dragging is re-enabled.
            if (index == 0)
            {
                _spoonForCream.GetComponent<Button>().enabled = true;
                _spoonForCream.GetComponent<Image>().raycastTarget = true;
                FingerView.Instance.ShowFinger(_spoonForCream.transform.position);
            }
            else
            {
                _spoonForCream.enabled = true;
                _spoonForCream.GetComponent<Image>().raycastTarget = true;
            }
            // The increment waits for the one-second slide, so code running before then still sees
            // the previous index.
            index += 1;
        });
    }

    private void mouldsCakeDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
        // Lets dragTriggerHandler treat the next trigger entry as a layer drop instead of spoon
        // painting.
        mouldDrag = true;
    }

    private void mouldsCakeDragEnd(UGUIDrag g, PointerEventData b)
    {
        mouldDrag = false;
    }

    /// <summary>
    /// Activates only the trigger at showIndex; an out-of-range value such as -1 hides them all.
    /// </summary>
    private void showTrigger(int showIndex)
    {
        for (int i = 0; i < _triggers.Count; i++)
        {
            _triggers[i].gameObject.SetActive(i == showIndex);
        }
    }

    #endregion

    private void dragTriggerHandler(bool status, string trigger)
    {
        if (status)
        {
            if (mouldDrag)
            {
                creamPaint = false;
                mouldDrag = false;
                // Reveals this layer's paint canvas so it can be creamed.
                _paintCanvas[index].transform.parent.gameObject.SetActive(true);
                _triggers[index].gameObject.SetActive(false);
                _dragCakes[index].enabled = false;
                // Reparenting to the stand slot and tweening to local zero snaps the layer into
                // place.
                _dragCakes[index].transform.SetParent(_standCakes[index]);
                // This 0.5-second tween ends before the one-second mould exit increments index, so
                // index here is still the dropped layer. For example, 0 plays Nice, 1 plays
                // GoodJob and 2 plays Beautiful. Spoon dragging is re-enabled only for layers 1
                // and 2, because layer 0 waits for the scoop click.
                _dragCakes[index].transform.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
                {
                    if (index > 0)
                    {
                        _spoonForCream.enabled = true;
                        _spoonForCream.GetComponent<Image>().raycastTarget = true;
                    }
                    if (index == 0)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Nice);
                    }
                    else if (index == 1)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_GoodJob);
                    }
                    else if (index == 2)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Beautiful);
                    }
                });
                mouldsExitAnimation();
            }
            else
            {
                // A trigger entry without a mould drag means the spoon reached the layer, which
                // arms painting.
                creamPaint = true;
            }
        }
        else
        {
            // Leaving the trigger stops painting and the pouring sound.
            creamPaint = false;
            PlayPaintSound(false);
        }
    }

    private void PlayPaintSound(bool status)
    {
        if (status)
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce);
        }
        else
        {
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
        }
    }

    void Update()
    {
        if (finish)
            return;
        // Per-layer painting needs at least one mould to have left (index > 0) and works on layer
        // index - 1.
        if (creamPaint && index > 0 && !cakePaint)
        {
            if (Input.GetMouseButton(0))
            {
                // The sound plays only if the pointer moved since the last frame; holding still
                // stops it.
                if (Input.mousePosition != lastPosition)
                {
                    lastPosition = Input.mousePosition;
                    PlayPaintSound(true);
                }
                else
                {
                    PlayPaintSound(false);
                }
                // Converting the spoon's world position to a screen point makes the paint follow
                // the spoon, not the raw pointer.
                _paintCanvas[index - 1].Drawing(Camera.main.WorldToScreenPoint(_spoonForCream.transform.position), null, false);
                _checker[index - 1].Drawing(Camera.main.WorldToScreenPoint(_spoonForCream.transform.position), null);
                Singleton<GameModel>.Instance.Progress = (_checker[index - 1].Progress);
                // A layer completes at 80% coverage. Progress 0.85 gives 0.15 ≤ 0.2 and finishes;
                // 0.75 gives 0.25 and painting continues.
                if (1 - Singleton<GameModel>.Instance.Progress <= 0.2f)
                {
                    creamPaint = false;
                    _spoonForCream.enabled = false;
                    _paintFinishs[index - 1].gameObject.SetActive(true);
                    _paintFinishs[index - 1].transform.SetAsLastSibling();
                    _paintCanvas[index - 1].transform.parent.gameObject.SetActive(false);
                    PlayPaintSound(false);
                    // The spoon returns to its rest point before the next mould or the final phase
                    // begins.
                    _spoonForCream.transform.DOLocalMove(new Vector3(0, 85, 0), 0.5f).OnComplete(() =>
                    {
                        var canvas = _spoonForCream.GetComponent<Canvas>();
                        if (canvas != null)
                        {
                            Destroy(canvas);
                        }
                        // An index of 1 or 2 means more layers remain, so the next mould
                        // (_moulds[index]) enters. An index of 3 means all three are creamed: the
                        // effect plays, then the whole-cake phase starts.
                        if (index <= 2)
                        {
                            _paintCanvas[index - 1].transform.parent.GetComponent<BoxCollider2D>().enabled = false;
                            mouldsEnterAnimation();
                        }
                        else
                        {
                            _effect.SetActive(false);
                            _effect.SetActive(true);
                            _effect.GetComponent<Particle2DSystem>().Play();
                            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_MagicEffect, 1f, 0);
                            // The final phase is deferred through SetTimeout with a delay of 2 so
                            // the effect can play first.
                            SetTimeout.add(2, () =>
                            {
                                _effect.SetActive(false);
                                _spoonForCream.enabled = true;
                                _spoonForCream.GetComponent<Image>().raycastTarget = true;
                                _paintCanvas[2].transform.parent.GetComponent<BoxCollider2D>().enabled = false;
                                _cakePaintCanvas.transform.parent.gameObject.SetActive(true);
                                FingerView.Instance.ShowFingerMove(_spoonForCream.transform.position, _cakePaintCanvas.transform.position, -1);
                                cakePaint = true;
                            }, true);
                        }
                    });
                }
            }
            // Releasing the mouse ends the stroke on both the canvas and its checker, so the next
            // press starts a new stroke.
            if (Input.GetMouseButtonUp(0))
            {
                _paintCanvas[index - 1].EndDraw();
                _checker[index - 1].EndDraw();
                PlayPaintSound(false);
            }
        }
        else if (cakePaint && _spoonForCream.isDragging)
        {
            if (Input.GetMouseButton(0))
            {
                if (Input.mousePosition != lastPosition)
                {
                    lastPosition = Input.mousePosition;
                    PlayPaintSound(true);
                }
                else
                {
                    PlayPaintSound(false);
                }
                _cakePaintCanvas.Drawing(Camera.main.WorldToScreenPoint(_spoonForCream.transform.position), null, false);
                _cakeChecker.Drawing(Camera.main.WorldToScreenPoint(_spoonForCream.transform.position), null);
                Singleton<GameModel>.Instance.Progress = (_cakeChecker.Progress);
                // Uses the same 80% coverage rule as the layer phase.
                if (1 - Singleton<GameModel>.Instance.Progress <= 0.2f)
                {
                    PlayPaintSound(false);
                    _cakePaintCanvas.ShowScribbleComplete();
                    _cakeFinish.gameObject.SetActive(true);
                    _cakeFinish.transform.SetAsLastSibling();
                    // The layer list is destroyed here; finish is set right after, so Update does
                    // not run this code again.
                    Destroy(_cakeList.gameObject);
                    finish = true;
                    cakePaint = false;
                    _spoonForCream.enabled = false;
                    _spoonForCream.transform.DOLocalMove(new Vector3(0, 85, 0), 0.5f).OnComplete(() =>
                    {
                        var canvas = _spoonForCream.GetComponent<Canvas>();
                        if (canvas != null)
                        {
                            Destroy(canvas);
                        }
                        _effect.SetActive(false);
                        _effect.SetActive(true);
                        _effect.GetComponent<Particle2DSystem>().Play();
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_MagicEffect, 1f, 0);
                        // Exits the step by the same route as the second next-button press, after
                        // a delay of 1.
                        SetTimeout.add(1, () =>
                        {
                            creamExitAnimation();
                        }, true);
                    });
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                _cakePaintCanvas.EndDraw();
                _cakeChecker.EndDraw();
                PlayPaintSound(false);
            }
        }
    }
}
