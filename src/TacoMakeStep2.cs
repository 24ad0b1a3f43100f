/*
 * Runs the second taco-making step as a tap-driven sequence for taco type 1. A plate and a rolled
 * taco slide in along paths, the player taps the flat taco and then the rolled one, and a frame
 * animation plays before both pieces leave and the step reports that it is finished. Init must run
 * before Begin, because Init places the pieces at the first points of the slide-in paths, wires
 * both click handlers and disables the buttons. Each animation's completion callback enables the
 * next button and moves the finger hint there. For taco type 2, the step finishes as soon as it
 * begins.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 做捲餅步骤2
/// </summary>
public class TacoMakeStep2 : BaseStep {
    /// <summary>
    /// 卷饼图片 水滴形状
    /// </summary>
    [SerializeField] private RectTransform _taco1Parent;

    /// <summary>
    /// 盘子
    /// </summary>
    [SerializeField] private RectTransform _plate1;

    /// <summary>
    /// 盘子
    /// </summary>
    [SerializeField] private RectTransform _plate1Plate;

    /// <summary>
    /// 卷饼
    /// </summary>
    [SerializeField] private RectTransform _taco1;

    /// <summary>
    /// 卷起的卷饼
    /// </summary>
    [SerializeField] private RectTransform _taco1_clip;

    public override void Init() {
        base.Init();
        if (Singleton<GameModel>.Instance.TacoType == 1) {
            _taco1Parent.gameObject.SetActive(true);
            _plate1.transform.localPosition = new Vector3(-656, 159, 0);
            _taco1_clip.transform.localPosition = new Vector3(-661, 205, 0);
            _taco1_clip.GetComponent<Button>().onClick.AddListener(taco1ClipButtonClickHandler);
            // The listeners are attached once here, but the buttons stay disabled until the
            // slide-in animations finish, so early taps do nothing.
            _taco1_clip.GetComponent<Button>().enabled = false;
            _taco1_clip.gameObject.SetActive(false);

            _taco1.GetComponent<Button>().onClick.AddListener(taco1ButtonClickHandler);
            _taco1.GetComponent<Button>().enabled = false;
        }
    }

    public override void Begin() {
        base.Begin();
        beginAnimation();
    }

    private void beginAnimation() {
        if (Singleton<GameModel>.Instance.TacoType == 1)
            type1BeginAnimation();
        else if (Singleton<GameModel>.Instance.TacoType == 2) {
            SendFinishMessage();
        }
    }

    /// <summary>
    /// 类型1 开始动画
    /// </summary>
    private void type1BeginAnimation() {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        // These are local-space points, and the first one equals the plate position set in Init,
        // so the path starts without a jump.
        Vector3[] pats = {
            new Vector3(-656, 159, 0),
            new Vector3(-534, 292, 0),
            new Vector3(-335, 408, 0),
            new Vector3(-102, 329, 0),
            new Vector3(42, 215, 0),
            new Vector3(76, 63, 0),
            new Vector3(-54, -108, 0)
        };

        _plate1.DOLocalPath(pats, 1f).OnComplete(() => {
            _taco1_clip.gameObject.SetActive(true);

            Vector3[] pats2 = {
                new Vector3(-661, 205, 0),
                new Vector3(-400, 427, 0),
                new Vector3(-86, 606, 0),
                new Vector3(134, 520, 0),
                new Vector3(280, 378, 0),
                new Vector3(125, 273)
            };

            _taco1_clip.DOLocalPath(pats2, 1f).OnComplete(() => {
                _taco1.GetComponent<Button>().enabled = true;
                FingerView.Instance.ShowFinger(_taco1.transform.position);
            });
        });
    }

    private void taco1ButtonClickHandler() {
        FingerView.Instance.Hide();
        _taco1.GetComponent<Button>().enabled = false;

        // The scale takes 0.8 s while the move takes 1 s, so the move's callback runs after both
        // have finished.
        _taco1.DOScale(0.685f, 0.8f);
        _taco1.DOLocalMove(new Vector3(-22, 297, 0), 1f).OnComplete(() => {
            _taco1_clip.GetComponent<Button>().enabled = true;
            // Turning off raycasts on the flat taco keeps it from catching taps, so they can reach
            // the rolled taco.
            _taco1.GetComponent<Image>().raycastTarget = false;
            _taco1_clip.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/2/2.png";
            _taco1_clip.GetComponent<DynamicAsset>().LoadSprite();
            FingerView.Instance.ShowFinger(_taco1_clip.transform.position);
        });

    }

    private void taco1ClipButtonClickHandler() {
        FingerView.Instance.Hide();
        _taco1_clip.GetComponent<Button>().enabled = false;
        _taco1_clip.gameObject.SetActive(false);
        _taco1.gameObject.SetActive(false);


        // The end callback is assigned before Play, so it is in place when the frame animation
        // ends. After the animation, the rolled taco travels to x 842 over 1.5 s, and only the
        // completion of that move sends the finish message.
        _taco1_clip.GetComponent<FrameAnimation>().onPlayEndCall = () => {
            _plate1Plate.transform.DOLocalMove(new Vector3(-656, -19, 0), 0.6f);
            _taco1_clip.transform.DOLocalMove(new Vector3(842, 273, 0), 1.5f).OnComplete(() => { base.SendFinishMessage(); });
        };
        _taco1_clip.GetComponent<FrameAnimation>().Play();
        _taco1_clip.gameObject.SetActive(true);
    }
}
