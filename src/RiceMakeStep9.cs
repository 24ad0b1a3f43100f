/*
 * Runs one cooking step as a chain of tweens and callbacks. The soup container slides in, a click
 * tips it to pour while a fill animation plays, and then it slides out as the spatula slides in.
 * Stirring is driven by the "UguiDragTrigger" message, which sets fry, and by the liquiMix
 * coroutine, which adds frame time to a total kept in time across separate stirs. At 5 seconds the
 * spatula leaves, its drag handlers are removed and "GameFinishStep" is sent with this step's
 * number.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class RiceMakeStep9 : BaseStep
{

    [SerializeField]
    private RectTransform _soup;

    [SerializeField]
    private Button _soupButton;

    [SerializeField]
    private ImageFillAnimation _soupAnimation;

    [SerializeField]
    private FrameAnimation _soupEffect;

    [SerializeField]
    private GameObject _panSoup;

    [SerializeField]
    [Tooltip("铲子")]
    private UGUIDrag _spatula;

    [SerializeField]
    private RectTransform _materials;   //动效


    [SerializeField]
    private DynamicAsset _materialsState;  //状E图片
    /// <summary>
    /// Set by the "UguiDragTrigger" message and cleared when the spatula is let go; true while the
    /// spatula is reported inside the pan trigger.
    /// </summary>
    private bool fry = false;

    /// <summary>
    /// Seconds of stirring added up by liquiMix and never reset in this class, so pauses keep
    /// earlier progress; 0, past 2 and 5 pick the voice line, the image swap and the end.
    /// </summary>
    private float time;

    /// <summary>
    /// The running stir loop, stopped before another one starts.
    /// </summary>
    private Coroutine mixing;

    /// <summary>
    /// Anchored positions for the spatula's first child, differing only in the sign of y: _maskIn
    /// while stirring inside the pan, _maskOut otherwise.
    /// </summary>
    private Vector3 _maskIn = new Vector3(-106, 106, 0);
    private Vector3 _maskOut = new Vector3(-106, -106, 0);



    public override void Init()
    {
        base.Init();

        //设置进度
        Singleton<GameModel>.Instance.Progress = 0;
        // The drag handlers subscribed here are removed only when stirring finishes, in liquiMix's
        // final callback.
        _soupButton.onClick.AddListener(soupButtonClickHandler);
        _spatula.GetComponent<DragTrigger>().send = false;

        _spatula.OnBeginDragAction += dragBegin;
        _spatula.OnEndDragAction += dragEnd;
        _spatula.OnDragAction += draging;
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed on each enable and removed on disable, so a disabled step ignores spatula
        // trigger reports.
        Messenger.AddListener<bool>("UguiDragTrigger", dragIsInTrigger);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool>("UguiDragTrigger", dragIsInTrigger);
    }



    /// <summary>
    /// 锅铲下去
    /// </summary>
    void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        // The soup slides in over 1.2 s through four points, from (-646,0) to (15,296); the finger
        // hint appears only once it arrives.
        Vector3[] points = new Vector3[] { new Vector3(-646, 0, 0), new Vector3(-454, 266, 0), new Vector3(-265, 427, 0), new Vector3(15, 296, 0) };
        _soup.DOLocalPath(points, 1.2f, PathType.Linear).OnComplete(() =>
        {
            //show finger tutor
            FingerView.Instance.ShowFinger(_soup.transform.position);
        });
    }

    /// <summary>
    /// 锅到底
    /// </summary>
    void soupButtonClickHandler()
    {
        // Turning the button off keeps a second click from starting the pour again.
        _soupButton.enabled = false;
        FingerView.Instance.Hide();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _soup.DOLocalMove(new Vector3(-160f, 236f, 0f), 0.6f, false);
        // The 0.6 s move and the 0.8 s tilt run together, and the pour starts when the longer tilt
        // completes.
        _soup.DOLocalRotate(new Vector3(0, 0, -80), 0.8f).OnComplete(() =>
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringJuice, 1);
            _soupEffect.gameObject.SetActive(true);
            _panSoup.transform.SetAsLastSibling();
            //这里要开启刚刚的物体
            _panSoup.gameObject.SetActive(true);
            // Set before Play so it is in place when the fill ends; it undoes the tilt and returns
            // the soup to (-646,0), the start of its entry path, before the spatula comes in.
            _soupAnimation.OnFinish = () =>
            {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringJuice);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great);
                _soupEffect.gameObject.SetActive(false);

                _soup.DOLocalRotate(Vector3.zero, 0.5f);
                _soup.DOLocalMove(new Vector3(-646, 0, 0), 1f, false).OnComplete(() =>
                {
                    spatulaEnterAnimation();
                });
            };

            _soupAnimation.Play();
        });
    }

    /// <summary>
    /// 铲子移动
    /// </summary>
    void spatulaEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        // The spatula travels for 1.5 s from (608,0) to (-118,308), and it stays undraggable and
        // ignored by raycasts until it arrives.
        Vector3[] points = new Vector3[] { new Vector3(608, 0, 0), new Vector3(547, 128, 0), new Vector3(433, 248, 0), new Vector3(327, 326, 0), new Vector3(-118, 308, 0) };
        _spatula.gameObject.gameObject.SetActive(true);
        _spatula.transform.DOLocalPath(points, 1.5f, PathType.Linear).OnComplete(() =>
        {
            _spatula.enabled = true;
            _spatula.GetComponent<Image>().raycastTarget = true;
            FingerView.Instance.ShowFingerMove(_spatula.transform.position, _panSoup.transform.position);
        });
    }

    private void dragBegin(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        FingerView.Instance.Hide();

    }

    private void dragEnd(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        // Letting go ends the stirring, hides the stir visual and returns both material images to
        // scale 1.
        fry = false;
        _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskOut;
        _materials.GetComponent<ScaleAnimation>().Stop();
        _materialsState.GetComponent<ScaleAnimation>().Stop();
        _materials.transform.localScale = Vector3.one;
        _materialsState.transform.localScale = Vector3.one;
    }

    private void draging(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        // Each drag update puts the first child where the last trigger report says it belongs.
        if (fry == true)
        {
            _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskIn;
        }
        else
        {
            _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskOut;
        }
    }

    private void dragIsInTrigger(bool status)
    {
        fry = status;
        // Stirring reacts only while GameModel Progress is below 1, which Init sets to 0; at any
        // higher value the spatula just shows _maskOut.
        if (Singleton<GameModel>.Instance.Progress < 1)
        {
            if (fry == true)
            {
                _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskIn;
                // The voice prompt plays only while no stirring time has been counted yet, as on
                // the first touch of the pan.
                if (time == 0)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Keep_stirring_until_its_even);
                }
                //播放动效
                if (mixing != null)
                {
                    StopCoroutine(mixing);
                }
                // Stopping the running loop first keeps a single liquiMix adding Time.deltaTime
                // each frame; two loops would fill time twice as fast.
                mixing = StartCoroutine(liquiMix());
            }
            else
            {
                _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskOut;
                StopCoroutine(liquiMix());
                _materials.transform.localScale = Vector3.one;
                _materialsState.transform.localScale = Vector3.one;
            }
        }
        else
        {
            _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskOut;

        }
    }

    /// <summary>
    /// 搅拌动效
    /// </summary>
    /// <returns></returns>
    private IEnumerator liquiMix()
    {
        _materialsState.GetComponent<ScaleAnimation>().isAutoPlay = true;
        // Below 2 seconds the _materials image shows and _materialsState is hidden; from 2 on,
        // _materialsState shows the pan9 sprite instead.
        if (time < 2)
        {
            _materials.gameObject.SetActive(false);
            _materials.GetComponent<ScaleAnimation>().isAutoPlay = true;
            _materials.gameObject.SetActive(true);
            _materialsState.gameObject.SetActive(false);
        }
        else
        {
            _materials.gameObject.SetActive(false);
            _materialsState.gameObject.SetActive(false);
            _materialsState.url = "CCATS1073/UI/rice/3/pan9.png";
            _materialsState.LoadSprite();
            _materialsState.gameObject.SetActive(true);
        }
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing, 1);

        // This 0.1 s wait uses real time, so timeScale does not affect it, and it is not added to
        // time.
        yield return new WaitForSecondsRealtime(0.1f);
        // finish stays true only if the loop ends by reaching 5 seconds; leaving the pan sets fry
        // false, which clears finish and breaks out.
        bool finish = true;
        while (time < 5)
        {
            if (fry == false)
            {
                _materials.GetComponent<ScaleAnimation>().Stop();
                _materialsState.GetComponent<ScaleAnimation>().Stop();
                finish = false;
                break;
            }
            // For example, at 60 frames per second each frame adds about 0.0167, so about 300
            // stirring frames reach 5.
            time += Time.deltaTime;
            // Past 2 seconds, every frame keeps _materials hidden and _materialsState on the pan9
            // sprite.
            if (time > 2)
            {
                _materials.gameObject.SetActive(false);
                _materialsState.url = "CCATS1073/UI/rice/3/pan9.png";
                _materialsState.LoadSprite();
                _materialsState.gameObject.SetActive(true);
            }
            yield return 0;
        }
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
        if (finish == true)
        {
            // The spatula's UGUIDrag component is turned off before it slides back to (608,0),
            // where its entry path began.
            _spatula.enabled = false;
            _materials.GetComponent<ScaleAnimation>().Stop();
            _materialsState.GetComponent<ScaleAnimation>().Stop();
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding, 1f, 1f);
            _spatula.transform.DOLocalMove(new Vector3(608, 0, 0), 0.8f).OnComplete(() =>
            {
                // The handlers come off only after the slide-out, and the step then reports
                // completion with its StepNumber.
                _spatula.OnBeginDragAction -= dragBegin;
                _spatula.OnEndDragAction -= dragEnd;
                _spatula.OnDragAction -= draging;
                _spatula.gameObject.SetActive(false);
                //下一步
                Messenger.DispatchEvent("GameFinishStep", this.StepNumber);

            });

        }
    }
}
