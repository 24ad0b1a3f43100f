/*
 * Runs the ingredient step, where eggs, milk, butter and a flour mix each go into one bowl.
 * _finishMaterial holds one completion flag per material. Each material's sequence sets its flag
 * when its tweens end and then calls showNext. showNext hints at or brings in the first unfinished
 * material, and reports the step as finished once all flags are true. Init parks every object
 * off-screen and resets the flags. Begin slides the scene in. Egg drops arrive through the
 * "UguiDragTriggers" message, which is subscribed only while the component is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CookieMakeStep2 : BaseStep
{
    [SerializeField] private RectTransform _bg;
    [SerializeField] private RectTransform _bowl;
    [SerializeField] private GameObject _bowlTrigger;
    [SerializeField] private List<UGUIDrag> _drageggs = new List<UGUIDrag>();
    [SerializeField] private List<RectTransform> _bowlEggs = new List<RectTransform>();

    [SerializeField] private RectTransform _eggsParent;
    [SerializeField] private RectTransform _butterParent;

    [SerializeField] private DynamicAsset _plateButter;
    [SerializeField] private RectTransform _bowlButter;
    [SerializeField] private DynamicAsset _addButter;

    [SerializeField] private RectTransform _milk;
    [SerializeField] private RectTransform _milkAnimation;
    [SerializeField] private RectTransform _bowlMilk;

    [SerializeField] private RectTransform _bowlMixParent;
    [SerializeField] private Button _bowlMixButton;
    [SerializeField] private ImageFillAnimation _bowlMixAnimation;
    [SerializeField] private GameObject _bowlMixEffect;
    [SerializeField] private RectTransform _bowlMixFlour;

    /// <summary>
    /// Number of the next butter piece, from 1 to 5. AddButterAnimation stops adding pieces once it
    /// passes 5.
    /// </summary>
    private int butterNumber=1;
    /// <summary>
    /// The egg whose drag began most recently. The bowl-drop callbacks act on it, so it must not
    /// change while a crack is running.
    /// </summary>
    private UGUIDrag _currenEggs;
    /// <summary>
    /// Completion flags keyed "egg", "milk", "butter" and "mix". Each is set by its own sequence
    /// and read only by showNext.
    /// </summary>
    private Dictionary<string, bool> _finishMaterial = new Dictionary<string, bool>();
    /// <summary>
    /// Eggs cracked so far. It selects the landing point and the _bowlEggs entry to reveal, and
    /// three ends the egg part.
    /// </summary>
    private int eggsNumber;
    /// <summary>
    /// Stops the finish event from being dispatched more than once per Init.
    /// </summary>
    private bool send;
    /// <summary>
    /// Makes the egg drag hint appear at most once per Init.
    /// </summary>
    private bool showEggFinger;

    public override void Init()
    {
        base.Init();
        // Clearing first matters because Dictionary.Add throws on an existing key, so a second
        // Init would fail without it.
        _finishMaterial.Clear();
        _finishMaterial.Add("egg", false);
        _finishMaterial.Add("milk", false);
        _finishMaterial.Add("butter", false);
        _finishMaterial.Add("mix", false);
        send = false;

        _bg.transform.SetAsLastSibling();
        _bg.gameObject.SetActive(true);
        // The background starts 800 units to the left and beginAnimation slides it to the origin.
        _bg.localPosition = new Vector3(- 800, 0, 0);

        _bowl.gameObject.SetActive(true);
        _bowl.transform.localPosition = new Vector3(-679, -106, 0);

        eggsInit();
        milkInit();
        butterInit();
        bowlMixInit();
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
    }

    #region Animation

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        // The intro is chained: the background moves for 1s, then the bowl for 0.8s, then eggs,
        // butter and milk move together. The milk's 1s move is the longest, so its completion
        // enables the milk and butter buttons and shows the first hint.
        _bg.transform.DOLocalMove(Vector3.zero, 1).OnComplete(()=>
        {
            _bowl.transform.DOLocalMove(new Vector3(-108, -106), 0.8f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
                _eggsParent.transform.DOLocalMove(new Vector3(-165, 284, 0), 0.8f);
                _butterParent.transform.DOLocalMove(new Vector3(132, 287, 0), 0.8f);
                _milk.transform.DOLocalMove(new Vector3(260, 31, 0), 1).OnComplete(() =>
                {
                    _milk.GetComponent<Button>().enabled = true;
                    _butterParent.GetComponent<Button>().enabled = true;
                    showNext();
                });
            });
        });
    }

    #endregion

    #region Eggs

    private void eggsInit()
    {
        showEggFinger = false;
        eggsNumber = 0;
        _eggsParent.localPosition = new Vector3(-565, 284, 0);
        for (int i = 0; i < _drageggs.Count; i++)
        {
            // Each draggable egg records itself as the current egg when its drag begins, and any
            // visible hint is hidden.
            _drageggs[i].OnBeginDragAction += eggsDragBegin;
        }

    }

    private void eggsDragBegin(UGUIDrag g, PointerEventData b)
    {
        _currenEggs = g;
        FingerView.Instance.Hide();
    }

    /// <summary>
    /// Both the drag component and the Image raycast target are toggled, so disabled eggs also stop
    /// receiving pointer events.
    /// </summary>
    private void eggCanDrag(bool status)
    {
        for (int i = 0; i < _drageggs.Count; i++)
        {
            _drageggs[i].enabled = status;
            _drageggs[i].GetComponent<Image>().raycastTarget = status;
        }
    }

    #endregion

    #region milk

    private void milkInit()
    {
        _milk.transform.localPosition = new Vector3(307, -752, 0);
        // Removing before adding keeps a single click listener even when Init runs again.
        _milk.GetComponent<Button>().onClick.RemoveListener(milkClickHandler);
        _milk.GetComponent<Button>().onClick.AddListener(milkClickHandler);
        // The carton stays unclickable until the intro animation enables it.
        _milk.GetComponent<Button>().enabled = false;
    }

    private void milkClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

        _milk.GetComponent<Button>().enabled = false;
        FingerView.Instance.Hide();

        // The carton tilts 80 degrees while it moves over the bowl. Pouring is then shown for 3
        // seconds before it returns.
        _milk.transform.DOLocalRotate(new Vector3(0, 0, 80), 0.6f, RotateMode.Fast);
        _milk.transform.DOLocalMove(new Vector3(-31, 41, 0), 0.8f).OnComplete(() =>
        {
            _bowlMilk.gameObject.SetActive(true);
            _milkAnimation.gameObject.SetActive(true);
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringJuice);
            SetTimeout.add(3,()=> {
                  AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringJuice);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good);
                _milkAnimation.gameObject.SetActive(false);

                // The flag is set before the return tween, but showNext waits until the carton is
                // back off-screen.
                _finishMaterial["milk"] = true;
                _milk.transform.DOLocalRotate(new Vector3(0, 0,0), 0.6f, RotateMode.Fast);
                _milk.transform.DOLocalMove(new Vector3(307, -752, 0), 1).OnComplete(() =>
                {
                    showNext();
                });
            });
        });
    }

    #endregion

    #region Butter

    private void butterInit()
    {
        butterNumber = 1;
        _butterParent.transform.localPosition = new Vector3(532, 287, 0);
        // Same remove-then-add pattern as the milk, so repeated Init leaves one listener.
        _butterParent.GetComponent<Button>().onClick.RemoveListener(butterClickHandler);
        _butterParent.GetComponent<Button>().onClick.AddListener(butterClickHandler);
        _butterParent.GetComponent<Button>().enabled = false;
    }

    private void butterClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _butterParent.GetComponent<Button>().enabled = false;
        FingerView.Instance.Hide();
        _butterParent.transform.DOLocalMove(new Vector3(-260, 91, 0), 0.8f).OnComplete(() =>
        {
            AddButterAnimation();
        });
    }

    /// <summary>
    /// Adds butter pieces one at a time through recursion. Each call creates a child asset loading
    /// bowl_butterN. Once it has loaded, the plate switches to butter(N-1), and the piece is moved
    /// into the bowl. After 0.6s N is incremented and the method calls itself. Starting at 1,
    /// pieces 1 to 5 are added and the sixth call takes the else branch. Each step waits for its
    /// sprite load, so slow loading slows the sequence.
    /// </summary>
    private void AddButterAnimation()
    {
        if (butterNumber <= 5)
        {
            DynamicAsset butterObj = _addButter.gameObject.AddChild<DynamicAsset>(_butterParent);
            butterObj.url = "CCATS1073/UI/cookie/2-4/Common/bowl_butter" + butterNumber + ".png";
            butterObj.onInited.AddListener(() =>
            {
                _plateButter.url = "CCATS1073/UI/cookie/2-4/Common/butter" + (butterNumber - 1) + ".png";
                _plateButter.LoadSprite();
                butterObj.transform.SetParent(_bowlButter);
                butterObj.gameObject.SetActive(true);
                butterObj.name = "Butter" + butterNumber;
                butterObj.transform.DOLocalMove(new Vector3(-75, -75, 0), 0.3f);
                SetTimeout.add(0.6f, ()=> {
                    butterNumber++;
                    AddButterAnimation();
                });
            });
            // The load starts only after the onInited listener is attached, so the callback is in
            // place when loading completes.
            butterObj.LoadSprite();
        }
        else
        {
            // After the fifth piece the plate is hidden. The butter holder returns off-screen, and
            // only then is the butter flag set.
            _plateButter.gameObject.SetActive(false);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_KidsLaughing2);
            SetTimeout.add(0.8f, ()=> {
                _butterParent.transform.DOLocalMove(new Vector3(532, 287, 0), 0.8f).OnComplete(() =>
                {
                    _finishMaterial["butter"] = true;
                    showNext();
                });
            });
        }
    }

    #endregion

    #region bowl mix

    private void bowlMixInit()
    {
        _bowlMixParent.localPosition = new Vector3(-631, 428, 0);
        _bowlMixButton.onClick.RemoveListener(bowlMixClickHandler);
        _bowlMixButton.onClick.AddListener(bowlMixClickHandler);
        _bowlMixButton.enabled = false;
    }

    /// <summary>
    /// Slides the mix holder in, then enables its button and points the finger at it. showNext
    /// calls this when "mix" is the first unfinished entry it reaches.
    /// </summary>
    private void bowlMixAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        _bowlMixParent.DOLocalMove(new Vector3(20, 428, 0), 1).OnComplete(()=> {
            _bowlMixButton.enabled = true;
            FingerView.Instance.ShowFinger(_bowlMixAnimation.transform.position, 0f);
        });
    }

    private void bowlMixClickHandler()
    {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _bowlMixButton.enabled = false;
        FingerView.Instance.Hide();

        // The mix tilts 50 degrees over the bowl and pours for 0.9s, then rotates back and returns
        // to its start position.
        _bowlMixParent.DOLocalRotate(new Vector3(0, 0, 50), 0.6f, RotateMode.Fast);
        _bowlMixParent.DOLocalMove(new Vector3(106, 180, 0), 0.8f).OnComplete(() =>
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourCereal);

            _bowlMixEffect.gameObject.SetActive(true);
            _bowlMixFlour.gameObject.SetActive(true);
            _bowlMixAnimation.Play();


            SetTimeout.add(0.9f, ()=> {
                   AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourCereal);
                _bowlMixEffect.gameObject.SetActive(false);
                _bowlMixParent.DOLocalRotate(new Vector3(0, 0, 0), 0.6f, RotateMode.Fast);
                _bowlMixParent.DOLocalMove(new Vector3(-631, 428, 0), 0.8f).OnComplete(() =>
                {
                    _finishMaterial["mix"] = true;
                    showNext();
                });
            });
 
        });
    }

    #endregion

    /// <summary>
    /// Walks the flags and stops at the first false one, so only one hint is active at a time. Eggs
    /// get a single drag hint. Butter and milk are pointed at only while their buttons are still
    /// enabled, that is, not yet clicked. Mix is slid in.
    /// </summary>
    private void showNext()
    {
        bool hasFinish = true;
        foreach (KeyValuePair<string, bool> item in _finishMaterial)
        {
            if (item.Value == false)
            {
                hasFinish = false;

                switch (item.Key)
                {
                    case "egg":
                    if (!showEggFinger)
                        {
                            FingerView.Instance.ShowFingerMove(_eggsParent.position, _bowlTrigger.transform.position, 5, 1f);
                            showEggFinger = true;
                        }
                        break;
                    case "butter":
                        if (_butterParent.GetComponent<Button>().enabled)
                        {
                            FingerView.Instance.ShowFinger(_butterParent.position,0f);
                        }
                        break;
                    case "milk":
                        if (_milk.GetComponent<Button>().enabled)
                        {
                            FingerView.Instance.ShowFinger(_milk.position,0f);
                        }
                        break;
                    case "mix":
                            bowlMixAnimation();
                        break;
                }
                break;
            }
        }
        // hasFinish stays true only if no flag was false. Then "GameFinishStep" is dispatched with
        // StepNumber after 0.5s, and send blocks later calls.
        if (hasFinish && !send)
        {
            SetTimeout.add(0.5f, ()=> {
                Messenger.DispatchEvent<int>("GameFinishStep", StepNumber);
            });
            send = true;
        }
    }

    /// <summary>
    /// Handles an egg dropped on the bowl. Only a true status with trigger "trigger_Bowl" is acted
    /// on. The egg is turned upright and moved to (278,-406), then its PositionAnimation plays. It
    /// then moves to a landing point and plays its crack frame animation.
    /// </summary>
    private void dragTriggerHandler(bool status, string trigger)
    {
        if (status == true)
        {
            if (trigger == "trigger_Bowl")
            {
                // All eggs are locked during the crack so another drag cannot replace _currenEggs
                // while these callbacks still use it.
                eggCanDrag(false);
                _currenEggs.enabled = false;
      
                _currenEggs.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.6f, RotateMode.Fast);
                _currenEggs.transform.DOLocalMove(new Vector3(278, -406, 0), 0.8f).OnComplete(() =>
                {
                    _currenEggs.GetComponent<PositionAnimation>().OnFinish = () =>
                    {
                        Vector3 targetPoint;
                        // The landing point depends on how many eggs are already in the bowl: 0
                        // gives (81,-136), 1 gives (26,-136), 2 gives (149,-136), and any higher
                        // count falls back to (81,-136).
                        if (eggsNumber == 0)
                        {
                            targetPoint = new Vector3(81, -136, 0);
                        }
                        else if (eggsNumber == 1)
                        {
                            targetPoint = new Vector3(26, -136, 0);
                        }
                        else if (eggsNumber == 2)
                        {
                            targetPoint = new Vector3(149, -136, 0);
                        }
                        else
                        {
                            targetPoint = new Vector3(81, -136, 0);
                        }
                        _currenEggs.transform.DOLocalMove(targetPoint, 0.5f).OnComplete(() =>
                        {
                            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_EggBreak);
                            _currenEggs.GetComponent<FrameAnimation>().onPlayEndCall = () =>
                            {
                                _currenEggs.gameObject.SetActive(false);
                                // Post-increment reveals the bowl egg at the old count. For
                                // example, the third egg shows _bowlEggs[2] and leaves eggsNumber
                                // at 3.
                                _bowlEggs[eggsNumber++].gameObject.SetActive(true);
                                eggCanDrag(true);

                                // After the third egg, dragging is locked again, the egg tray
                                // slides off-screen and the egg flag is set before showNext runs.
                                if (eggsNumber > 2)
                                {
                                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great);

                                    eggCanDrag(false);
                                    _eggsParent.transform.DOLocalMove(new Vector3(-565, 284, 0), 1);
                                    _finishMaterial["egg"] = true;
                                    _eggsParent.transform.DOLocalMove(new Vector3(-565, 284, 0), 0.5f);
                                    showNext();
                                }
                            };
                            _currenEggs.GetComponent<FrameAnimation>().Play();
                        });
                    };
                    _currenEggs.GetComponent<PositionAnimation>().Play();
                });
            }
        }
    }
}
