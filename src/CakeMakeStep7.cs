/*
 * Runs an oven-baking scene as a chain of tween, frame-animation and button callbacks. First the
 * background and oven slide in, the door animation plays, three moulds slide into their slots one
 * by one, and the door animation plays in reverse before a finger prompt points at the cover
 * button. Clicking the button opens a panel with two dials. Once both dials have turned, the panel
 * scales away and a coroutine turns both dial displays back over about 20 seconds, swaps the
 * moulds for baked items and slides those items out. The shared index field steps both slide
 * sequences and is reset between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class CakeMakeStep7 : BaseStep
{
    [SerializeField]
    private List<RectTransform> _moulds = new List<RectTransform>();
    [SerializeField]
    private List<RectTransform> _bakings = new List<RectTransform>();
    [SerializeField]
    private RectTransform _bg;
    [SerializeField]
    private RectTransform _oven;
    [SerializeField]
    private FrameAnimation _coverDoor;
    [SerializeField]
    private Button _coverButton;
    [SerializeField]
    private GameObject _coverButtonView;
    [SerializeField]
    private Button _timeButton;
    [SerializeField]
    private RectTransform _timeShow;
    [SerializeField]
    private Button _temperatureButton;
    [SerializeField]
    private RectTransform _temperatureShow;
    [SerializeField]
    private GameObject _light;
    [SerializeField]
    private GameObject _gass;

    /// <summary>
    /// Position into _moulds, _pos and _bakings for the one-at-a-time slide sequences. It is
    /// advanced inside each tween callback and set back to 0 before the baked items slide out.
    /// </summary>
    private int index;
    /// <summary>
    /// Target local positions of the three mould slots. The length of 3 matches the index &lt;= 2
    /// bound used by both slide sequences.
    /// </summary>
    private Vector3[] _pos = {new Vector3(-7, -115, 0), new Vector3(-7, -24, 0), new Vector3(-7, 106, 0)};
    private bool isChooseTime;
    private bool isChooseTemperature;
    private float time;

    public override void Init()
    {
        base.Init();

        // Off-screen start positions. bakingAnimation tweens the oven and background back to these
        // same values at the end.
        _oven.transform.localPosition = new Vector3(800, -50, 0);
        _bg.transform.localPosition = new Vector3(0, -1300, 0);
        _bg.transform.gameObject.SetActive(true);

        for (int i = 0; i < _moulds.Count; i++)
        {
            _moulds[i].gameObject.SetActive(false);
            _moulds[i].transform.localPosition = new Vector3(-7, -680, 0);
        }

        _coverButton.onClick.AddListener(coverButtonClickHandler);
        _timeButton.onClick.AddListener(timeButtonClickHandler);
        _temperatureButton.onClick.AddListener(temperatureClickHandler);

        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Bake_food_about_30_minutes);
    }

    public override void Begin()
    {
        base.Begin();

        beginAnimation();
    }

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        // Each stage starts from the previous tween's OnComplete, so the background, oven, door
        // and moulds animate strictly one after another.
        _bg.transform.DOLocalMove(Vector3.zero, 1).OnComplete(() =>
        {
            _oven.transform.DOLocalMove(new Vector3(0, -50, 0), 1).OnComplete(() =>
            {
                // The end callback is assigned before Play so it is in place when the frames
                // finish. It is replaced later for the reverse runs.
                _coverDoor.onPlayEndCall = () =>
                {
                    _coverDoor.gameObject.SetActive(false);
                    mouldsAnimation();
                };
                _coverDoor.Play();

                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_OpenAndCloseDoor);
            });
        });
    }

    private void mouldsAnimation()
    {
        // Recursion through OnComplete: for index 0, 1 and 2, each mould moves to _pos[index] in
        // 0.5 s, so all three take 1.5 s before the else branch runs.
        if (index <= 2)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
            _moulds[index].gameObject.SetActive(true);

            _moulds[index].transform.DOLocalMove(_pos[index], 0.5f).OnComplete(() =>
            {

                index++;

                mouldsAnimation();
            });
        }
        else
        {
            _coverDoor.onPlayEndCall = () =>
                {
                    FingerView.Instance.ShowFinger(_coverButton.transform.position);
                };
            _coverDoor.gameObject.SetActive(true);
            _coverDoor.PlayReverse();

            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_OpenAndCloseDoor);
        }
    }

    private void coverButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_WindowPopUp);

        FingerView.Instance.Hide();
        // Disabling the button blocks a second click. Both flags are cleared so baking waits for
        // two new dial turns.
        _coverButton.enabled = false;

        _coverButtonView.gameObject.SetActive(true);

        isChooseTime = false;
        isChooseTemperature = false;
    }

    private void timeButtonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClockWindUp);

        // The dial can be turned only once. StartBaking runs after its 1 s rotation completes.
        _timeButton.enabled = false;
        _timeButton.transform.DOLocalRotate(new Vector3(0, 0, -180), 1).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great, 1, 1f);

            // Sets the display to the same -180 degrees as the dial. bakingCake rotates it back
            // from this angle.
            _timeShow.transform.localEulerAngles = new Vector3(0, 0, -180);

            isChooseTime = true;

            StartBaking();
        });
    }

    private void temperatureClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClockWindUp);

        _temperatureButton.enabled = false;
        _temperatureButton.transform.DOLocalRotate(new Vector3(0, 0, -180), 1).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Sweet, 1, 1f);

            _temperatureShow.transform.localEulerAngles = new Vector3(0, 0, -180);
            isChooseTemperature = true;

            StartBaking();
        });
    }

    private void StartBaking()
    {
        // Both dial handlers call this. Only the call made after the second dial finishes passes
        // the check, so the panel closes and baking starts once.
        if (isChooseTime && isChooseTemperature)
        {
            _coverButtonView.GetComponent<ScaleAnimation>().OnFinish = () =>
            {
                _coverButtonView.gameObject.SetActive(false);
                closeDoor();
            };
            _coverButtonView.GetComponent<ScaleAnimation>().PlayReverse();
        }
    }

    private void closeDoor()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_OpenAndCloseDoor);

        _light.gameObject.SetActive(true);
        _gass.gameObject.SetActive(true);

        time = 0;
        StartCoroutine(bakingCake());
    }

    // 烘焙
    private IEnumerator bakingCake()
    {
        AudioManager.Instance.PlayMusic(SoundConfig.Sound_FreezerRunning);

        yield return new WaitForSecondsRealtime(0.1f);

        for (int i = 0; i < _moulds.Count; i++)
        {
            _bakings[i].gameObject.SetActive(true);
        }

        // Both displays turn 9 degrees per second of scaled frame time. When time passes 20.1,
        // each has moved about 181 degrees, from -180 back to roughly 0.
        while (time <= 20.1f)
        {
            time += Time.deltaTime;

            _timeShow.transform.localEulerAngles = new Vector3(0, 0, -180 + time * 9);
            _temperatureShow.transform.localEulerAngles = new Vector3(0, 0, -180 + time * 9);

            // Resumes on the next frame, so time accumulates one deltaTime per frame.
            yield return 0;
        }

        _light.gameObject.SetActive(false);
        _gass.gameObject.SetActive(false);

        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FreezerRunning);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_OpenAndCloseDoor, 1, 1f);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good, 1, 2f);

        // Hides the raw moulds so that only the baked items stay visible in the slots.
        for (int i = 0; i < _moulds.Count; i++)
        {
            _moulds[i].gameObject.SetActive(false);
            _bakings[i].gameObject.SetActive(true);
        }

        _coverDoor.onPlayEndCall = () =>
            {
                _coverDoor.gameObject.SetActive(false);
                // Reset so bakingAnimation begins again from the first item after the mould
                // sequence left index at 3.
                index = 0;
                bakingAnimation();
            };
        _coverDoor.PlayReverse();
    }

    private void bakingAnimation()
    {
        if (index <= 2)
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

            _bakings[index].gameObject.SetActive(true);

            // Each baked item slides to y -680, the moulds' starting height. It is then reparented
            // to this step's transform; SetParent's default keeps its world position.
            _bakings[index].transform.DOLocalMove(new Vector3(-7, -680, 0), 0.5f).OnComplete(() =>
            {
                _bakings[index].transform.SetParent(transform);
                index++;

                bakingAnimation();
            });
        }
        else
        {
            // Only the background's 0.7 s tween ends the step; the oven's 0.5 s tween has already
            // finished by then.
            _oven.transform.DOLocalMove(new Vector3(800, -50, 0), 0.5f);
            _bg.transform.DOLocalMove(new Vector3(0, -1300, 0), 0.7f).OnComplete(() =>
            {
                _bg.gameObject.SetActive(false);

                hw();
            });
        }
    }

    [System.Diagnostics.DebuggerHidden]
    private void hw()
    {
        // Signals the end of the step once the background has left the screen and been
        // deactivated.
        SendFinishMessage();
    }
}
