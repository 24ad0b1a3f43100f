/*
 * Runs a cake-making step where the player picks one of two draggable tools and stirs a bowl until
 * a progress bar fills. Init parks both tools and subscribes their drag events, and Begin flies
 * them in along paths. Drag-trigger messages then drive the step: entering the bowl trigger snaps
 * the held tool beside the bowl, and entering the mix trigger sets isBlending and starts the
 * blendingMaterials coroutine. That coroutine advances the shared time field while stirring
 * continues and swaps the mixture sprite by stage. On completion it returns the tool, closes the
 * progress widget, slides the bowl away and calls SendFinishMessage.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;


public class CakeMakeStep4 : BaseStep
{
    /// <summary>
    /// Shown with a scale animation while time is below 0.5, then hidden once the mixture takes its
    /// place.
    /// </summary>
    [SerializeField]
    private RectTransform _materials;

    /// <summary>
    /// Its url is mixString plus a stage number and ".png", and it is reloaded as time advances.
    /// </summary>
    [SerializeField]
    private DynamicAsset _mixture;

    //壳破掉
    [SerializeField]
    private UGUIDrag _shellBreaking;

    //搅拌棍
    [SerializeField]
    [Tooltip("铲子")]
    private UGUIDrag _blenderHand;

    /// <summary>
    /// Slid to (-888,-74) and hidden once mixing finishes, just before the finish message.
    /// </summary>
    [SerializeField]
    private RectTransform _bowl;

    /// <summary>
    /// Active only after a tool is confirmed; isChooseTool reads this and _triggerBowl to tell the
    /// choosing state from the mixing state.
    /// </summary>
    [SerializeField]
    private GameObject _triggerMix;

    [SerializeField]
    private GameObject _triggerBowl;

    /// <summary>
    /// Prefix for the stage sprites; mixDataInit sets it before any url is built from it.
    /// </summary>
    private string mixString = string.Empty;
    /// <summary>
    /// Stirring progress, in units of five seconds; it grows by deltaTime / 5 on each moving frame,
    /// and the step completes at 6.8.
    /// </summary>
    private float time;
    /// <summary>
    /// Latches true when a tool is confirmed, so the progress reset and trigger swap run only once.
    /// </summary>
    private bool sureTool;
    private ProgressWidget _progress;
    private bool usingShellBreaking;
    private bool usingBlender;
    private bool playStartSound;
    /// <summary>
    /// Set by dragTriggerHandler and the drag-end handlers; the coroutine checks it every frame and
    /// stops when it is false.
    /// </summary>
    private bool isBlending;
    /// <summary>
    /// Handle of the running coroutine, kept so beginMix can stop the previous run.
    /// </summary>
    private IEnumerator blending;
    /// <summary>
    /// Blender position from the previous coroutine frame; because it starts at Vector3.one, the
    /// first comparison sees movement unless the blender sits exactly there.
    /// </summary>
    private Vector3 position = Vector3.one;

    public override void Init()
    {
        base.Init();

        // The triggers go first because they put the step into the choosing state that
        // isChooseTool reports as true.
        _triggerBowl.SetActive(true);
        _triggerMix.SetActive(false);

        shellBreakingInit();
        blenderHandInit();
        mixDataInit();
    }

    /// <summary>
    /// 当前步骤开始执行时
    /// </summary>
    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    /// <summary>
    /// The tools' drag events are subscribed in Init rather than here, though OnDisable removes
    /// them together with this listener.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);

        _blenderHand.OnBeginDragAction -= blenderDragBegin;
        _blenderHand.OnEndDragAction -= blenderDragEnd;

        _shellBreaking.OnBeginDragAction -= shellBreakingDragBegin;
        _shellBreaking.OnEndDragAction -= shellBreakingDragEnd;
    }

    private void beginAnimation()
    {
        // One sound covers both tools sliding in together.
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f, 0, true);
        shellBreakingEnterAnimation();
        blenderHandEnterAnimation();
    }

    private void mixDataInit()
    {
        _mixture.gameObject.SetActive(false);
        mixString = "CCATS1073/UI/cake/1/mix";
        _mixture.url = mixString + "1.png";
        _mixture.LoadSprite();
    }

    private void shellBreakingInit()
    {
        _shellBreaking.canDrag = false;
        _shellBreaking.transform.localPosition = new Vector3(-645, 101, 0);
        _shellBreaking.OnBeginDragAction += shellBreakingDragBegin;
        _shellBreaking.OnEndDragAction += shellBreakingDragEnd;
    }

    private void shellBreakingEnterAnimation()
    {
        // An eight-point Catmull-Rom path over 1 s, from the parked spot (-645,101) to the rest
        // spot (-193,173); blenderDragBegin sends the tool back to this rest spot.
        var pos = new[]
        {
            new Vector3(-645, 101, 0),
            new Vector3(-586, 246, 0),
            new Vector3(-459, 353, 0),
            new Vector3(-268, 437, 0),
            new Vector3(5, 490, 0),
            new Vector3(59, 361, 0),
            new Vector3(-40, 256, 0),
            new Vector3(-193, 173, 0)
        };

        // canDrag stays false from shellBreakingInit until the tool arrives, so it cannot be
        // grabbed mid-flight.
        _shellBreaking.transform.DOLocalPath(pos, 1, PathType.CatmullRom, PathMode.Full3D, 10, null).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Try_automatic_mixer, 1f, 0, true);
            _shellBreaking.canDrag = true;
        });
    }

    private void shellBreakingExitAnimation()
    {
        // Returns to the same parked spot that shellBreakingInit uses.
        _shellBreaking.transform.DOLocalMove(new Vector3(-645, 101, 0), 1);
    }

    /// <summary>
    /// The first press selects this tool. While the step is still choosing, a blender that was
    /// selected is sent back to its rest spot (124,178) and deselected, so only one tool is held at
    /// a time.
    /// </summary>
    private void shellBreakingDragBegin(UGUIDrag g, PointerEventData b)
    {
        if (!usingShellBreaking)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

            usingShellBreaking = true;

            if (isChooseTool() && usingBlender)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great_choice, 1f, 0, true);
                _blenderHand.transform.DOLocalMove(new Vector3(124, 178, 0), 0.5f);
                usingBlender = false;
            }

            return;
        }

        // Runs only on the first press after selection. It resets progress, swaps the triggers to
        // mix-only so isChooseTool turns false, and sends the blender out.
        if (!sureTool)
        {
            time = 0;
            Singleton<GameModel>.Instance.Progress = 0;
            _triggerMix.gameObject.SetActive(true);
            _triggerBowl.SetActive(false);
            blenderHandExitAnimation();
            sureTool = true;
        }

        _shellBreaking.GetComponent<DragTrigger>().send = false;
    }

    /// <summary>
    /// While choosing, a release deselects the tool, so the next press takes the first branch above
    /// again. While mixing, a release ends stirring, and the coroutine stops on its next frame when
    /// it sees isBlending false.
    /// </summary>
    private void shellBreakingDragEnd(UGUIDrag g, PointerEventData b)
    {
        if (isChooseTool())
        {
            usingShellBreaking = false;
        }

        if (!usingShellBreaking)
        {
            return;
        }

        isBlending = false;
        _shellBreaking.GetComponent<FrameAnimation>().Stop();
        _shellBreaking.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender2.png";
        _shellBreaking.GetComponent<DynamicAsset>().LoadSprite();

        StopCoroutine(blendingMaterials());
    }

    /// <summary>
    /// The blender is reparented to this step and uses its RectTransform while being dragged. It is
    /// parked at (619,0) with dragging off until its enter path ends.
    /// </summary>
    private void blenderHandInit()
    {
        _blenderHand.dragingParentNode = GetComponent<RectTransform>();
        _blenderHand.transform.SetParent(transform);
        _blenderHand.enabled = true;
        _blenderHand.GetComponent<Image>().raycastTarget = true;
        _blenderHand.canDrag = false;
        _blenderHand.transform.localPosition = new Vector3(619, 0, 0);
        _blenderHand.OnBeginDragAction += blenderDragBegin;
        _blenderHand.OnEndDragAction += blenderDragEnd;
    }

    private void blenderHandEnterAnimation()
    {
        // The path ends at the rest spot (124,178) that shellBreakingDragBegin sends the blender
        // back to, while a 0.8 s tilt to -20 degrees runs at the same time.
        var pos = new[]
        {
            new Vector3(547, -121, 0),
            new Vector3(334, -37, 0),
            new Vector3(200, 73, 0),
            new Vector3(124, 178, 0)
        };

        _blenderHand.gameObject.SetActive(true);
        _blenderHand.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.8f);
        // The blender can be dragged once it has arrived, as the shell tool can.
        _blenderHand.transform.DOLocalPath(pos, 1, PathType.CatmullRom, PathMode.Full3D, 10, null).OnComplete(() => _blenderHand.canDrag = true);
    }

    private void blenderHandExitAnimation()
    {
        // The exit goes to the first path point (547,-121), not to the spot (619,0) set in
        // blenderHandInit.
        _blenderHand.transform.DOLocalMove(new Vector3(547, -121, 0), 1);
    }

    /// <summary>
    /// Mirrors shellBreakingDragBegin: the first press selects the blender, hides the finger hint
    /// and, while choosing, sends the shell tool back to (-193,173).
    /// </summary>
    private void blenderDragBegin(UGUIDrag g, PointerEventData b)
    {
        if (!usingBlender)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            usingBlender = true;
            FingerView.Instance.Hide();

            if (isChooseTool() && usingShellBreaking)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great_choice, 1f, 0, true);
                _shellBreaking.transform.DOLocalMove(new Vector3(-193f, 173, 0), 0.5f);
                usingShellBreaking = false;
            }

            return;
        }

        // On first confirmation it resets progress, swaps the triggers and sends the shell tool
        // out.
        if (!sureTool)
        {
            time = 0;
            Singleton<GameModel>.Instance.Progress = 0;
            _triggerMix.gameObject.SetActive(true);
            _triggerBowl.SetActive(false);
            shellBreakingExitAnimation();
            sureTool = true;
            _blenderHand.GetComponent<DragTrigger>().send = false;
        }

        _blenderHand.GetComponent<DragTrigger>().send = false;
    }

    /// <summary>
    /// A release while mixing stops stirring and restores the idle blender sprite.
    /// </summary>
    private void blenderDragEnd(UGUIDrag g, PointerEventData b)
    {
        if (isChooseTool())
        {
            usingBlender = false;
        }

        if (!usingBlender)
        {
            return;
        }

        isBlending = false;
        _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
        _blenderHand.GetComponent<DynamicAsset>().LoadSprite();

        StopCoroutine(blendingMaterials());
    }

    /// <summary>
    /// Called each time the held tool enters the mix trigger. The progress widget is opened once
    /// and reused, and time keeps its value, so stirring resumes rather than restarts.
    /// </summary>
    private void beginMix()
    {
        if (_progress == null)
        {
            _progress = WidgetManager.OpenWidget<ProgressWidget>();
        }

        // Below 0.5 the raw materials still show. Past it the mixture has already replaced them;
        // for example, resuming at time 2.0 shows the mixture.
        if (time < 0.5f)
        {
            _materials.gameObject.SetActive(true);
            _materials.GetComponent<ScaleAnimation>().Play();
        }
        else
        {
            _materials.gameObject.SetActive(false);
            _mixture.gameObject.SetActive(true);
            _mixture.GetComponent<ScaleAnimation>().Play();
        }
        // The mixing loop keeps playing until the coroutine stops it on a pause, a release or
        // completion.
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing, 1f, true, false, true);
        // A run let go within its first 0.1 s never saw isBlending turn false, so it is stopped
        // here; otherwise two runs would stir at once and finish twice.
        if (blending != null)
        {
            StopCoroutine(blending);
        }
        blending = blendingMaterials();
        StartCoroutine(blending);
    }

    /// <summary>
    /// Advances one step per frame after a short delay. Each frame it checks for a stop, checks
    /// whether the tool is moving, adds progress and picks the stage sprite, and it runs the
    /// completion sequence only when progress reaches 6.8.
    /// </summary>
    private IEnumerator blendingMaterials()
    {
        var rePlaying = false;
        var isNotMove = false;
        var isPlaying = false;
        var finish = false;

        // The first check is delayed by 0.1 s of unscaled time.
        yield return new WaitForSecondsRealtime(0.1f);

        // The finish check at 6.8 breaks out before this bound is reached, so the loop normally
        // ends through one of its breaks.
        while (time <= 7.1f)
        {
            // 是否停止搅拌
            if (!isBlending)
            {
                // Stopping leaves finish false, so the coroutine ends after the loop without the
                // completion sequence, and time is kept for the next run.
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
                _mixture.GetComponent<ScaleAnimation>().Stop();
                _mixture.transform.localScale = Vector3.one;
                if (time < 0.5f)
                {
                    _materials.gameObject.SetActive(true);
                    _materials.GetComponent<ScaleAnimation>().Stop();
                    _materials.transform.localScale = Vector3.one;
                }
                break;
            }

            // The shell tool always counts as moving; only the blender has to keep changing
            // position to make progress.
            if (usingShellBreaking)
            {
                isNotMove = false;
            }
            else
            {
                //判断工具是否在动
                if (position == _blenderHand.transform.localPosition)
                {
                    // An unchanged position pauses progress: music and animations stop, and
                    // rePlaying is cleared so the next movement restarts them once.
                    position = _blenderHand.transform.localPosition;
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
                    isNotMove = true;
                    rePlaying = false;
                    _mixture.GetComponent<ScaleAnimation>().Stop();
                    _mixture.transform.localScale = Vector3.one;
                    if (time < 0.5f)
                    {
                        _materials.gameObject.SetActive(true);
                        _materials.GetComponent<ScaleAnimation>().Stop();
                        _materials.transform.localScale = Vector3.one;
                    }
                }
                else
                {
                    // Movement restarts the music and the current animation only on the first
                    // moving frame after a pause.
                    isNotMove = false;
                    //重播动画
                    if (!rePlaying)
                    {
                        AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing, 1f, true, false, true);
                        rePlaying = true;
                        if (time < 0.5f)
                        {
                            _materials.gameObject.SetActive(true);
                            _materials.GetComponent<ScaleAnimation>().Play();
                        }
                        else
                        {

                            _materials.gameObject.SetActive(false);
                            _mixture.gameObject.SetActive(true);
                            _mixture.GetComponent<ScaleAnimation>().Play();
                        }
                    }
                }
                position = _blenderHand.transform.localPosition;
            }

            if (!isNotMove)
            {
                // Worked example: at 60 fps deltaTime is about 0.0167, so time grows about 0.0033
                // per frame and reaches 6.8 after about 2040 moving frames, roughly 34 seconds.
                // The bar shows time / 6.8.
                time += Time.deltaTime / 5;
                _progress.SetProgress(time / 6.8f);

                // The tool whose flag is set gets its idle sprite back, is disabled and returned,
                // and is reparented to this step after 0.6 s.
                if (time >= 6.8f)
                {
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Nice, 1f, 1f, true);
                    finish = true;
                    _mixture.GetComponent<ScaleAnimation>().Stop();
                    _mixture.transform.localScale = Vector3.one;
                    if (usingShellBreaking)
                    {
                        _shellBreaking.GetComponent<FrameAnimation>().Stop();
                        _shellBreaking.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender2.png";
                        _shellBreaking.GetComponent<DynamicAsset>().LoadSprite();
                        _shellBreaking.enabled = false;
                        _shellBreaking.BackPosition();
                        SetTimeout.add(0.6f, () => { _shellBreaking.transform.SetParent(transform); });
                    }
                    else if (usingBlender)
                    {
                        _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
                        _blenderHand.GetComponent<DynamicAsset>().LoadSprite();
                        _blenderHand.enabled = false;
                        _blenderHand.BackPosition();
                        SetTimeout.add(0.6f, () => { _blenderHand.transform.SetParent(transform); });
                    }
                    break;
                }

                // Stage sprites by time: above 1 shows frame 1, and each further 1.0 moves up one
                // frame, to frame 7 above 6.5. For example, time 3.0 passes 2.5 and loads "3.png".
                // The url is set and reloaded on every moving frame.
                if (time > 6.5f)
                {
                    _mixture.url = mixString + "7.png";
                    _mixture.LoadSprite();
                }
                else if (time > 5.5f)
                {
                    _mixture.url = mixString + "6.png";
                    _mixture.LoadSprite();
                }
                else if (time > 4.5f)
                {
                    _mixture.url = mixString + "5.png";
                    _mixture.LoadSprite();
                }
                else if (time > 3.5f)
                {
                    _mixture.url = mixString + "4.png";
                    _mixture.LoadSprite();
                }
                else if (time > 2.5f)
                {
                    _mixture.url = mixString + "3.png";
                    _mixture.LoadSprite();
                }
                else if (time > 1.5f)
                {
                    _mixture.url = mixString + "2.png";
                    _mixture.LoadSprite();
                }
                else if (time > 1f)
                {
                    _mixture.url = mixString + "1.png";
                    _mixture.LoadSprite();
                }
                else if (time > 0.5f)
                {
                    // Between 0.5 and 1 the mixture replaces the materials. The voice prompt plays
                    // once per step through playStartSound, and the scale animation starts once
                    // per run through isPlaying.
                    _materials.gameObject.SetActive(false);
                    _mixture.gameObject.SetActive(true);
                    if (!isPlaying)
                    {
                        if (!playStartSound)
                        {
                            playStartSound = true;
                            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Keep_stirring_until_its_even, 1f, 0, true);
                        }
                        _mixture.GetComponent<ScaleAnimation>().Play();
                        isPlaying = true;
                    }
                    _mixture.url = mixString + "1.png";
                    _mixture.LoadSprite();
                }
            }

            yield return 0;
        }

        // Only a run that reached 6.8 continues to the exit animation, widget close and bowl
        // slide.
        if (!finish)
        {
            yield break;
        }
        if (usingShellBreaking)
        {
            shellBreakingExitAnimation();
        }
        else if (usingBlender)
        {
            blenderHandExitAnimation();
        }
        _progress.Close(true);

        // After 1.2 s the bowl slides to (-888,-74) over 1.5 s, and only then is it hidden and
        // SendFinishMessage called.
        SetTimeout.add(1.2f, () =>
        {
            _bowl.DOLocalMove(new Vector3(-888, -74, 0), 1.5f).OnComplete(() =>
            {
                _bowl.gameObject.SetActive(false);
                SendFinishMessage();
            });
        });
    }

    //判断是否选中工具
    private bool isChooseTool()
    {
        // True only in the trigger state that Init sets up: mix trigger off and bowl trigger on.
        if (!_triggerMix.activeSelf && _triggerBowl.activeSelf)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// status true means the held tool entered the named trigger, and false means it left one. The
    /// blender is checked before the shell tool, so if both flags were set the blender's branch
    /// runs.
    /// </summary>
    private void dragTriggerHandler(bool status, string trigger)
    {
        if (status)
        {
            // The held tool glides to a spot beside the bowl, with dragging disabled during the
            // 0.5 s move and re-enabled after; the shell tool is also straightened to zero
            // rotation.
            if (trigger == "trigger_bowl")
            {
                if (usingBlender)
                {
                    _blenderHand.enabled = false;
                    _blenderHand.transform.DOLocalMove(new Vector3(101, -61, 0), 0.5f).OnComplete(() =>
                    {
                        _blenderHand.enabled = true;
                        _blenderHand.GetComponent<Image>().raycastTarget = true;
                    });
                }
                else if (usingShellBreaking)
                {
                    _shellBreaking.enabled = false;
                    _shellBreaking.transform.DOLocalRotate(Vector3.zero, 0.4f);
                    _shellBreaking.transform.DOLocalMove(new Vector3(120, -24, 0), 0.5f).OnComplete(() =>
                    {
                        _shellBreaking.enabled = true;
                        _shellBreaking.GetComponent<Image>().raycastTarget = true;
                    });
                }
            }
            else if (trigger == "trigger_mix")
            {
                // isBlending is set before beginMix, so the new coroutine sees stirring when its
                // first check runs.
                if (usingBlender)
                {
                    _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender1.png";
                    _blenderHand.GetComponent<DynamicAsset>().LoadSprite();
                    isBlending = true;
                    beginMix();
                }
                else if (usingShellBreaking)
                {
                    isBlending = true;
                    _shellBreaking.GetComponent<FrameAnimation>().Play();
                    beginMix();
                }
            }
            return;
        }

        // Leaving a trigger stops stirring for the held tool, and the coroutine notices on its
        // next frame.
        if (usingBlender)
        {
            _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
            _blenderHand.GetComponent<DynamicAsset>().LoadSprite();
            isBlending = false;
            return;
        }

        if (!usingShellBreaking)
        {
            return;
        }

        isBlending = false;
        _shellBreaking.GetComponent<FrameAnimation>().Stop();
        _shellBreaking.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender2.png";
        _shellBreaking.GetComponent<DynamicAsset>().LoadSprite();
    }
}
