/*
 * Runs one cookie-making step. The player picks one of two mixing tools, drags it into the bowl,
 * and stirs until a progress bar fills. Init resets the triggers, the tool positions and the drag
 * handlers, and loads the mixture image for the chosen flavor; Begin then slides both tools in.
 * The drag begin and end handlers and the Messenger "UguiDragTriggers" handler share the
 * usingShellBreaking, usingBlender, sureTool and isBlending flags. Dragging the same tool a second
 * time confirms it, swaps the bowl trigger for the mix trigger and sends the other tool away.
 * Entering the mix trigger starts the blendingMaterials coroutine, which advances time and swaps
 * mixture images; at 4.8 it returns the tool, moves the bowl off and sends the finish message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class CookieMakeStep4 : BaseStep {

    #region Serialized UI
    /// <summary>
    /// Raw materials, animated only while time is below 0.5 and hidden once the mixture image takes
    /// over.
    /// </summary>
    [SerializeField]
    private RectTransform _materials = null;

    /// <summary>
    /// Mixture image whose url the loop moves through the numbered stages 1 to 5.
    /// </summary>
    [SerializeField]
    private DynamicAsset _mixture = null;

    /// <summary>
    /// Automatic tool: it counts as stirring on every frame while it is in the mix trigger, and it
    /// plays a FrameAnimation while mixing.
    /// </summary>
    [SerializeField]
    private UGUIDrag _shellBreaking = null;

    /// <summary>
    /// Manual tool: it counts as stirring only on frames where its position changed.
    /// </summary>
    [SerializeField, Tooltip("铲子")]
    private UGUIDrag _blenderHand = null;

    [SerializeField]
    private RectTransform _bowl = null;

    /// <summary>
    /// The two triggers mark the phase: bowl on and mix off is the choosing phase, and mix on and
    /// bowl off is the mixing phase.
    /// </summary>
    [SerializeField]
    private GameObject _triggerMix = null;

    [SerializeField]
    private GameObject _triggerBowl = null;

    #endregion

    /// <summary>
    /// Opened on the first beginMix, reused on later entries and closed when mixing finishes.
    /// </summary>
    ProgressWidget _progress = null;
    /// <summary>
    /// Path prefix for the mixture images; the loop appends a stage number from 1 to 5 and ".png".
    /// </summary>
    string mixString = string.Empty;

    //记录混合时间
    private float time = 0;
    //是否已经选择合适工具丢进碗中
    bool sureTool = false;

    /// <summary>
    /// Set when this tool is picked up. During choosing it is cleared on release; after
    /// confirmation it stays set and selects this tool's branches.
    /// </summary>
    bool usingShellBreaking = false;
    bool usingBlender = false;

    /// <summary>
    /// True only while the chosen tool is inside the mix trigger; the loop checks it each iteration
    /// and exits when it is false.
    /// </summary>
    bool isBlending = false;
    /// <summary>
    /// Blender position from the loop's previous iteration; an equal current position means the
    /// hand is not stirring.
    /// </summary>
    Vector3 position = Vector3.one;
    /// <summary>
    /// Handle to the running loop so that beginMix can stop it before starting another.
    /// </summary>
    IEnumerator blending;

    public override void Init()
    {
        base.Init();
        // Enters the choosing phase, the only state in which isChooseTool returns true.
        _triggerBowl.SetActive(true);
        _triggerMix.SetActive(false);

       
        // Each tool init places its tool at its start point and clears canDrag; the Begin tweens
        // set canDrag again.
        shellBreakingInit();
        blenderHandInit();
        mixDataInit();
    }

    public override void Begin()
    {
        base.Begin();

        beginAnimation();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The trigger listener lives from enable to disable; the drag callbacks are subscribed in
        // Init and removed on disable.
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

  

    void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Try_automatic_mixer, 1f, 0.8f);
        // Both tools enter at the same time, and each becomes draggable when its own path ends.
        shellBreakingEnterAnimation();
        blenderHandEnterAnimation();
    }

    //食料
    void mixDataInit()
    {
        _mixture.gameObject.SetActive(false);

        // For a choice outside these six cases, mixString keeps its previous value.
        switch (Singleton<GameModel>.Instance.ChooseFood)
        {
            case CookieChooseMaterials.Candy:
                {
                    mixString = "CCATS1073/UI/cookie/2-4/candy/mixture";
                    break;
                }
            case CookieChooseMaterials.Chocolate:
                {
                    mixString = "CCATS1073/UI/cookie/2-4/chocolate/mixture";
                    break;
                }
            case CookieChooseMaterials.Greentea:
                {
                    mixString = "CCATS1073/UI/cookie/2-4/matcha/mixture";
                    break;
                }
            case CookieChooseMaterials.Strawberry:
                {
                    mixString = "CCATS1073/UI/cookie/2-4/strawberry/mixture";
                    break;
                }
            case CookieChooseMaterials.Vanilla:
                {
                    mixString = "CCATS1073/UI/cookie/2-4/vanilla/mixture";
                    break;
                }
            case CookieChooseMaterials.Lemon:
                {
                    mixString = "CCATS1073/UI/cookie/2-4/lemon/mixture";
                    break;
                }
        }
        // Stage 1 is shown first; blendingMaterials later replaces it with 2 to 5 as time rises.
        _mixture.url = mixString + "1.png";
        _mixture.LoadSprite();
    }


    #region 搅拌器
    void shellBreakingInit()
    {
        _shellBreaking.canDrag = false;
        // This point is the first point of the enter path and the target of the exit move, so the
        // tweens start without a jump.
        _shellBreaking.transform.localPosition = new Vector3(-645f, 101f, 0f);
        // Removing before adding keeps exactly one subscription when Init runs more than once.
        _shellBreaking.OnBeginDragAction -= shellBreakingDragBegin;
        _shellBreaking.OnEndDragAction -= shellBreakingDragEnd;
        _shellBreaking.OnBeginDragAction += shellBreakingDragBegin;
        _shellBreaking.OnEndDragAction += shellBreakingDragEnd;   
    }

    void shellBreakingEnterAnimation()
    {
        Vector3[] posi = new Vector3[8]{      
                new Vector3(-645f, 101f, 0f),
                new Vector3(-586f, 246f, 0f),
                new Vector3(-459f, 353f, 0f),
                new Vector3(-268f, 437f, 0f) ,
                new Vector3(5f, 490f, 0f),
                new Vector3(59f, 361f, 0f),
                new Vector3(-40f, 256f, 0f),
                new Vector3(-193f, 173f, 0f)
            };

        // The tool follows eight points over 1 s and ends at (-193,173), the rest spot that
        // blenderDragBegin also sends it back to.
        _shellBreaking.transform.DOLocalPath(posi, 1f).OnComplete(() =>
        {
            _shellBreaking.canDrag = true;
        });
    }

    void shellBreakingExitAnimation()
    {
        Vector3[] posi = new Vector3[8]{
                new Vector3(-193f, 173f, 0f) ,
                new Vector3(-40f, 256f, 0f),
                new Vector3(59f, 361f, 0f),
                new Vector3(5f, 490f, 0f),
                new Vector3(-268f, 437f, 0f),
                new Vector3(-459f, 353f, 0f),
                new Vector3(-586f, 246f, 0f),  
                new Vector3(-645f, 101f, 0f)
            };
        // The tool returns in a straight 1 s move to its start point.
        _shellBreaking.transform.DOLocalMove(new Vector3(-645f, 101f, 0f), 1f);
    }


    void shellBreakingDragBegin(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        if (!usingShellBreaking)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            usingShellBreaking = true;
            // While still choosing, picking this tool after the blender sends the blender back to
            // (124,178), the end of its enter path, and clears its flag, so only one tool is in
            // use.
            if (isChooseTool() && usingBlender)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great_choice);
                _blenderHand.transform.DOLocalMove(new Vector3(124f, 178f, 0f), 0.5f);
                usingBlender = false;
            }
        }
        else
        {
            // A drag on a tool already held confirms it. Time and Progress are reset to zero, the
            // trigger swap ends the choosing phase, and the blender leaves.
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
    }

    void shellBreakingDragEnd(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {    
        // During choosing, the release clears the flag, so the next drag takes the pick-up branch
        // again; after confirmation the flag survives and the release stops mixing below.
        if (isChooseTool())
        {
            usingShellBreaking = false;
        }

        if (usingShellBreaking)
        {
            // Clearing isBlending makes the running loop exit on its next iteration without
            // finishing, and the sprite goes back to blender2.png.
            isBlending = false;
            _shellBreaking.GetComponent<FrameAnimation>().Stop();
            _shellBreaking.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender2.png";
            _shellBreaking.GetComponent<DynamicAsset>().LoadSprite();

            StopCoroutine(blendingMaterials());
        }
    }
    #endregion

    #region 手动搅拌
    void blenderHandInit()
    {
        // The blender is re-parented under this step, and enabled is restored because finishing a
        // mix disables it.
        _blenderHand.dragingParentNode = this.GetComponent<RectTransform>();
        _blenderHand.transform.SetParent(this.transform);
        _blenderHand.enabled = true;
        _blenderHand.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        _blenderHand.canDrag = false;
        // Start position before the enter path, which begins at (547,-121).
        _blenderHand.transform.localPosition = new Vector3(619f, 0f, 0f);
        _blenderHand.OnBeginDragAction -= blenderDragBegin;
        _blenderHand.OnEndDragAction -= blenderDragEnd;
        _blenderHand.OnBeginDragAction += blenderDragBegin;
        _blenderHand.OnEndDragAction += blenderDragEnd;
    }

    void blenderHandEnterAnimation()
    {
        Vector3[] posi = new Vector3[4]{        
                new Vector3(547f, -121f, 0f),
                new Vector3(334f, -37f, 0f),
                new Vector3(200f, 73f, 0f),
                new Vector3(124f, 178f, 0f)
            };
      
        _blenderHand.gameObject.SetActive(true);
        // The tool turns to -20 degrees over 0.8 s while it follows the 1 s path.
        _blenderHand.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.8f);

        // The blender can be dragged once it has arrived, as the shell tool can.
        _blenderHand.transform.DOLocalPath(posi, 1f).OnComplete(() => _blenderHand.canDrag = true);
    }

    void blenderHandExitAnimation()
    {
        Vector3[] posi = new Vector3[4]{            
                new Vector3(124f, 178f, 0f),
                new Vector3(200f, 73f, 0f),
                new Vector3(334f, -37f, 0f),
                new Vector3(547f, -121f, 0f)
            };

        // The tool moves straight to (547,-121), the first point of its enter path, in 1 s.
        _blenderHand.transform.DOLocalMove(new Vector3(547f, -121f, 0f), 1f);    
    }


    void blenderDragBegin(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        if (!usingBlender)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            usingBlender = true;
            // The finger hint is hidden when the blender is picked up.
            FingerView.Instance.Hide();
            // Mirror of the shell tool's rule: while choosing, picking the blender sends the shell
            // tool back to (-193,173) and clears its flag.
            if (isChooseTool() && usingShellBreaking)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great_choice);
                _shellBreaking.transform.DOLocalMove(new Vector3(-193f, 173f, 0f), 0.5f);
                usingShellBreaking = false;
            }
        }
        else
        {
            // Confirming the blender resets the progress, switches to the mix trigger and sends
            // the shell tool away.
            if (!sureTool)
            {
                time = 0;
                Singleton<GameModel>.Instance.Progress = 0;
                _triggerMix.gameObject.SetActive(true);
                _triggerBowl.SetActive(false);
              
                shellBreakingExitAnimation();
              
                sureTool = true;
            }
            _blenderHand.GetComponent<DragTrigger>().send = false;
        }
    }

    void blenderDragEnd(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        // As with the shell tool, the flag is cleared only during choosing.
        if (isChooseTool())
        {
            usingBlender = false;
        }

        if (usingBlender)
        {
            // A release during mixing ends the loop on its next iteration and restores
            // blender.png.
            isBlending = false;
            _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
            _blenderHand.GetComponent<DynamicAsset>().LoadSprite();

            StopCoroutine(blendingMaterials());
        }
    }
    #endregion

    /// <summary>
    /// Runs on every entry into the mix trigger. Below 0.5 the first stage is not yet passed, so
    /// the raw materials animate; from 0.5 on, the mixture animates instead.
    /// </summary>
    void beginMix()
    {
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing);

        // The widget is opened only once per step and kept for re-entries.
        if (_progress == null)
        {
            _progress = WidgetManager.OpenWidget<ProgressWidget>();
        }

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
        // The loop started by an earlier entry is stopped: within its 0.1 s start wait it would
        // not see that the tool had left, and two loops would mix.
        if (blending != null) StopCoroutine(blending);
        blending = blendingMaterials();
        StartCoroutine(blending);
    }

    /// <summary>
    /// Advances mixing frame by frame. On a stirring frame time grows by Time.deltaTime/5, so
    /// reaching 4.8 takes 24 s of stirring; at 60 fps each frame adds about 0.0033. The progress
    /// bar shows time/4.8.
    /// </summary>
    IEnumerator blendingMaterials()
    {
        bool rePlaying = false;
        bool isNotMove = false;
        bool isPlaying = false;
        bool finish = false;
        // Waits 0.1 s of real time so the loop starts after the trigger entry that launched it.
        yield return new WaitForSecondsRealtime(0.1f);

        // The loop ends by break, either at 4.8 on finish or when isBlending is false; 5.1 lies
        // above the finish value.
        while (time <= 5.1f)
        {
            // The tool left the mix trigger or was released. Sound and scales are reset, and the
            // raw materials return if the first stage was not passed; finish stays false, so no
            // exit sequence runs.
            if (!isBlending)
            {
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

            // The automatic tool counts as stirring on every frame.
            if (usingShellBreaking)
            {
                isNotMove = false;
            }
            else
            {
                // An unchanged position means the hand is holding still. Animation and sound
                // pause, and rePlaying is cleared so the next moving frame restarts them.
                if (position == _blenderHand.transform.localPosition)
                {   
                    position = _blenderHand.transform.localPosition;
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
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
                }
                else
                {
                    isNotMove = false;
                    // Sound and animation restart only on the first moving frame after a pause.
                    if (!rePlaying)
                    {
                        AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing);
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
                // Stores the position for the next iteration's comparison.
                position = _blenderHand.transform.localPosition;
            }

       

            if (!isNotMove)
            {
                time += Time.deltaTime / 5f;
                _progress.SetProgress(time / 4.8f);
                // Finish: only the tool in use gets its idle sprite back, its UGUIDrag disabled
                // and BackPosition called.
                if (time >= 4.8f)
                {
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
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
                    }
                    else if (usingBlender)
                    {
                        _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
                        _blenderHand.GetComponent<DynamicAsset>().LoadSprite();
                        _blenderHand.enabled = false;
                        _blenderHand.BackPosition();
                    }
                    break;
                }

                // Stages are checked from the highest threshold down: above 4 shows 5.png, above 3
                // shows 4.png, above 2 shows 3.png and above 1 shows 2.png. For example, time 2.5
                // fails the 4 and 3 checks and shows 3.png; each branch waits one frame.
                if (time > 4f)
                {
                     _mixture.url = mixString + "5.png";
                    _mixture.LoadSprite();
                    yield return null;
                    continue;
                }
                else if (time > 3f)
                {
                    _mixture.url = mixString + "4.png";
                    _mixture.LoadSprite();
                    yield return null;
                    continue;
                }
                else if (time > 2f)
                {
                    _mixture.url = mixString + "3.png";
                    _mixture.LoadSprite();
                    yield return null;
                    continue;
                }
                else if (time > 1f)
                {
                    _mixture.url = mixString + "2.png";
                    _mixture.LoadSprite();
                    yield return null;
                    continue;
                }
                else if (time > 0.5f)
                {
                    _materials.gameObject.SetActive(false);
                    _mixture.gameObject.SetActive(true);
                    // isPlaying is local, so a loop restarted by re-entering the trigger while
                    // time is between 0.5 and 1 plays the voice line again.
                    if (!isPlaying)
                    {
                        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Keep_stirring_until_its_even);
                        _mixture.GetComponent<ScaleAnimation>().Play();
                        isPlaying = true;
                    }
                    _mixture.url = mixString + "1.png";
                    _mixture.LoadSprite();
                    yield return null;
                    continue;
                }
            }
            // Frames that are not counted, or that stay at or below 0.5, also wait one frame.
            yield return 0;
        }

        // Runs only after a completed mix, not after an early exit.
        if (finish)
        {
            if (usingShellBreaking)
            {
                shellBreakingExitAnimation();
            }
            else if (usingBlender)
            {
                blenderHandExitAnimation();
            }
            _progress.Close(true);

            // After a 1.2 s delay the bowl rises to (-351,841) over 1.5 s; it is then hidden and
            // the finish message ends the step.
            SetTimeout.add(1.2f, () =>
            {
                Vector3[] posi = new Vector3[6]{
                new Vector3(-108f, -106f, 0f),
                new Vector3(125f, 6f, 0f),
                new Vector3(272f, 133f, 0f),
                new Vector3(152f, 379f, 0f),
                new Vector3(-93f, 594f, 0f),
                new Vector3(-351f, 841f, 0f)
                };
                _bowl.DOLocalMove(new Vector3(-351f, 841f, 0f), 1.5f).OnComplete(() =>
                {
                    _bowl.gameObject.SetActive(false);
                    base.SendFinishMessage();
                });
            }, true);
        }
    }

    bool isChooseTool()
    {
        // True only in the choosing phase set by Init; confirming a tool makes it false for the
        // rest of the step.
        if (!_triggerMix.activeSelf && _triggerBowl.activeSelf)
        {
            return true;
        }
        return false;
    }

    void dragTriggerHandler(bool status, string trigger)
    {
        // On a true status the trigger name picks the action; on false, the tool in use stops
        // mixing. The blender is checked before the shell tool in each branch.
        if (status)
        {
            if (trigger == "trigger_bowl")
            {
                // The tool snaps into the bowl with UGUIDrag disabled during the 0.5 s move, then
                // is re-enabled with raycastTarget on when the move completes.
                if (usingBlender)
                {
                    _blenderHand.enabled = false;
                    _blenderHand.transform.DOLocalMove(new Vector3(15f, -67f, 0), 0.5f).OnComplete(()=>
                    {
                        _blenderHand.enabled = true;
                        _blenderHand.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
                    });
                }
                else if (usingShellBreaking)
                {
                    _shellBreaking.enabled = false;
                    _shellBreaking.transform.DOLocalRotate(Vector3.zero, 0.4f);
                    _shellBreaking.transform.DOLocalMove(new Vector3(-23, -54, 0), 0.5f).OnComplete(()=>
                    {
                        _shellBreaking.enabled = true;
                        _shellBreaking.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
                    });
                }
            }
            else if (trigger == "trigger_mix")
            {
                // isBlending is set before beginMix so that the loop sees it true after its 0.1 s
                // wait.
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
        }
        else
        {
            // Clearing isBlending ends the loop on its next iteration; the progress made is kept
            // in time for the next entry.
            if (usingBlender)
            {
                _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
                _blenderHand.GetComponent<DynamicAsset>().LoadSprite();
                isBlending = false;
            }
            else if (usingShellBreaking)
            {
                isBlending = false;
                _shellBreaking.GetComponent<FrameAnimation>().Stop();
                _shellBreaking.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender2.png";
                _shellBreaking.GetComponent<DynamicAsset>().LoadSprite();               
            }
        }
    }
}
