/*
 * Runs the flavour-choosing part of a cookie-making step. The player picks one of six flavours
 * from a DecWidget menu, that flavour's tool slides in, and tapping or dragging it plays a pour
 * into the bowl, after which the step reports itself finished. Init hides and resets every tool.
 * Begin opens the menu once per Init. Choosing a different flavour first slides the previous tool
 * out through the chooseType setter, then plays the new tool's entry. Each click flow ends in an
 * exit animation called with finish set to true, which leads to finishCurrentStep. The strawberry
 * and candy coroutines share the time field. Green tea is completed through a "UguiDragTriggers"
 * message rather than a click.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class CookieMakeStep3 : BaseStep
{
    /// <summary>
    /// Opened in beginAnimation. Its clickCall sends menu taps to foodChooseCallBack. Every
    /// flavour's click handler closes it before pouring, so no other flavour can be picked once a
    /// pour starts.
    /// </summary>
    DecWidget _decWidget;

	[SerializeField] Button _vanilla;
	[SerializeField] RectTransform _bowlVanilla;
    [SerializeField] GameObject _vanillaEffect;

    [SerializeField] Button _strawberry;
    [SerializeField] DynamicAsset _plateStrawberry;
    [SerializeField] DynamicAsset _bowlStrawberry;
    [SerializeField] GameObject _strawberryEffect;

    [SerializeField] RectTransform _greenteaParent;
    [SerializeField] UGUIDrag _spoonForGreentea;
	[SerializeField] RectTransform _spoonGreentea;
    [SerializeField] RectTransform _bowlGreentea;
    [SerializeField] GameObject _greenteaTrigger;

    [SerializeField] RectTransform _bowlLemon;
	[SerializeField] Button _lemonParent;
	[SerializeField] RectTransform _lemon;
    [SerializeField] GameObject _lemonEffect;

    [SerializeField] RectTransform _candyParent;
    [SerializeField] Button _candyButton;
    [SerializeField] DynamicAsset _candyStatus;
    [SerializeField] DynamicAsset _bowlCandy;


    [SerializeField] Button _chocolateButton;
    [SerializeField] DynamicAsset _plateChocolate;
    [SerializeField] DynamicAsset _bowlChocolate;
    [SerializeField] GameObject _chocolateEffect;

    /// <summary>
    /// Makes Begin open the menu only once until Init clears this flag again.
    /// </summary>
    bool begin;
    /// <summary>
    /// Shared timer. foodChooseCallBack sets it to zero, and so do the strawberry and candy click
    /// handlers just before their coroutines add Time.deltaTime to it each frame.
    /// </summary>
    float time;
    /// <summary>
    /// Is 0 before the first chocolate tap, 1 to 3 while cuts remain, and above 3 once all three
    /// cuts are done.
    /// </summary>
    int chocolateClickNumber;

    /// <summary>
    /// The menu item being added, counted down from 6 to 1 and cast to CookieChooseMaterials.
    /// </summary>
    int index = 6;

    /// <summary>
    /// The flavour currently chosen in this step, starting at None. It is written only through the
    /// chooseType property so the previous tool can be sent away.
    /// </summary>
    private CookieChooseMaterials _chooseType = CookieChooseMaterials.None;

    /// <summary>
    /// Each first-show flag lets a tool's finger hint appear only on its first entrance. Init does
    /// not reset any of them.
    /// </summary>
    bool firstShowVanilla = true;
    bool firstShowStrawberry = true;
    bool firstShowGreentea = true;
    bool firstShowGreenteaDrag = true;
    bool firstShowLemon = true;
    bool firstShowCandy = true;
    bool firstShowChocolate = true;
    /// <summary>
    /// Each flavour's init hides its tool, parks it at its start position and makes it
    /// non-interactive until its entry finishes. Clearing begin and setting index back to 6 lets
    /// the next Begin rebuild the menu from the top.
    /// </summary>
    public override void Init()
    {
        base.Init();
        vanillaInit();
        strawberryInit();
        greenteaInit();
        lemonInit();
        candyInit();
        chocolateInit();
        begin = false;
        index = 6;

    }
    /// <summary>
    /// Base Begin runs every time, but the menu opens only on the first Begin after Init.
    /// </summary>
    public override void Begin()
    {
        base.Begin();
        if (!begin)
        {
            begin = true;
            beginAnimation();
        }
    }
    /// <summary>
    /// The green-tea drop reaches this class only through this message, so the subscription exists
    /// only while the component is enabled.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }
    /// <summary>
    /// Unsubscribes so dragTriggerHandler gets no drag-trigger messages while the step is disabled.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
    }




    #region animation关的东西
    /// <summary>
    /// The click callback is wired before showFoodChooseAnimation adds any items, so every item
    /// added after that reports to foodChooseCallBack.
    /// </summary>
    void beginAnimation()
    {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Pick_flavor);
        // The menu starts with no flavour, so an earlier cookie's flavour plays its entry again
        // when it is picked (foodChooseCallBack compares with GameModel.ChooseFood).
        Singleton<GameModel>.Instance.ChooseFood = CookieChooseMaterials.None;
        Singleton<LockModel>.Instance.LockedID = "CookieMakeView_Step3";
        _decWidget = WidgetManager.OpenWidget<DecWidget>(null, true);
        _decWidget.clickCall = foodChooseCallBack;
        showFoodChooseAnimation();
    }

    /// <summary>
    /// 出现Dec上gameobject动画.
    /// </summary>
    void showFoodChooseAnimation()
    {
        // index is cast to the enum, and the enum's name builds the icon path, so each menu value
        // from 6 down to 1 needs a matching icon file.
        CookieChooseMaterials type = (CookieChooseMaterials)index;
        string url = string.Format("CCATS1073/UI/cookie/2-4/icon/icon_{0}.png", type.ToString());
        // Item 6 is added with a callback. When the widget invokes it while index is still 6,
        // index drops to 5 and the chain goes on. Each later item schedules the next one 0.2 s
        // later until index reaches 0. For example, after item 1 the timeout makes index 0, the
        // check fails, and six items (6 to 1) have been added.
        if (index == 6)
        {
            _decWidget.InitClickData(url, index, () => 
            {
                // This guard lets the first item's callback start the chain only once, even if the
                // widget invokes it again.
                if (index == 6)
                {
                    index--;
                    showFoodChooseAnimation();
                }
            });
        }
        else
        {
            // Items after the first pass no callback, so only item 6 can trigger the chain.
            _decWidget.InitClickData(url, index, null);
            SetTimeout.add(0.2f, () => 
            { 
                index--;
                if (index > 0)
                {
                    showFoodChooseAnimation();
                }
            }, true);
        }
    }

    /// <summary>
    /// Setting a new flavour slides the previous tool out with finish left false, so switching
    /// flavours never ends the step. If the old value is None or equals the new one, no exit plays.
    /// For example, Candy then Lemon plays candyExitAnimation, while Candy then Candy plays
    /// nothing.
    /// </summary>
    private CookieChooseMaterials chooseType
    {
        get { return _chooseType; }
        set
        {
            if (_chooseType != CookieChooseMaterials.None
                && _chooseType != value)
            {
				switch (_chooseType)
				{
					case CookieChooseMaterials.Candy: candyExitAnimation();break;
					case CookieChooseMaterials.Strawberry: strawberryExitAnimation();break;
					case CookieChooseMaterials.Greentea: greenteaExitAnimation();break;
					case CookieChooseMaterials.Lemon: lemonExitAniamtion();break;
					case CookieChooseMaterials.Chocolate: chocolateExitAnimation();break;
					case CookieChooseMaterials.Vanilla: vaillanExitAnimation();break;
				}
            }
            _chooseType = value;
        }
    }

    void foodChooseCallBack(DecFoodItem choose)
    {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1f, 0.8f, true);
        FingerView.Instance.Hide();
        time = 0;
        // The tapped item's GameObject name is parsed as the enum's integer value, so item names
        // must be numeric. The setter's exit animation runs here, before the entry check below.
        chooseType = (CookieChooseMaterials)int.Parse(choose.name);
        // Compared with GameModel's choice rather than the local field, so tapping the flavour
        // already shown plays no second entry.
        if (Singleton<GameModel>.Instance.ChooseFood != chooseType)
        {
            Singleton<GameModel>.Instance.ChooseFood = chooseType;
			switch (chooseType)
			{
				case CookieChooseMaterials.Candy: candyEnterAnimation();break;
				case CookieChooseMaterials.Strawberry: strawberryEnterAnimation();break;
				case CookieChooseMaterials.Greentea: greenteaEnterAnimation();break;
				case CookieChooseMaterials.Lemon: lemonEnterAnimation();break;
				case CookieChooseMaterials.Vanilla: vanillaEnterAnimation();break;
				case CookieChooseMaterials.Chocolate: chocolateEnterAnimation();break;
			}
		}
	}

    #endregion

    /// <summary>
    /// The listener is removed before it is added, so repeated Init calls leave exactly one click
    /// handler on the button.
    /// </summary>
    void vanillaInit()
    {
		_vanilla.gameObject.SetActive(false);
        _vanilla.transform.localPosition = new Vector3(562, -331, 0);
        _vanilla.onClick.RemoveListener(vanillaClickHandler);
        _vanilla.onClick.AddListener(vanillaClickHandler);
        _vanilla.enabled = false;
    }

    void vanillaEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        // Entry path from the lower right up to (194, 269). vaillanExitAnimation walks the same
        // points in reverse.
        Vector3[] p = new Vector3[]
        {
            new Vector3(584, -335, 0),
            new Vector3(391, -138, 0),
            new Vector3(255, 33, 0),
            new Vector3(194, 269, 0)
        };
        _vanilla.gameObject.SetActive(true);
		_vanilla.transform.DOLocalPath(p, 1f, PathType.Linear, PathMode.Ignore).OnComplete(() => 
        {
            // The button becomes clickable only after the bottle arrives, so a tap during the
            // slide does nothing.
            _vanilla.enabled = true;
            if (firstShowVanilla)
            {
                FingerView.Instance.ShowFinger(_vanilla.transform.position);
                firstShowVanilla = false;
            }
        });
	}
	/// <summary>
	/// finish is true only at the end of the click flow. The chooseType setter calls this with the
	/// default false when the player switches flavours.
	/// </summary>
	void vaillanExitAnimation(bool finish = false)
	{
		Vector3[] p = new Vector3[]
		{
			new Vector3(194, 269, 0),
			new Vector3(255, 33, 0),
			new Vector3(391, -138, 0),
            new Vector3(584, -335, 0),
        };
		_vanilla.transform.DOLocalPath(p, 1f, PathType.Linear, PathMode.Ignore)
			.OnComplete(() => 
			{
				if (finish)
				{
					finishCurrentStep();
				}
			});
	}
    /// <summary>
    /// Disables the bottle and closes the menu first. It then tilts the bottle 120 degrees while
    /// moving it over the bowl in 0.8 s, shows the pour effect and the bowl's vanilla, and 1.1 s
    /// later hides the effect, straightens the bottle and brings it back.
    /// </summary>
    void vanillaClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _vanilla.enabled = false;
        FingerView.Instance.Hide();
        _decWidget.Close();
        _vanilla.transform.DOLocalRotate(new Vector3(0, 0, 120), 0.6f);
        _vanilla.transform.DOLocalMove(new Vector3(-77, 163, 0), 0.8f).OnComplete(() => 
        {
			_vanillaEffect.gameObject.SetActive(true);
			_bowlVanilla.gameObject.SetActive(true);
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_WaterDrop);
            SetTimeout.add(1.1f, () => 
            {
				_vanillaEffect.gameObject.SetActive(false);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_KidsLaughing3);
				_vanilla.transform.DOLocalRotate(Vector3.zero, 0.3f);
				// (194, 269) is the last point of the entry path and the first point of the exit
				// path, so the exit starts where the bottle normally stands.
				_vanilla.transform.DOLocalMove(new Vector3(194, 269, 0), 0.4f).OnComplete(() => 
                {
                    vaillanExitAnimation(true);
                });
            }, true);
        });
    }

    /// <summary>
    /// Parks the strawberry plate below the screen. Its entry moves it to (142, 264), and its exit
    /// slides it right to (642, 264).
    /// </summary>
    void strawberryInit()
    {
		_strawberry.gameObject.SetActive(false);
        _strawberry.transform.localPosition = new Vector3(626, -300, 0);
        _strawberry.onClick.RemoveListener(strawberryClickHandler);
        _strawberry.onClick.AddListener(strawberryClickHandler);
        _strawberry.enabled = false;
    }
    void strawberryEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        _strawberry.gameObject.SetActive(true);
        _strawberry.transform.DOLocalMove(new Vector3(142, 264, 0), 1).OnComplete(() => 
        {
            _strawberry.enabled = true;
            if (firstShowStrawberry)
            {
                FingerView.Instance.ShowFinger(_strawberry.transform.position);
                firstShowStrawberry = false;
            }
        });
     }
    void strawberryExitAnimation(bool finish = false)
    {
		_strawberry.transform.DOLocalMove(new Vector3(642, 264, 0), 1)
			.OnComplete(() => 
			{
				if (finish)
				{
					finishCurrentStep();
				}
			});
	}
    /// <summary>
    /// Moves the plate over the bowl, starts the looping spill sound, shows the effect and the
    /// bowl's strawberries, then lets addStrawberryToBowl run the frame swaps.
    /// </summary>
    void strawberryClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _strawberry.enabled = false;
        FingerView.Instance.Hide();
        _decWidget.Close();
        _strawberry.transform.DOLocalMove(new Vector3(10, 115, 0), 0.6f).OnComplete(() => 
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_SpillCornKernal);
            _strawberryEffect.gameObject.SetActive(true);
            _bowlStrawberry.gameObject.SetActive(true);
            time = 0;
            StartCoroutine(addStrawberryToBowl());
        });
	}

    /// <summary>
    /// After a 0.1 s real-time wait, time grows by Time.deltaTime each frame, and both sprites are
    /// reloaded every frame that falls in a band. Above 0.3 the plate shows frame 3 and the bowl
    /// frame 1, above 0.5 both show frame 2, and above 0.7 the plate shows frame 1 and the bowl
    /// frame 3. Above 0.9 the plate's url is cleared, it is hidden and the loop breaks. At time
    /// 0.6, for example, both show frame 2.
    /// </summary>
    System.Collections.IEnumerator addStrawberryToBowl()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        while (time < 1f)
        {
            time += Time.deltaTime;
            if (time > 0.9f)
            {
                _plateStrawberry.url = string.Empty;
                _plateStrawberry.gameObject.SetActive(false);
                _strawberryEffect.gameObject.SetActive(false);
                break;
            }
            else if (time > 0.7f)
            {
                _plateStrawberry.url = "CCATS1073/UI/cookie/2-4/strawberry/strawberry1.png";
                _plateStrawberry.LoadSprite();
                _bowlStrawberry.url = "CCATS1073/UI/cookie/2-4/strawberry/strawberry3.png";
                _bowlStrawberry.LoadSprite();
            }
            else if (time > 0.5f)
            {
                _plateStrawberry.url = "CCATS1073/UI/cookie/2-4/strawberry/strawberry2.png";
                _plateStrawberry.LoadSprite();
                _bowlStrawberry.url = "CCATS1073/UI/cookie/2-4/strawberry/strawberry2.png";
                _bowlStrawberry.LoadSprite();
            }
            else if (time > 0.3f)
            {
                _plateStrawberry.url = "CCATS1073/UI/cookie/2-4/strawberry/strawberry3.png";
                _plateStrawberry.LoadSprite();
                _bowlStrawberry.url = "CCATS1073/UI/cookie/2-4/strawberry/strawberry1.png";
                _bowlStrawberry.LoadSprite();
            }
            yield return null;
        }
        // The spill sound was started with PlayMusic, so it is stopped by path here once the
        // frames are done.
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SpillCornKernal);
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_GoodJob);
        // Returns the plate to its entry position first, so strawberryExitAnimation slides off
        // from where the plate normally rests.
        _strawberry.transform.DOLocalMove(new Vector3(142, 264, 0), 0.5f)
			.OnComplete(() => 
			{
				strawberryExitAnimation(true);
			});
	}

	/// <summary>
	/// Parks the green-tea group off to the left. The drag component and the spoon button both
	/// start disabled. The drag-begin handler is removed and then added, so it stays single across
	/// repeated Init calls.
	/// </summary>
	void greenteaInit()
	{
		_greenteaParent.gameObject.SetActive(false);
        _greenteaTrigger.SetActive(false);
		_greenteaParent.transform.localPosition = new Vector3(-756, 290, 0);
		_spoonForGreentea.enabled = false;
		_spoonForGreentea.GetComponent<Button>().onClick.RemoveListener(greenteaClickHandler);
		_spoonForGreentea.GetComponent<Button>().onClick.AddListener(greenteaClickHandler);
		_spoonForGreentea.GetComponent<Button>().enabled = false;
		_spoonForGreentea.OnBeginDragAction -= greenteaSpoonDragBegin;
		_spoonForGreentea.OnBeginDragAction += greenteaSpoonDragBegin;
	}
	/// <summary>
	/// Only the spoon's button is enabled on arrival. Dragging stays off until the spoon's scoop
	/// animation in greenteaClickHandler finishes.
	/// </summary>
	void greenteaEnterAnimation()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
		_greenteaParent.gameObject.SetActive(true);
        _greenteaParent.transform.DOLocalMove(new Vector3(97, 290, 0), 1).OnComplete(() => 
        {            
			_spoonForGreentea.GetComponent<Button>().enabled = true;
			_spoonForGreentea.GetComponent<Image>().raycastTarget = true;
            // The drop trigger comes on with each entrance, since Init turns it off.
            _greenteaTrigger.SetActive(true);

            if (firstShowGreentea)
            {
                FingerView.Instance.ShowFinger(_greenteaParent.transform.position);
                firstShowGreentea = false;
            }
        });
	}
	void greenteaExitAnimation(bool finish = false)
	{
		// This voice line plays on every exit, including the one the chooseType setter triggers
		// when the player switches away from green tea.
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_GoodJob);
		_greenteaParent.transform.DOLocalMove(new Vector3(-756, 290, 0), 1)
			.OnComplete(() => 
			{
				if (finish)
				{
					finishCurrentStep();
				}
			});
	}
    /// <summary>
    /// Tapping the spoon plays its PositionAnimation. The finish callback reveals the scooped tea,
    /// turns on dragging and, the first time only, shows a finger hint moving from the spoon to the
    /// drop trigger.
    /// </summary>
    void greenteaClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _spoonForGreentea.GetComponent<Button>().enabled = false;
        // The image stays a raycast target, so the spoon can still receive pointer events once its
        // drag component is enabled in the finish callback.
        _spoonForGreentea.GetComponent<Image>().raycastTarget = true;
        FingerView.Instance.Hide();
        _decWidget.Close();
        // Changing the sibling index changes the spoon's draw order among its parent's children.
        // Later siblings draw over earlier ones, and the finish callback moves it to index 2.
        _spoonForGreentea.transform.SetSiblingIndex(1);
        // OnFinish is assigned before Play, so the callback is in place when the animation ends.
        _spoonForGreentea.GetComponent<PositionAnimation>().OnFinish = () =>
        {
            _spoonGreentea.gameObject.SetActive(true);
            _spoonForGreentea.transform.SetSiblingIndex(2);
            _spoonForGreentea.enabled = true;
            if (firstShowGreenteaDrag)
            {
                FingerView.Instance.ShowFingerMove(_spoonForGreentea.transform.position, _greenteaTrigger.transform.position, 5);
                firstShowGreenteaDrag = false;
            }
        };
        _spoonForGreentea.GetComponent<PositionAnimation>().Play();
    }
    /// <summary>
    /// Hides the hint as soon as the player starts dragging the spoon.
    /// </summary>
    void greenteaSpoonDragBegin(UGUIDrag g, UnityEngine.EventSystems.PointerEventData b)
    {
        FingerView.Instance.Hide();
    }

	/// <summary>
	/// Parks the lemon above the screen at (33, 700). Entry lowers it to (33, 350), and exit raises
	/// it back.
	/// </summary>
	void lemonInit()
	{
		_lemonParent.gameObject.SetActive(false);
		_lemonParent.transform.localPosition = new Vector3(33, 700, 0);
		_lemonParent.onClick.RemoveListener(lemonClickHandler);
		_lemonParent.onClick.AddListener(lemonClickHandler);
		_lemonParent.enabled = false;
        _lemonEffect.SetActive(false);
	}
    void lemonEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        _lemonParent.gameObject.SetActive(true);
        _lemonParent.transform.DOLocalMove(new Vector3(33, 350, 0), 1).OnComplete(() => 
        {
            _lemonParent.enabled = true;
            if (firstShowLemon)
            {
                FingerView.Instance.ShowFinger(_lemonParent.transform.position);
                firstShowLemon = false;
            }
        });
    }
    void lemonExitAniamtion(bool finish = false)
    {
        _lemonParent.transform.DOLocalMove(new Vector3(33, 700, 0), 1)
            .OnComplete(() => 
            {
                if (finish)
                {
                    finishCurrentStep();
                }
            });
    }
    /// <summary>
    /// Moves the lemon over the bowl and starts the looping drip sound and effect. The bowl's lemon
    /// appears right after the squeeze animation starts. When that animation finishes, the sound
    /// stops, the effect hides, and the lemon returns to (33, 350) before exiting with finish.
    /// </summary>
    void lemonClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _lemonParent.enabled = false;
        FingerView.Instance.Hide();
        _decWidget.Close();
        _lemonParent.transform.DOLocalMove(new Vector3(161, 147, 0), 0.6f).OnComplete(() => 
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_WaterDrop);
            _lemonEffect.gameObject.SetActive(true);
            _lemon.GetComponent<PositionAnimation>().OnFinish = () => 
            {
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_WaterDrop);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Great);
                _lemonEffect.gameObject.SetActive(false);
                _lemonParent.transform.DOLocalMove(new Vector3(33, 350, 0), 0.4f).OnComplete(() =>
                {
                    lemonExitAniamtion(true);
                });
            };
            _lemon.GetComponent<PositionAnimation>().Play();
            _bowlLemon.gameObject.SetActive(true);
        });
    }


    /// <summary>
    /// Parks the candy group at (520, 0), the first point of its entry path.
    /// </summary>
    void candyInit()
    {
        _candyParent.gameObject.SetActive(false);
        _candyParent.transform.localPosition = new Vector3(520, 0, 0);
        _candyButton.onClick.RemoveListener(candyClickHandler);
        _candyButton.onClick.AddListener(candyClickHandler);
        _candyButton.enabled = false;
	}
    void candyEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        // A curved entry from the right ending at (0, 264). candyExitAnimation walks these points
        // in reverse.
        Vector3[] p = new Vector3[]
        {
            new Vector3(520, 0, 0),
            new Vector3(488, 186, 0),
            new Vector3(386, 353, 0),
            new Vector3(163, 470, 0),
            new Vector3(0, 264, 0)
        };
        _candyParent.gameObject.SetActive(true);
        _candyParent.DOLocalPath(p, 1, PathType.Linear, PathMode.Ignore).OnComplete(() => 
        {
            _candyButton.enabled = true;
            if (firstShowCandy)
            {
                FingerView.Instance.ShowFinger(_candyButton.transform.position);
                firstShowCandy = false;
            }
        });
    }
    void candyExitAnimation(bool finish = false)
    {
        Vector3[] p = new Vector3[]
        {
            new Vector3(0, 264, 0),
            new Vector3(163, 470, 0),  
            new Vector3(386, 353, 0),  
            new Vector3(488, 186, 0), 
            new Vector3(520, 0, 0),   
        };
        _candyParent.DOLocalPath(p, 1, PathType.Linear, PathMode.Ignore)
            .OnComplete(() =>
            {
                if (finish)
                {
                    finishCurrentStep();
                }
            });
    }
    /// <summary>
    /// Tilts the jar 120 degrees the other way while moving it over the bowl in 0.8 s, then starts
    /// the spill sound, shows the bowl's candy and runs addCandyToBowl.
    /// </summary>
    void candyClickHandler()
    {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
        _candyButton.enabled = false;
        FingerView.Instance.Hide();
        _decWidget.Close();
        _candyParent.DOLocalRotate(new Vector3(0, 0, -120), 0.6f);
        _candyParent.DOLocalMove(new Vector3(-228, -90, 0), 0.8f).OnComplete(() => 
        {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_SpillCornKernal);
			_bowlCandy.gameObject.SetActive(true);
			time = 0;
			StartCoroutine(addCandyToBowl());
        });

    }

    /// <summary>
    /// Same timing scheme as the strawberry pour, but the loop has no break and runs while time is
    /// below 1.2. Above 0.3 the jar shows candy1 and the bowl bowl_candy0, and each later band
    /// moves both one frame on. Above 1.1 the jar's sprite is hidden and the bowl shows
    /// bowl_candy3, which repeats every frame until time reaches 1.2.
    /// </summary>
    System.Collections.IEnumerator addCandyToBowl()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        while (time < 1.2f)
        {
            time += Time.deltaTime;
            if (time > 1.1f)
            {
                _candyStatus.gameObject.SetActive(false);
                _bowlCandy.url = "CCATS1073/UI/cookie/2-4/candy/bowl_candy3.png";
                _bowlCandy.LoadSprite();
            }
            else if (time > 0.8f)
            {
                _candyStatus.url = "CCATS1073/UI/cookie/2-4/candy/candy3.png";
                _candyStatus.LoadSprite();
                _bowlCandy.url = "CCATS1073/UI/cookie/2-4/candy/bowl_candy2.png";
                _bowlCandy.LoadSprite();
            }
            else if (time > 0.5f)
            {
                _candyStatus.url = "CCATS1073/UI/cookie/2-4/candy/candy2.png";
                _candyStatus.LoadSprite();
                _bowlCandy.url = "CCATS1073/UI/cookie/2-4/candy/bowl_candy1.png";
                _bowlCandy.LoadSprite();
            }
            else if (time > 0.3f)
            {
                _candyStatus.url = "CCATS1073/UI/cookie/2-4/candy/candy1.png";
                _candyStatus.LoadSprite();
                _bowlCandy.url = "CCATS1073/UI/cookie/2-4/candy/bowl_candy0.png";
                _bowlCandy.LoadSprite();
            }
            yield return null;
        }
		AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SpillCornKernal);
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Nice);
        _candyParent.transform.DOLocalRotate(Vector3.zero, 0.4f);
		// (0, 264) is where the entry path ends and the exit path begins, so candyExitAnimation
		// starts from the jar's resting spot.
		_candyParent.DOLocalMove(new Vector3(0, 264, 0), 0.6f)
			.OnComplete(() => 
			{
				candyExitAnimation(true);
			});
	}

    /// <summary>
    /// Parks the chocolate at (-600, 264) off to the left and sets the cut count back to 0, so the
    /// first tap takes the first-tap branch of chocolateClickHandler.
    /// </summary>
    void chocolateInit()
    {
        _chocolateButton.gameObject.SetActive(false);
        _chocolateButton.onClick.RemoveListener(chocolateClickHandler);
        _chocolateButton.onClick.AddListener(chocolateClickHandler);
        _chocolateButton.enabled = false;
        _chocolateButton.transform.localPosition = new Vector3(-600, 264, 0);
        chocolateClickNumber = 0;
        // The plate is shown and reset to its uncut frame, and the bowl's chocolate hidden, so on
        // a re-Init the chocolate starts from the first frame again.
        _plateChocolate.gameObject.SetActive(true);
        _bowlChocolate.gameObject.SetActive(false);
        _plateChocolate.url = "CCATS1073/UI/cookie/2-4/chocolate/cut_dark_chocolate0.png";
        _plateChocolate.LoadSprite();
    }
    void chocolateEnterAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        _chocolateButton.gameObject.SetActive(true);
        _chocolateButton.transform.DOLocalMove(new Vector3(100, 264, 0), 1).OnComplete(() => 
        {
            _chocolateButton.enabled = true;
            if (firstShowChocolate)
            {
                FingerView.Instance.ShowFinger(_chocolateButton.transform.position);
                firstShowChocolate = false;
            }
        });
    }
    void chocolateExitAnimation(bool finish = false)
    {
        _chocolateButton.transform.DOLocalMove(new Vector3(-600, 264, 0), 1)
            .OnComplete(() => 
            {
                if (finish)
                {
                    finishCurrentStep();
                }
            });
    }
    /// <summary>
    /// The first tap only moves the chocolate over the bowl. Once it arrives, the count becomes 1,
    /// the button comes back, the bowl appears and a finger hint shows, on every run and not just
    /// the first. Each later tap is one cut.
    /// </summary>
    void chocolateClickHandler()
    {
        FingerView.Instance.Hide();
        if (chocolateClickNumber == 0)
        {
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            _chocolateButton.enabled = false;
            _decWidget.Close();
            _chocolateButton.transform.DOLocalMove(new Vector3(-80, 212, 0), 0.4f)
                .OnComplete(() =>
                {
                    chocolateClickNumber++;
                    _chocolateButton.enabled = true;
                    _bowlChocolate.gameObject.SetActive(true);
                    FingerView.Instance.ShowFinger(_chocolateButton.transform.position);
                });
        }
        else
        {
            clickToAddChocolateToBowl();
        }
    }
    /// <summary>
    /// Each cut cancels any pending closeChocolateEffect, so the effect stays on across quick taps.
    /// The button is disabled for 0.5 s, and then the count rises. Cut 1 and cut 2 change the plate
    /// sprite at once, and cut 3 hides the plate. The matching bowl frame appears 0.8 s after each
    /// tap.
    /// </summary>
    void clickToAddChocolateToBowl()
    {
        if (SetTimeout.contains(closeChocolateEffect))
        {
            SetTimeout.remove(closeChocolateEffect);
        }
        _chocolateButton.enabled = false;
        _chocolateEffect.gameObject.SetActive(true);
        if (chocolateClickNumber == 3)
        {
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            _plateChocolate.gameObject.SetActive(false);
            SetTimeout.add(0.8f, () =>
            {
                _bowlChocolate.url = "CCATS1073/UI/cookie/2-4/chocolate/bowl_dark_chocolate3.png";
                _bowlChocolate.LoadSprite();
            }, true);
        }
        else if (chocolateClickNumber == 2)
        {
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
            SetTimeout.add(0.8f, () =>
            {
                _bowlChocolate.url = "CCATS1073/UI/cookie/2-4/chocolate/bowl_dark_chocolate2.png";
                _bowlChocolate.LoadSprite();
            }, true);
            _plateChocolate.url = "CCATS1073/UI/cookie/2-4/chocolate/cut_dark_chocolate2.png";
            _plateChocolate.LoadSprite();
        }
        else if (chocolateClickNumber == 1)
        {
			SetTimeout.add(0.8f, () =>
			{
				_bowlChocolate.url = "CCATS1073/UI/cookie/2-4/chocolate/bowl_dark_chocolate1.png";
				_bowlChocolate.LoadSprite();
			}, true);
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_You_are_very_talented);
            _plateChocolate.url = "CCATS1073/UI/cookie/2-4/chocolate/cut_dark_chocolate1.png";
            _plateChocolate.LoadSprite();
        }
        // The button comes back only while the count is 3 or less. After the third cut the count
        // becomes 4, so the button stays off.
        SetTimeout.add(0.5f, () => 
        {
            chocolateClickNumber++;
            if (chocolateClickNumber > 3)
            {
                _chocolateButton.enabled = false;
            }
            else
            {
                _chocolateButton.enabled = true;
            }
        }, true);
        // Traced for the third cut: 0.5 s later the count becomes 4, and at 1.5 s
        // closeChocolateEffect sees 4 > 3 and slides the chocolate out with finish.
        SetTimeout.add(1.5f, closeChocolateEffect, true);
    }
    /// <summary>
    /// Always hides the cutting effect. It ends the step only once all three cuts have raised the
    /// count above 3.
    /// </summary>
    void closeChocolateEffect()
    {
        _chocolateEffect.gameObject.SetActive(false);
        if (chocolateClickNumber > 3)
        {
            chocolateExitAnimation(true);
        }
    }

	/// <summary>
	/// Acts only when status is true and the trigger named is "trigger_greentea". Other triggers
	/// and false statuses are ignored.
	/// </summary>
	void dragTriggerHandler(bool status, string trigger)
	{
		if (status && trigger == "trigger_greentea")
		{
			AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourFlour);
			// Dragging is turned off at once, so the spoon cannot be dropped a second time while
			// the pour plays.
			_spoonForGreentea.enabled = false;
			_bowlGreentea.gameObject.SetActive(true);
			// When the scooped tea fades out, the scoop is hidden and the spoon is sent back to
			// its position.
			_spoonGreentea.GetComponent<AlphaAnimation>().OnFinish = () => 
			{
				_spoonGreentea.gameObject.SetActive(false);
				_spoonForGreentea.BackPosition();
			};
			_spoonGreentea.GetComponent<AlphaAnimation>().Play();
			// The exit is timed separately at 1.2 s, whether or not the fade has finished, and it
			// stops the pour sound before sliding the group out with finish.
			SetTimeout.add(1.2f, () => 
			{
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourFlour);
				greenteaExitAnimation(true);
			}, true);
		}
	}

    /// <summary>
    /// Every flavour's exit reaches the base class's SendFinishMessage through this method when
    /// called with finish set to true.
    /// </summary>
    void finishCurrentStep()
    {       
        SendFinishMessage();
    }
}
