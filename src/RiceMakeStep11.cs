/*
 * Runs one step of a cooking sequence in which the player taps a grinder twice to grate cheese
 * into a pan. Init sets up the scene and wires the click handler, and Begin slides the grinder in
 * along a curved path. The first tap moves it over the pan. The second tap starts addCheeseState,
 * which swaps the pan sprites as the private time field advances, then slides the grinder back out
 * and calls SendFinishMessage through finishStep. The button is disabled while each tween runs and
 * only re-enabled in its OnComplete, so taps cannot overlap.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RiceMakeStep11 : BaseStep
{
    [SerializeField]
    private Button _grinderButton;
    [SerializeField]
    private PositionAnimation _butter0;

    [SerializeField]
    private DynamicAsset _panButter;

    [SerializeField]
    private RectTransform _materials;

    [SerializeField]
    private RectTransform _materialsState;

    [SerializeField]
    private GameObject _cheeseAnimation;

    [SerializeField]
    private UGUIDrag _dragCover;

    /// <summary>
    /// Counts completed grinder taps: 0 before the first move, 1 once the grinder sits over the
    /// pan, and 2 after grating starts, after which a click does nothing.
    /// </summary>
    private ProgressWidget _progress;
    private int grinderClick;
    public override void Init()
    {
        base.Init();

        _grinderButton.enabled = false;

        _panButter.gameObject.SetActive(false);
        // Moving _materialsState under _materials as its first sibling makes UGUI draw it behind
        // the other materials, and it then shows or hides with them.
        _materialsState.SetParent(_materials);
        _materialsState.transform.SetAsFirstSibling();
        _materialsState.transform.localScale = Vector3.one;
        _materials.gameObject.SetActive(true);

        _dragCover.enabled = false;
        _dragCover.transform.SetParent(transform);
        // The drag cover starts disabled and parked off to the upper left in this step's local
        // space.
        _dragCover.transform.localPosition = new Vector3(-725, 370);
        _grinderButton.onClick.AddListener(grinderButtonClickHandler);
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
            new Vector3(586, 53),
            new Vector3(458, 230),
            new Vector3(319, 369),
            new Vector3(75, 478),
            new Vector3(-61, 258),
        };
        // The grinder stays disabled until the slide-in finishes, so a tap cannot start a second
        // tween on the same transform.
        _grinderButton.transform.DOLocalPath(path, .8f).OnComplete(() =>
        {
            FingerView.Instance.ShowFinger(_grinderButton.transform.position);
            _grinderButton.enabled = true;
            _butter0.gameObject.SetActive(true);
        });
    }

    private void grinderButtonClickHandler()
    {
        FingerView.Instance.Hide();
        // Disabled before the branch so the grinder cannot be tapped again while a move or the
        // grating coroutine is running.
        _grinderButton.enabled = false;
        if (grinderClick == 0)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            _grinderButton.transform.DOLocalMove(new Vector3(122, 153), .8f).OnComplete(() =>
            {
                FingerView.Instance.ShowFinger(_grinderButton.transform.position);
                _grinderButton.enabled = true;
                // The tap count advances only after the move to the pan finishes, so the second
                // branch can only run with the grinder already in place.
                grinderClick++;
            });
        }
        else if (grinderClick == 1)
        {
            // Incrementing to 2 here means no later click matches either branch, and the button
            // also stays disabled.
            grinderClick++;
            // A negative y scale flips the grinder vertically while it grates; addCheeseState
            // restores it to Vector3.one.
            _grinderButton.transform.localScale = new Vector3(1, -1, 1);
            _butter0.gameObject.SetActive(true);
            _cheeseAnimation.gameObject.SetActive(true);
            _butter0.Play();
            _materials.gameObject.SetActive(true);
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_Rubbing);
            // Resets the shared timer before the coroutine reads it.
            time = 0;
            StartCoroutine(addCheeseState());
        }
    }

    /// <summary>
    /// Shared by the coroutines as a progress counter; it is reset to 0 before each one starts.
    /// </summary>
    float time;
    private IEnumerator addCheeseState()
    {
        _panButter.gameObject.SetActive(true);
        _panButter.GetComponent<AlphaAnimation>().Play();
        // The half-second wait uses real time, while the loop below advances with the scaled
        // Time.deltaTime.
        yield return new WaitForSecondsRealtime(.5f);

        while (time <= 2f)
        {
            // Halving deltaTime makes the loop run about 4 seconds of scaled time: cheese2 from
            // about 1 s (time 0.5), cheese3 from about 2 s (time 1.0), and grater cleanup from
            // about 3.6 s (time 1.8).
            time += Time.deltaTime / 2;

            // Tested from the highest threshold down, so only one branch runs per frame. The
            // matching branch repeats on every frame until the next threshold is reached.
            if (time >= 1.8f)
            {
                _butter0.gameObject.SetActive(false);
                _cheeseAnimation.gameObject.SetActive(false);
                _grinderButton.transform.localScale = Vector3.one;
            }
            else if (time >= 1)
            {
                _panButter.url = "CCATS1073/UI/rice/4/cheese3.png";
                _panButter.LoadSprite();
            }
            else if (time >= 0.5)
            {
                _panButter.url = "CCATS1073/UI/rice/4/cheese2.png";
                _panButter.LoadSprite();
            }
            yield return 0;
        }

        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_Rubbing);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Uh_huh);
        // The exit path retraces the entry path in reverse but ends at (719, 53), not at the entry
        // start of (586, 53).
        Vector3[] path = new Vector3[]
      {
            new Vector3(122, 153),
            new Vector3(-61, 258),
            new Vector3(75, 478),
            new Vector3(319, 369),
            new Vector3(458, 230),
            new Vector3(719, 53),
      };

        _grinderButton.transform.DOLocalPath(path, .8f).OnComplete(() =>
        {
            finishStep();
        });
    }

    private void showDragCovr()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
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
        _dragCover.transform.DOLocalPath(path, 1.5f).OnComplete(() =>
        {
            GameModel.Instance.Progress = 0;
            time = 0;
            _progress = WidgetManager.OpenWidget<ProgressWidget>();
            StartCoroutine(cheeseStateChange());
        });
    }
    private IEnumerator cheeseStateChange()
    {
        _panButter.url = "CCATS1073/UI/rice/4/cheese4.png";
        _panButter.LoadSprite();
        _materials.GetComponent<ScaleAnimation>().Play();
        _panButter.GetComponent<AlphaAnimation>().DurationTime = 3.5f;
        _panButter.GetComponent<AlphaAnimation>().Play();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Cheese_is_slowly_melting);
        yield return new WaitForSecondsRealtime(.3f);
        while (time <= 2)
        {
            time += Time.deltaTime / 10;
            _progress.SetProgress(time / 2);
            yield return 0;
        }

        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_KidsLaughing2);
        _progress.Close(true);
        _materials.GetComponent<ScaleAnimation>().StopReset();
        _materials.transform.localScale = Vector3.one;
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

    private void finishStep()
    {
        SendFinishMessage();
    }
}
