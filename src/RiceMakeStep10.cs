/*
 * Cooking step. Init moves the drag cover and the fog animation under this step; Begin slides the
 * cover in and points the hint finger at it. When the "UguiDragTrigger" message reports true while
 * GameModel.Progress is below 1, the cover is locked, slid onto the pan, and cooking starts.
 * Update advances a timer at double speed and swaps the pan sprite at 10, 20 and 30. At 30,
 * finishAniamtion closes the progress widget, slides the cover away and dispatches
 * "GameFinishStep".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class RiceMakeStep10 : BaseStep
{
    [SerializeField] private UGUIDrag _dragCover;

    [SerializeField] private RectTransform _materials;

    [SerializeField] private DynamicAsset _materialsState;

    [SerializeField] private FrameAnimation _fogAniamtion;


    private bool fry;
    private ProgressWidget _progress;
    private bool cooking;
    /// <summary>
    /// time grows by twice deltaTime, so reaching 30 takes about 15 real seconds; the progress bar
    /// shows time/30.
    /// </summary>
    private float time;

    public override void Init()
    {
        base.Init();
        _dragCover.gameObject.SetActive(true);
        // After reparenting, the DOLocalMove targets below are in this step's local space.
        _dragCover.transform.SetParent(this.transform);
        _dragCover.OnBeginDragAction += delegate(UGUIDrag arg1, PointerEventData arg2)
        {
            FingerView.Instance.Hide();
        };
        _fogAniamtion.transform.SetParent(this.transform);
        // Placing the fog as the first sibling draws it behind the step's other children.
        _fogAniamtion.transform.SetAsFirstSibling();
        _fogAniamtion.transform.localPosition=new Vector3(21,-30,0);

    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1, 0, true);
        _dragCover.transform.DOLocalMove(new Vector3(-17, 371, 0), 0.8f).OnComplete(() =>
        {
            FingerView.Instance.ShowFinger(_dragCover.transform.position);

        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The listener is added in OnEnable and removed in OnDisable, so only an enabled step
        // reacts to drag messages.
        Messenger.AddListener<bool>("UguiDragTrigger", dragIsInTrigger);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool>("UguiDragTrigger", dragIsInTrigger);
    }

    private void dragIsInTrigger(bool status)
    {
        fry = status;
        if (Singleton<GameModel>.Instance.Progress < 1f)
        {
            if (fry)
            {
                // Disabling the drag component stops further dragging once the cover is accepted;
                // a false status changes nothing but fry.
                _dragCover.enabled = false;
                _dragCover.transform.DOLocalMove(new Vector3(0, -100, 0), 0.8f).OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_SlideOpen, 1, 0, true);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Simmer_15_minutes, 1,0.8f, true);
                    startCooking();
                });
            }
        }
    }

    private void startCooking()
    {
        // Autoplay is turned off and the scale is reset to one, so the pan shows at normal size
        // during cooking.
        _materialsState.GetComponent<ScaleAnimation>().isAutoPlay = false;
        _progress = WidgetManager.OpenWidget<ProgressWidget>(null, true);
        _materialsState.GetComponent<ScaleAnimation>().Stop();
        _materialsState.transform.localScale = Vector3.one;
        _materialsState.gameObject.SetActive(true);
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_FreezerRunning, 1, true, false);
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_WaterBubbles, 1, true, false);
        cooking = true;
        _fogAniamtion.gameObject.SetActive(true);
    }

    private void Update()
    {
        // The thresholds are checked from largest down, so only the highest reached state applies.
        // Example: at time 12 the pan9 sprite and fog frame 1 show with _materials hidden; at 25
        // it is pan10 and fog frame 0.
        if (cooking)
        {
            time += Time.deltaTime*2;
            _progress.SetProgress(time / 30);
            if (time >= 30)
            {
                _materialsState.url = "CCATS1073/UI/rice/3/pan11.png";
                _materialsState.LoadSprite();
                // Clearing cooking stops the Update branch, so the finish sequence runs once.
                cooking = false;
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FreezerRunning);
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_WaterBubbles);
                finishAniamtion();
            }
            else if (time >= 20)
            {
                _fogAniamtion.SetFrame(0);
                _materialsState.url = "CCATS1073/UI/rice/3/pan10.png";
                _materialsState.LoadSprite();
            }
            else if (time >= 10)
            {
                _fogAniamtion.SetFrame(1);
                _materials.gameObject.SetActive(false);
                _materialsState.gameObject.SetActive(true);
                _materialsState.url = "CCATS1073/UI/rice/3/pan9.png";
                _materialsState.LoadSprite();
            }
        }
    }

    private void finishAniamtion()
    {
        _fogAniamtion.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding, 1, 0, true);
        // The progress widget closes right away, but the step finish is dispatched only after the
        // cover's 1 s slide out to x=-726.
        _progress.Close(true);
        _materialsState.GetComponent<ScaleAnimation>().isAutoPlay = false;
        _materialsState.GetComponent<ScaleAnimation>().Stop();
        _materials.GetComponent<ScaleAnimation>().isAutoPlay = false;
        _dragCover.transform.DOLocalMove(new Vector3(-726, 371, 0), 1f).OnComplete(() =>
        {
            Messenger.DispatchEvent<int>("GameFinishStep", StepNumber);
        });
    }
}
