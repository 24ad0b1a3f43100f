/*
 * Runs the rolling-pin step: a chopping board slides in, a stick drops onto it, and rolling the
 * stick over the dough advances the dough through seven pictures until it is done. Init loads the
 * flavour-specific first picture and subscribes to the stick's drag events, and Begin chains the
 * entry tweens. A "UguiDragTriggers" message starts or stops rolling, and beginMix then runs the
 * makingMaterials coroutine, which advances the shared time value and swaps pictures. Update
 * wobbles the stick while rolling. On completion the stick and board tween out and the step sends
 * its finish message.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.EventSystems;

/// <summary>
/// 使用擀面杖擀开面棒
/// </summary>
public class CookieMakeStep5 : BaseStep
{
    [SerializeField]
    private RectTransform _chopingBoard;
    [SerializeField]
    private DynamicAsset _doughBack;
    [SerializeField]
    private DynamicAsset _dough;
    [SerializeField]
    private UGUIDrag _stick;

    /// <summary>
    /// Opened by beginMix on the first rolling contact and closed by makingMaterials when rolling
    /// completes.
    /// </summary>
    private ProgressWidget _progress;

    /// <summary>
    /// True while the stick is rolling over the dough; the drag-trigger message sets it, and
    /// stopping, drag end or completion clear it. Update and makingMaterials both read it each
    /// frame.
    /// </summary>
    bool isMaking = false;
    /// <summary>
    /// Rolling progress, which grows at one third of real time. It is reset to 0 only when the
    /// stick finishes its entry tween, so leaving the dough and coming back resumes from the stored
    /// value.
    /// </summary>
    float time = 0;

    /// <summary>
    /// dough用到的字符串
    /// </summary>
    private string mixString = string.Empty;

    /// <summary>
    /// Seconds since Update last flipped the stick's scale.
    /// </summary>
    float makingTime = 0;
    /// <summary>
    /// Mirrors the stick on its Y axis; Update alternates it with Vector3.one to make the stick
    /// wobble while rolling.
    /// </summary>
    Vector3 stickChange = new Vector3(1, -1, 1);
    bool forward = true;
    /// <summary>
    /// Holds the running rolling coroutine so beginMix can stop it before starting another.
    /// </summary>
    IEnumerator making;

    public override void Init()
    {
        base.Init();

        mixDataInit();

        // Start positions for the entry tweens; the exit tweens return the board and stick to
        // these same values.
        _chopingBoard.transform.localPosition = new Vector3(-800, 0, 0);
        _stick.transform.localPosition = new Vector3(0, 633, 0); 
        // These handlers are detached in OnDisable, while the message listener is paired with
        // OnEnable.
        _stick.OnBeginDragAction += stickDragBegin;
        _stick.OnEndDragAction += stickDragEnd;
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
        _stick.OnBeginDragAction -= stickDragBegin;
        _stick.OnEndDragAction -= stickDragEnd;
    }
    /// <summary>
    /// 开始动画
    /// </summary>
    private void beginAnimation()
    {
        chopingBoardEnterAnimation();
    }

    /// <summary>
    /// 初始化混合材料用到的字符
    /// </summary>
    private void mixDataInit()
    {
        _dough.gameObject.SetActive(true);
        // Picks the path prefix for the chosen flavour; a stage number and ".png" are appended to
        // it, "1.png" here and up to "7.png" in makingMaterials.
        switch (Singleton<GameModel>.Instance.ChooseFood)
        {
            case CookieChooseMaterials.Candy:
                mixString = "CCATS1073/UI/cookie/5/dough_candy";
                break;
            case CookieChooseMaterials.Chocolate:
                mixString = "CCATS1073/UI/cookie/5/dough_dark_chocolate";
                break;
            case CookieChooseMaterials.Greentea:
                mixString = "CCATS1073/UI/cookie/5/dough_green_tea";
                break;
            case CookieChooseMaterials.Strawberry:
                mixString = "CCATS1073/UI/cookie/5/dough_strawberry";
                break;
            case CookieChooseMaterials.Vanilla:
                mixString = "CCATS1073/UI/cookie/5/dough_original";
                break;
            case CookieChooseMaterials.Lemon:
                mixString = "CCATS1073/UI/cookie/5/dough_lemon";
                break;
        }
        _dough.url = mixString + "1.png";
        _dough.LoadSprite();
        _doughBack.url = "CCATS1073/UI/cookie/5/dough1.png";
        _doughBack.LoadSprite();
    }
    /// <summary>
    /// 砧板移入
    /// </summary>
    private void chopingBoardEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_BreadFall, 1, 0, true);
        // Entry chain: the board slides in for 1 s, then stickEnterAnimation drops the stick for
        // another 1 s.
        _chopingBoard.transform.DOLocalMove(Vector3.zero, 1f).OnComplete(() =>
        {
            stickEnterAnimation();
        });
    }
    /// <summary>
    /// 砧板移出
    /// </summary>
    private void chopingBoardExitAnimation()
    {
        _chopingBoard.transform.DOLocalMove(new Vector3(-800, 0, 0), 1f).OnComplete(() =>
        {
            SendFinishMessage();
        });
    }

    private void stickEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_RollingPinFall, 1, 0, true);
        _stick.transform.DOLocalMove(new Vector3(0, 332, 0), 1f).OnComplete(() =>
        {
            // Progress restarts from zero only here, after a fresh entry, not on each new rolling
            // contact.
            time = 0;
            Singleton<GameModel>.Instance.Progress = 0;
            // Shows a finger hint moving from the stick to the dough until the player grabs the
            // stick.
            FingerView.Instance.ShowFingerMove(_stick.transform.position, _dough.transform.position, 5, 1);
        });
    }

    private void stickExitAnimation()
    {
        _stick.transform.DOLocalMove(new Vector3(0, 633, 0), 1f).OnComplete(() =>
        {
            chopingBoardExitAnimation();
        });
    }

    private void stickDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
    }

    private void stickDragEnd(UGUIDrag g, PointerEventData b)
    {
        // Releasing the stick stops rolling and restores its scale, its rotation, the dough back's
        // scale and the wobble phase, but keeps time so progress is not lost.
        isMaking = false;
        makingTime = 0;
        _stick.transform.localScale = Vector3.one;
        _stick.transform.localEulerAngles = Vector3.zero;
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_RollingPin);
        forward = true;
        _doughBack.GetComponent<ScaleAnimation>().Stop();
        _doughBack.transform.localScale = Vector3.one;
        StopCoroutine(makingMaterials());
    }
	
    private void dragTriggerHandler(bool status, string trigger)
    {
        // True starts rolling and false stops it, whatever the trigger name is.
        if (status)
        {
            isMaking = true;
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_RollingPin, 1, true);
            beginMix();
        }
        else
        {
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_RollingPin);
            isMaking = false;
            makingTime = 0;
            _doughBack.transform.localScale = Vector3.one;
            // While the stick is still held, its rotation is kept so a return to the dough carries
            // on in the same orientation.
            if (!_stick.isDragging)
                _stick.transform.localEulerAngles = Vector3.zero;
            forward = true;
            StopCoroutine(makingMaterials());
        }
    }

    /// <summary>
    /// 开始混合材料
    /// </summary>
    private void beginMix()
    {
        // The widget is opened only once and reused for later contacts.
        if (_progress == null)
        { 
            _progress = WidgetManager.OpenWidget<ProgressWidget>();
        }
        _doughBack.GetComponent<ScaleAnimation>().Play();
        // Restores the quarter turn that stage 4 applies, so a contact starting at time 3.5 or
        // later shows the stick turned at once.
        if (time >= 3.5f)
            _stick.transform.localEulerAngles = new Vector3(0, 0, 90f);
        else
            _stick.transform.localEulerAngles = Vector3.zero;
        // The loop started by an earlier entry is stopped: before its next frame it would not see
        // that the stick had left, and two loops would roll.
        if (making != null) StopCoroutine(making);
        making = makingMaterials();
        StartCoroutine(making);
    }

    /// <summary>
    /// 擀面
    /// </summary>
    IEnumerator makingMaterials()
    {
        bool finish = false;
        // The first tick runs at the end of the frame in which the coroutine starts.
        yield return new WaitForEndOfFrame();
        while (time < 7.5f)
        {
            // Example: time grows by a third of each frame's seconds, so reaching 7 takes 21 s of
            // rolling; the bar shows time/6.8, e.g. 0.5 at time 3.4.
            time += Time.deltaTime/3f;
            _progress.SetProgress(time/6.8f);
            // The bar has already advanced on this tick before the stop is seen.
            if (!isMaking)
            {
				_doughBack.GetComponent<ScaleAnimation> ().Stop ();
				_doughBack.transform.localScale = Vector3.one;
                break;
            }
            // Completion locks the stick against further dragging, resets its rotation and swaps
            // the rolling loop sound for a ding.
            if (time >= 7f)
            {
				_doughBack.GetComponent<ScaleAnimation> ().Stop ();
				_doughBack.transform.localScale = Vector3.one;
				_stick.enabled = false;
				_stick.canDrag = false;
				isMaking = false;
                _stick.transform.localEulerAngles = Vector3.zero;
                finish = true;
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_RollingPin);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding, 1, 0, true);
                break;
            }
            else if (time >= 6.5f)
            {
                _dough.url = mixString + "7.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough7.png";
                _doughBack.LoadSprite();
            }
            else if (time >= 5.5f)
            {
                _dough.url = mixString + "6.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough6.png";
                _doughBack.LoadSprite();
            }
            else if (time >= 4.5f)
            {
                _dough.url = mixString + "5.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough5.png";
                _doughBack.LoadSprite();
            }
            else if (time >= 3.5f)
            {
                // Turns the stick a quarter turn only once, on entering stage 4, rather than on
                // every frame.
                if (_stick.transform.localEulerAngles == Vector3.zero)
                    _stick.transform.localEulerAngles = new Vector3(0, 0, 90f);
                _dough.url = mixString + "4.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough4.png";
                _doughBack.LoadSprite();
            }
            else if (time >= 2.5f)
            {
                _dough.url = mixString + "3.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough3.png";
                _doughBack.LoadSprite();
            }
            else if (time >= 1.5f)
            {
                _dough.url = mixString + "2.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough2.png";
                _doughBack.LoadSprite();
            }
            else if (time >= 0.5f)
            {
                _dough.url = mixString + "1.png";
                _dough.LoadSprite();
                _doughBack.url = "CCATS1073/UI/cookie/5/dough1.png";
                _doughBack.LoadSprite();
            }

            yield return null;
        }

        // Only a finished roll closes the bar and starts the exit chain; a roll that was stopped
        // leaves everything in place for the next contact.
        if (finish)
        {
            _progress.Close(true);
            stickExitAnimation();
        }
    }

    void Update()
    {
        // Flips the stick every 0.2 s while rolling: at 60 fps that is about every 12 frames, so a
        // full cycle takes 0.4 s.
        if (isMaking)
        {
            makingTime += Time.deltaTime;
            if (makingTime >= 0.2)
            {
                if (forward)
                    _stick.transform.localScale = stickChange;
                else
                    _stick.transform.localScale = Vector3.one;
                makingTime = 0;
                forward = !forward;
            }
        }
    }
}
