/*
 * Runs the first cake-making step, in which milk, salt and baking powder are each added to a bowl.
 * Init resets positions, listeners and the three completion flags in _finishMaterial. Begin must
 * follow it to slide the bowl up and then bring the three ingredients in. Milk and salt are played
 * by a click. Baking powder needs a click to scoop and then a drag that raises a
 * "UguiDragTriggers" message with status true. Each ingredient's exit tween sets its flag and
 * calls showNext, which either points the finger hint at an unfinished ingredient or, once all
 * three are done, sends "GameFinishStep" with this step's number.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CakeMakeStep1 : BaseStep
{
    [SerializeField]
    private RectTransform _bowlParent;

    [SerializeField]
    private RectTransform _bowlMaterials;

    //盐巴
    [SerializeField]
    private Button _salt;
    [SerializeField, Tooltip("盐巴特效")]
    private GameObject _saltEffect;
    [SerializeField]
    private RectTransform _bowlSalt;
    //牛奶
    [SerializeField]
    private RectTransform _milk;
    [SerializeField]
    private FrameAnimation _milkAnimation;
    [SerializeField]
    private RectTransform _bowlMilk;

    //发粉
    [SerializeField]
    private RectTransform _bakingPowder;
    [SerializeField]
    private UGUIDrag _spoonForBakingPowder;
    [SerializeField]
    private RectTransform _spoonBakingPowder;
    [SerializeField]
    private RectTransform _bowlBakingPowder;
    /// <summary>
    /// Maps "milk", "salt" and "bakingPowder" to whether that ingredient's exit animation has
    /// finished; only the exit callbacks set a value to true.
    /// </summary>
    private Dictionary<string, bool> _finishMaterial = new Dictionary<string, bool>(); 

    public override void Init()
    {
        base.Init();
        // Clearing first matters because Dictionary.Add throws on a key that already exists, which
        // a second Init would otherwise hit.
        _finishMaterial.Clear();
        _finishMaterial.Add("milk", false);
        _finishMaterial.Add("salt", false);
        _finishMaterial.Add("bakingPowder", false);
        // Starts the bowl off screen below; beginAnimation raises it from y -800 to -74 over one
        // second.
        _bowlParent.transform.localPosition = new Vector3(-2, -800, 0);
        _bowlParent.gameObject.SetActive(true);

        bakingPowderInit();
        milkInit();
        saltInit();
    }

    public override void Begin()
    {
        base.Begin();
        beginAnimation();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with the removal in OnDisable, so the handler is registered only while this step
        // is enabled.
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
        // Drops the drag-begin handler that bakingPowderInit adds on each Init.
        _spoonForBakingPowder.OnBeginDragAction -= spoonForBakingPowderDragBegin;
    }

    private void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        // All three ingredient animations start together once the bowl arrives, so the player can
        // handle them in any order.
        _bowlParent.transform.DOLocalMove(new Vector3(-2, -74,0), 1).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
            bakingPowderAnimation();
            milkAnimation();
            saltAnimation();
        });
    }


    private void bakingPowderInit()
    {
        _bakingPowder.transform.localPosition = new Vector3(-500, 270, 0);
        _spoonForBakingPowder.gameObject.SetActive(false);
        _spoonForBakingPowder.transform.localPosition = new Vector3(-418, -21, 0);
        _spoonForBakingPowder.enabled = false;
        _spoonForBakingPowder.OnBeginDragAction += spoonForBakingPowderDragBegin;
        // Removing before adding keeps exactly one click listener when Init runs more than once;
        // milkInit and saltInit do the same.
        _spoonForBakingPowder.GetComponent<Button>().onClick.RemoveListener(spoonForBakingPowderClickHandler);
        _spoonForBakingPowder.GetComponent<Button>().onClick.AddListener(spoonForBakingPowderClickHandler);
        _spoonForBakingPowder.GetComponent<Button>().enabled = false;
    }

    private void bakingPowderAnimation()
    {
        _bakingPowder.gameObject.SetActive(true);
        _bakingPowder.DOLocalMove(new Vector3(-143, 270, 0), 1).OnComplete(() =>
            {
                // The spoon travels from its hidden start at (-418, -21) in an arc to (24, 78),
                // where it rests and becomes clickable.
                var path1 = new Vector3[]
                {
                    new Vector3(-418, -21, 0),
                    new Vector3(-350, 85, 0),
                    new Vector3(-261, 189, 0),
                    new Vector3(-68, 242, 0),
                    new Vector3(134, 197, 0),
                    new Vector3(211, 127, 0),
                    new Vector3(24, 78, 0)
                };
                _spoonForBakingPowder.gameObject.SetActive(true);
                _spoonForBakingPowder.transform.DOLocalPath(path1, 1, PathType.Linear).OnComplete(() =>
                {
                    _spoonForBakingPowder.GetComponent<Button>().enabled = true;
                    _spoonForBakingPowder.GetComponent<Image>().raycastTarget = true;
                });
            });
    }

    private void bakingPowderExitAnimation()
    {
        _bakingPowder.transform.DOLocalMove(new Vector3(-550, 270, 0), 1).OnComplete(() =>
        {
            // The flag is set only after the container has left the screen, so showNext sees
            // baking powder as done only from then on.
            _finishMaterial["bakingPowder"] = true;
            showNext();
        });

    }
    private void spoonForBakingPowderClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _spoonForBakingPowder.GetComponent<Button>().enabled = false;
        FingerView.Instance.Hide();
        // Wiggles the spoon 30 units left and right around x 24 over 0.5 seconds as a scooping
        // motion, ending at x 54.
        var path1 = new Vector3[]
        {
                    new Vector3(24, 78, 0),
                    new Vector3(54, 78, 0),
                    new Vector3(24, 78, 0),
                    new Vector3(-6, 78, 0),
                    new Vector3(24, 78, 0),
                    new Vector3(54, 78, 0),
                    new Vector3(24, 78, 0),
                    new Vector3(-6, 78, 0),
                    new Vector3(54, 78, 0),
        };
        _spoonForBakingPowder.transform.DOLocalPath(path1, 0.5f, PathType.Linear).OnComplete(() =>
        {
            _spoonBakingPowder.gameObject.SetActive(true);
            // Enabling the UGUIDrag here is what makes dragging possible; the finger hint then
            // shows the move from the spoon to the bowl's powder spot.
            _spoonForBakingPowder.enabled = true;
            _spoonForBakingPowder.GetComponent<Image>().raycastTarget = true;
            _spoonForBakingPowder.transform.DOKill();
            FingerView.Instance.ShowFingerMove(_spoonForBakingPowder.transform.position, _bowlBakingPowder.transform.position, 5, 1);
        }
        );
    }

    private void spoonForBakingPowderDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
    }


    private void milkInit()
    {
        // Milk starts above the visible area at y 836 and returns there in milkExitAnimation.
        _milk.transform.localPosition = new Vector3(26, 836, 0);
        _milk.GetComponent<Button>().onClick.RemoveListener(milkClickHandler);
        _milk.GetComponent<Button>().onClick.AddListener(milkClickHandler);
        _milk.GetComponent<Button>().enabled = false;
    }

    private void milkAnimation()
    {
        _milk.transform.DOLocalMove(new Vector3(26, 279, 0), 1).OnComplete(() =>
        {
            _milk.GetComponent<Button>().enabled = true;
            FingerView.Instance.ShowFinger(_milk.position);
        });
    }

    private void milkExitAnimation()
    {
        _milk.transform.DOLocalRotate(Vector3.zero, 0.6f);
        _milk.transform.DOLocalMove(new Vector3(26, 836, 0), 1).OnComplete(() =>
        {
            _finishMaterial["milk"] = true;
            showNext();
        });
    }


    private void milkClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _milk.GetComponent<Button>().enabled = false;
        // Moving the carton to the last sibling draws it above the other ingredients while it
        // tilts 80 degrees over the bowl.
        _milk.transform.SetAsLastSibling();
        FingerView.Instance.Hide();
        _milk.transform.DOLocalRotate(new Vector3(0, 0, 80), 0.6f);
        _milk.transform.DOLocalMove(new Vector3(190, 145, 0), 0.8f).OnComplete(() =>
        {
            // The pouring sound is started with PlayMusic and stopped by path after a fixed
            // 3-second pour.
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringJuice);
            _bowlMilk.gameObject.SetActive(true);
            _milkAnimation.gameObject.SetActive(true);
            SetTimeout.add(3, () =>
            {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringJuice);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Uh_huh);
                _milkAnimation.gameObject.SetActive(false);
                milkExitAnimation();
            });
        });
    }

    private void saltInit()
    {
        // _salt is the Button itself, so its enabled flag alone gates clicks and is what showNext
        // checks.
        _salt.enabled = false;
        _salt.transform.localPosition = new Vector3(480, 232, 0);
        _salt.onClick.RemoveListener(saltClickHandler);
        _salt.onClick.AddListener(saltClickHandler);
    }

    private void saltAnimation()
    {
        // Salt slides in from x 480 to 202 and only becomes clickable once it arrives.
        _salt.transform.DOLocalMove(new Vector3(202, 232, 0), 1).OnComplete(() =>
        {
            _salt.enabled = true;
        });
    }

    private void saltExitAnimation()
    {
        _salt.transform.DOLocalMove(new Vector3(480, 232, 0), 1).OnComplete(() =>
        {
            _finishMaterial["salt"] = true;
            showNext();
        });
    }

    private void saltClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _salt.enabled = false;
        _salt.transform.SetAsLastSibling();
        FingerView.Instance.Hide();
        _salt.transform.DOLocalRotate(new Vector3(0, 0, -120), 0.6f);
        _salt.transform.DOLocalMove(new Vector3(-42, 151, 0), 0.8f).OnComplete(() =>
        {
            // Shakes the tilted shaker along x between -96 and 3 around the pour point (-42, 151)
            // for 1.5 seconds while the salt effect runs.
            var path1 = new Vector3[]
            {
                    new Vector3(-42, 151, 0),
                    new Vector3(3, 126, 0),
                    new Vector3(-42, 151, 0),
                    new Vector3(-96, 181, 0),
                    new Vector3(-42, 151, 0),
                    new Vector3(3, 126, 0),
                    new Vector3(-42, 151, 0),
            };
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_SaltShaker);
            _saltEffect.gameObject.SetActive(true);
            _bowlSalt.gameObject.SetActive(true);
            _salt.transform.DOLocalPath(path1, 1.5f, PathType.Linear).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SaltShaker);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Oh_yeah);
                _saltEffect.gameObject.SetActive(false);
                _salt.transform.DOLocalRotate(Vector3.zero, 0.4f).OnComplete(() =>
                {
                    saltExitAnimation();
                });
            });
        });
    }

    /// <summary>
    /// Ignores the trigger name: any message with status true is treated as the filled spoon
    /// reaching the bowl, and false does nothing.
    /// </summary>
    private void dragTriggerHandler(bool status, string trigger)
    {
        if (status)
        {
            
            // Dragging is switched off first so the spoon can't be picked up again while the
            // powder pours.
            _spoonForBakingPowder.canDrag = false;
            // Reparenting the scooped content to the bowl keeps it at the bowl while BackPosition
            // sends the spoon itself away.
            _spoonBakingPowder.SetParent(_bowlMaterials);
            _spoonForBakingPowder.BackPosition();
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourFlour);
            _spoonBakingPowder.transform.DOLocalRotate(new Vector3(0, 0, -30), 0.6f);
            // The content tilts -30 degrees and slides to (4, 0) in bowl space before fading
            // through AlphaAnimation, and the bowl's powder appears at the same moment.
            _spoonBakingPowder.transform.DOLocalMove(new Vector3(4, 0, 0), 0.8f).OnComplete(() =>
            {
                _spoonBakingPowder.GetComponent<AlphaAnimation>().Play();
                _bowlBakingPowder.gameObject.SetActive(true);
                SetTimeout.add(.6f, () =>
                {
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourFlour);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Know_what_I_want);
                    _spoonBakingPowder.gameObject.SetActive(false);
                    // Leaves the content hidden under the spoon at local zero, where a later scoop
                    // shows it again.
                    _spoonBakingPowder.transform.SetParent(_spoonForBakingPowder.transform);
                    _spoonBakingPowder.transform.localPosition = Vector3.zero;
                    bakingPowderExitAnimation();
                });
            });
        }
    }

    /// <summary>
    /// Walks _finishMaterial and stops at the first unfinished ingredient. A finger is shown on
    /// that ingredient only if its button is enabled. So while that ingredient is still animating,
    /// no hint appears at all, even if a later one is waiting.
    /// </summary>
    private void showNext()
    {
        bool isFinished = true;
        foreach (KeyValuePair<string, bool> keyValuePair in _finishMaterial)
        {
            if (keyValuePair.Value == false)
            {
                isFinished = false;
                switch (keyValuePair.Key)
                {
                    case "salt":
                        if (_salt.enabled)
                            FingerView.Instance.ShowFinger(_salt.transform.position);
                        break;
                    case "bakingPowder":
                        if (_spoonForBakingPowder.GetComponent<Button>().enabled)
                            FingerView.Instance.ShowFinger(_spoonForBakingPowder.transform.position);
                        break;
                    case "milk":
                        if (_milk.GetComponent<Button>().enabled)
                            FingerView.Instance.ShowFinger(_milk.position);
                        break;
                }
                break;
            }
        }

        // Reached only when all three flags are true; the message goes out half a second later,
        // carrying StepNumber.
        if (isFinished)
        {
            SetTimeout.add(0.5f, () =>
            {
                Messenger.DispatchEvent("GameFinishStep", StepNumber);
            });
        }
    }
}
