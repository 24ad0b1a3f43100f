/*
 * Runs the step in which the player sprinkles coriander and the dish then cooks under a progress
 * bar. Begin slides the coriander shaker in, and a tap tilts it over the pan and plays a fill
 * animation. That animation's OnFinish callback returns the shaker and calls showDragCovr. Once
 * the cover lands, finishStateChange swaps sprites, runs the fog frames and fills the progress
 * bar. When the bar is full it slides the cover away and dispatches "GameFinishStep" with
 * StepNumber.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RiceMakeStep12 : BaseStep
{
    [SerializeField]
    private DynamicAsset _panButter;

    [SerializeField]
    private Button _corianderButton;

    [SerializeField]
    private ImageFillAnimation _coriandereAnimation;

    [SerializeField]
    private GameObject _coriandereEffect;

    [SerializeField]
    private GameObject _panCoriander;

    [SerializeField]
    private UGUIDrag _dragCover;

    [SerializeField]
    private RectTransform _materials;

    [SerializeField]
    private DynamicAsset _finishState;

    [SerializeField]
    FrameAnimation _fogAniamtion;
    ProgressWidget _progress;
    public override void Init()
    {
        base.Init();
        _corianderButton.enabled = false;
        _corianderButton.onClick.AddListener(corianderButtonClickHandler);

        _dragCover.enabled = false;
        _dragCover.transform.SetParent(transform);
        _dragCover.transform.localPosition = new Vector3(-725, 370);
        _fogAniamtion.transform.SetParent(transform);
        // As the first sibling, the fog is drawn behind every other child of this step.
        _fogAniamtion.transform.SetAsFirstSibling();
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();

    }

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        Vector3[] path = new Vector3[]
        {
            new Vector3(547,-74),
            new Vector3(389,226),
            new Vector3(221,441),
            new Vector3(-46,254),
        };
        _corianderButton.transform.DOLocalPath(path, 1f).OnComplete(() =>
        {
            _corianderButton.enabled = true;
            FingerView.Instance.ShowFinger(_corianderButton.transform.position);
        });
    }

    private void corianderButtonClickHandler()
    {
        _corianderButton.enabled = false;
        FingerView.Instance.Hide();
        _corianderButton.transform.DOLocalMove(new Vector3(164, 165), .6f);
        // The move lasts 0.6 s and the rotation 0.8 s, so the sprinkling begins only once the
        // shaker has reached the pan and finished tilting.
        _corianderButton.transform.DOLocalRotate(new Vector3(0, 0, 60), .8f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ShakeSprinkles);

            // OnFinish is set before Play so that the return sequence is in place when the fill
            // completes.
            _coriandereAnimation.OnFinish = () =>
              {
                  _coriandereEffect.gameObject.SetActive(false);
                  _corianderButton.transform.DOLocalRotate(Vector3.zero, .6f);

                  AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Well_done);
                  // Returns the shaker to (547, -74), the first point of its entry path.
                  _corianderButton.transform.DOLocalMove(new Vector3(547, -74), .8f).OnComplete(() =>
                  {
                      showDragCovr();
                  });
              };
            _coriandereEffect.transform.localPosition = new Vector3(8, 3);
            _coriandereEffect.gameObject.SetActive(true);
            _coriandereEffect.transform.localPosition = new Vector3(8, 3);
            _panCoriander.gameObject.SetActive(true);
            _coriandereAnimation.Play();
        });
    }

    private void showDragCovr()
    {
        Vector3[] path = new Vector3[]
   {
             new Vector3(-797,0),
            new Vector3(-614,265),
            new Vector3(-403,418),
            new Vector3(-212,286),
            new Vector3(-88,108),
            new Vector3(0,-100),
   };
        _dragCover.gameObject.SetActive(true);
        // The cover lands at (0, -100). Only then are the progress, timer, widget and looping
        // sounds set up, so the bar starts from zero.
        _dragCover.transform.DOLocalPath(path, 1.5f).OnComplete(() =>
        {
            GameModel.Instance.Progress = 0;
            time = 0;
            _progress = WidgetManager.OpenWidget<ProgressWidget>();
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_FreezerRunning);
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_WaterBubbles);
            StartCoroutine(finishStateChange());
        });
    }

    float time;
    private IEnumerator finishStateChange()
    {
        _materials.GetComponent<ScaleAnimation>().Play();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Cheese_is_slowly_melting);
        _panButter.url = "CCATS1073/UI/rice/4/cheese4.png";
        _panButter.LoadSprite();
        _panButter.GetComponent<AlphaAnimation>().DurationTime = 2f;
        _panButter.GetComponent<AlphaAnimation>().Play();
        _fogAniamtion.gameObject.SetActive(true);
        _fogAniamtion.SetFrame(1);

        // This pause uses real time and lasts as long as the 2-second fade set above.
        yield return new WaitForSecondsRealtime(2);

        _finishState.gameObject.SetActive(true);
        _finishState.GetComponent<ScaleAnimation>().Play();
        _finishState.url = "CCATS1073/UI/rice/5/1.png";
        // The listener removes itself on its first call, so _materials is hidden only once, after
        // the finished sprite has loaded and can replace it.
        _finishState.onInited.AddListener(() =>
        {
            _finishState.onInited.RemoveAllListeners();
            _materials.gameObject.SetActive(false);
        });

        _finishState.LoadSprite();
        bool changFrame = false;
        // time grows by half of each scaled frame time, so the loop runs about 20 scaled seconds
        // while the bar goes from 0 to just over 1. At the halfway point (time 5, about 10 s) the
        // fog switches to frame 0 once, guarded by changFrame.
        while (time <= 10)
        {
            time += Time.deltaTime / 2;
            _progress.SetProgress(time / 10);
            if(time>=5&&!changFrame)
            {
                changFrame = true;
                _fogAniamtion.SetFrame(0);
            }
            yield return 0;
        }
        // Both looping sounds started in showDragCovr are stopped here before the cover slides
        // back to its starting point.
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FreezerRunning);
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_WaterBubbles);
        _finishState.GetComponent<ScaleAnimation>().StopReset();
        _progress.Close(true);
        _fogAniamtion.gameObject.SetActive(false);
        _materials.GetComponent<ScaleAnimation>().StopReset();
        Vector3[] path = new Vector3[]
        {
            new Vector3(0,-100),
            new Vector3(-797,0),
        };
        _dragCover.transform.DOLocalPath(path, 1.5f).OnComplete(() =>
        {
            Messenger.DispatchEvent<int>("GameFinishStep", StepNumber);
        });
    }
}
