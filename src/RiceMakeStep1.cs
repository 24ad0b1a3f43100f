/*
 * First rice step. Begin slides in the desk, then moves the pan along a curved path onto it, then
 * slides the salt and oil in; one second later both become clickable and the hint finger appears.
 * Each ingredient click plays its own pour animation, sound and effect, then marks its entry in
 * _finishMaterial and calls showNext. showNext either points the finger at an unfinished
 * ingredient or, once both are done, dispatches "GameFinishStep" with StepNumber after half a
 * second.
 */
using System.Collections.Generic;
using Particle2D;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RiceMakeStep1 : BaseStep
{
    [SerializeField] private RectTransform _desk;
    [SerializeField] private RectTransform _pan;

    [SerializeField] private Button _salt;

    [SerializeField] private GameObject _saltEffect;
    [SerializeField] private RectTransform _panSalt;

    [SerializeField] private Button _oil;

    [SerializeField] private GameObject _oilAnimation;
    [SerializeField] private RectTransform _panOil;

    [SerializeField] private RectTransform _materialParent;
    /// <summary>
    /// Tracks which ingredients have finished; showNext treats the step as complete only when every
    /// value is true.
    /// </summary>
    private Dictionary<string, bool> _finishMaterial = new Dictionary<string, bool>();

    protected override void Start()
    {
        base.Start();
        // Clearing first keeps Add from throwing ArgumentException if the keys already exist.
        _finishMaterial.Clear();
        _finishMaterial.Add("salt", false);
        _finishMaterial.Add("oil", false);
        // The buttons start disabled; beginAnimation enables them only after they have slid into
        // place.
        _salt.enabled = false;
        _oil.enabled = false;
        _salt.onClick.AddListener(saltClickHandler);
        _oil.onClick.AddListener(oilClickHandler);
    }

    public override void Begin()
    {
        base.Begin();

        beginAnimation();
    }

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1, 0, true);
        // Each stage waits on the previous tween's OnComplete: 0.8 s for the desk, then 0.8 s for
        // the pan path, then the ingredients slide in.
        _desk.transform.DOLocalMove(new Vector3(10, -137, 0), 0.8f).OnComplete(() =>
        {
            Vector3[] path = new[] {new Vector3(-686, -134, 0), new Vector3(-514, 85, 0), new Vector3(-359, 294, 0), new Vector3(-97, 139, 0), new Vector3(4, -123, 0)};
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1, 0, true);
            _pan.transform.DOLocalPath(path, 0.8f).OnComplete(() =>
            {
                _desk.transform.GetChild(0).gameObject.SetActive(true);
                _salt.gameObject.SetActive(true);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1, 0, true);
                _salt.transform.DOLocalMove(new Vector3(-114, 235, 0), 0.8f);
                _oil.gameObject.SetActive(true);
                _oil.transform.DOLocalMove(new Vector3(129, 307, 0), 0.8f);
                // The one-second delay outlasts the 0.8 s slide, so the buttons become clickable
                // only after they arrive; showNext then places the finger.
                SetTimeout.add(1, delegate
                {
                    _salt.enabled = true;
                    _oil.enabled = true;
                    showNext();
                    
                },true);
            });
            // This rotation runs alongside the 0.8 s path and finishes before it.
            _pan.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.6f);
        });
    }

    private void saltClickHandler()
    {
        // Moving the shaker to the last sibling draws it above its siblings while it moves.
        _salt.transform.SetAsLastSibling();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        FingerView.Instance.Hide();
        // Disabling the button blocks a second click from restarting the tweens, and it also makes
        // showNext skip the finger for salt.
        _salt.enabled = false;
        _salt.transform.DOLocalRotate(new Vector3(0, 0, 150), 0.8f).OnComplete(() =>
        {
            _saltEffect.gameObject.SetActive(true);
            _saltEffect.GetComponent<Particle2DSystem>().Play();
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_SaltShaker, 1, true, false);
        });
        // The path starts at the shaker's resting point (-114, 235) and then alternates between
        // spots near (30, 177) and (125, 245), giving a back-and-forth motion over 3 s.
        Vector3[] path = new[]
        {
            new Vector3(-114, 235, 0), new Vector3(34, 358, 0), new Vector3(126, 246, 0), new Vector3(30, 175, 0), new Vector3(126, 244, 0), new Vector3(32, 177, 0), new Vector3(124, 246, 0),
            new Vector3(28, 179, 0)
        };
        _materialParent.gameObject.SetActive(true);
        _panSalt.gameObject.SetActive(true);
        // The 0.8 s tilt and the 3 s path run at the same time. When the path ends, the effect and
        // the looping sound stop, the shaker turns upright and leaves to x=541 before salt is
        // marked done.
        _salt.transform.DOLocalPath(path, 3f).OnComplete(() =>
        {
            _saltEffect.gameObject.SetActive(false);
            AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SaltShaker);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Good, 1, 0, true);
            _salt.transform.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(() =>
            {
                _salt.transform.DOLocalMove(new Vector3(541, 235, 0), 0.7f).OnComplete(() =>
                {
                    // Marking salt done only after the exit tween keeps the step from finishing
                    // while the shaker is still on screen.
                    _finishMaterial["salt"] = true;
                    showNext();
                });
            });
        });
    }

    private void oilClickHandler()
    {
        _oil.transform.SetAsLastSibling();
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
        FingerView.Instance.Hide();
        _oil.enabled = false;
        // The 0.6 s move and the 0.8 s tilt run in parallel; pouring starts when the tilt
        // completes.
        _oil.transform.DOLocalMove(new Vector3(160, 248, 0), 0.6f);
        _oil.transform.DOLocalRotate(new Vector3(0, 0, 120), 0.8f).OnComplete(() =>
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringJuice, 1, true, false);
            _oilAnimation.gameObject.SetActive(true);

            _materialParent.gameObject.SetActive(true);
            _panOil.gameObject.SetActive(true);

            // The pour lasts 1.5 s; the bottle then turns upright and slides out to x=560 before
            // oil is marked done.
            SetTimeout.add(1.5f, delegate
            {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringJuice);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_KidsLaughing2, 1, 0, true);
                _oilAnimation.gameObject.SetActive(false);
                _oil.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.4f);
                _oil.transform.DOLocalMove(new Vector3(560, 248, 0), 0.8f).OnComplete(() =>
                {
                    _finishMaterial["oil"] = true;
                    showNext();
                });
            }, true);

        });
    }

    private void showNext()
    {
        bool finish = true;
        // The break after the switch leaves the loop at the first unfinished entry it meets. The
        // finger therefore shows for at most one ingredient, and none at all if that entry's
        // button is disabled mid-animation.
        foreach (var pair in _finishMaterial)
        {
            if (!pair.Value)
            {
                finish = false;
                switch (pair.Key)
                {
                    case "salt":
                        if (_salt.enabled)
                        {
                            FingerView.Instance.ShowFinger(_salt.transform.position);
                        }
                        break;
                    case "oil":
                        if (_oil.enabled)
                        {
                            FingerView.Instance.ShowFinger(_oil.transform.position);
                        }
                        break;
                }
                break;
            }
        }

        // Both entries are true here; the 0.5 s delay comes before RiceView's "GameFinishStep"
        // handler advances to the next step.
        if (finish)
        {
            SetTimeout.add(0.5f,delegate
            {
                 Messenger.DispatchEvent<int>("GameFinishStep", StepNumber);
            },true);
           
        }
    }
}
