/*
 * Runs the cake-mould buttering step, in which the player greases three moulds with either a
 * butter spray bottle or a plate of butter. Init places the moulds and both tools off-screen and
 * hooks drag-begin handlers, and Begin slides everything in. The first tool the player drags
 * becomes the only tool for the step and sends the other one away. Drop events arrive through the
 * "UguiDragTriggers" message, are matched to a mould index and run that tool's greasing sequence.
 * After each mould, judgeFinished either brings the plate back for the next mould or, once every
 * trigger is hidden, sends the finish message.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CakeMakeStep5 : BaseStep {
	[SerializeField]
	RectTransform _butterParent;
	[SerializeField]
	UGUIDrag _plateButter;
	[SerializeField]
	UGUIDrag _butterBottle;
		
	[SerializeField]
	List<RectTransform> _moulds = new List<RectTransform>();
	[SerializeField]
	List<GameObject> _triggers = new List<GameObject>();

	[SerializeField]
	List<RectTransform> _mouldsButterBottle = new List<RectTransform>();
	[SerializeField]
	List<RectTransform> _mouldsMaterials = new List<RectTransform>();
	[SerializeField]
	List<AlphaAnimation> _mouldsButter = new List<AlphaAnimation>();

	DynamicAsset _butterBottleIcon;
	FrameAnimation _butterBottleAnimation;

	/// <summary>
	/// Which tool was picked: -1 before any choice, 0 for the bottle and 1 for the plate.
	/// dragTriggerHandler and judgeFinished branch on it, and Init leaves it unchanged.
	/// </summary>
	int chooseType = -1;
	/// <summary>
	/// Latches the first tool choice, so later drag-begins only play the click sound.
	/// </summary>
	bool chooseButterType;
	
	public override void Init() {		
		base.Init();		
		// Activates the moulds' parent and parks each mould 400 units off-screen. beginAnimation
		// slides them in, for example mould 0 from y -737 to -210.
		_moulds[0].transform.parent.gameObject.SetActive(true);
		_moulds[0].transform.localPosition = new Vector3(-7f, -737f,0);
		_moulds[1].transform.localPosition = new Vector3(574f, 8f,0);
		_moulds[2].transform.localPosition = new Vector3(-586f, 18f, 0);
		chooseButterType = false;
		plateButterInit();
		butterBottleInit();
	}

	public override void Begin() {
		base.Begin();
		beginAnimation();
	}
	
	protected override void OnEnable()
    {
        base.OnEnable();
        Messenger.AddListener<bool,string>("UguiDragTriggers", dragTriggerHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
		Messenger.RemoveListener<bool,string>("UguiDragTriggers", dragTriggerHandler);
		// Removes the handlers Init added, so Init has to run again before the tools respond to
		// drags after a re-enable.
		_butterBottle.OnBeginDragAction -= butterBottleDragBegin;
		_plateButter.OnBeginDragAction -= plateButterDragBegin;
	}	

	void beginAnimation() {		
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Butter_the_cake_molds,1f,1f,true);
		_moulds[0].transform.DOLocalMove(new Vector3(-7f, -210f,0),1f);
		_moulds[1].transform.DOLocalMove(new Vector3(174f, 8f,0),1f);
		_moulds[2].transform.DOLocalMove(new Vector3(-186f, 18f,0),1f);
		butterBottleEnterAnimation();
		plateButterEnterAnimation();
	}

	#region butterBottle
	void butterBottleInit() {
		_butterBottle.transform.localPosition = new Vector3(652f, 216f, 0f);
		_butterBottleIcon = _butterBottle.GetComponent<DynamicAsset>();
		_butterBottleAnimation = _butterBottle.GetComponent<FrameAnimation>();
		_butterBottle.OnBeginDragAction += butterBottleDragBegin;
	}

	void butterBottleEnterAnimation() {
		Vector3[] positions = {new Vector3(652f, 216f, 0f),new Vector3(528f, 347f, 0f),new Vector3(364f, 447f, 0f),new Vector3(215f, 351f, 0f),new Vector3(158f, 248f, 0f)};
		// The path ends at (158, 248), the rest point that addButterBottle later returns the
		// bottle to.
		_butterBottle.transform.DOLocalPath(positions,1.0f,PathType.CatmullRom,PathMode.Sidescroller2D,10);
	}

	void butterBottleExitAnimation() {
		// Runs the entry path backwards, so the bottle ends at the start position Init gives it.
		Vector3[] positions = {new Vector3(158f, 248f, 0f),new Vector3(215f, 351f, 0f),new Vector3(364f, 447f, 0f),new Vector3(528f, 347f, 0f),new Vector3(652f, 216f, 0f)};
		_butterBottle.transform.DOLocalPath(positions,1.0f,PathType.CatmullRom,PathMode.Sidescroller2D,10);
		
	}

	void butterBottleDragBegin(UGUIDrag g,PointerEventData b) {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		// Only the first drag of either tool decides the choice and sends the plate away.
		if (!chooseButterType) {
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Yo_Ho,1f,1f,true);
			plateButterExitAnimation();
			chooseType = 0;
			chooseButterType = true;
		}
	}

	/// <summary>
	/// Greases mould index with the spray. The bottle's drag is disabled until the fade ends, the
	/// bottle returns to rest and the drag is restored.
	/// </summary>
	void addButterBottle(int index) {
		AudioManager.Instance.PlayMusic(SoundConfig.Sound_ButterSpray);
		_butterBottleAnimation.Play();
		_butterBottle.enabled = false;
		_triggers [index].gameObject.SetActive (false);
		// The duration and OnFinish are set before the object is activated below, so the callback
		// is in place for this fade.
		_mouldsButterBottle[index].GetComponent<AlphaAnimation>().DurationTime = 2.5f;
		_mouldsButterBottle[index].GetComponent<AlphaAnimation>().OnFinish = delegate
		{
			AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_ButterSpray);
			_butterBottleAnimation.Stop();
			// Runs before the bottle returns. With chooseType 0, judgeFinished only acts once all
			// triggers are hidden.
			judgeFinished();

			// Swaps the bottle's sprite and waits for onInited before resizing the image and
			// moving the bottle back.
			_butterBottleIcon.url = "CCATS1073/UI/cake/2/butter_bottle0.png";
			_butterBottleIcon.onInited.AddListener(delegate 
			{
				_butterBottleIcon.onInited.RemoveAllListeners();
				_butterBottleIcon.onInited.RemoveAllListeners();
				_butterBottle.GetComponent<Image>().SetNativeSize();
				_butterBottle.transform.DOLocalMove(new Vector2(158f, 248f), 0.5f).OnComplete(delegate {
					// Once the bottle is back at rest, DragTrigger.send is reset and dragging and
					// raycasts are turned back on for the next mould.
					_butterBottle.GetComponent<DragTrigger>().send = false;
					_butterBottle.enabled = true;
					_butterBottle.GetComponent<Image>().raycastTarget = true;
				});
			});
			_butterBottleIcon.LoadSprite();
		};
		_mouldsButterBottle [index].gameObject.SetActive (true);
	}
	#endregion

	#region plateButter
	void plateButterInit() {
		// The plate's parent starts at x -534. plateButterEnterAnimation moves it 400 units in, to
		// -134.
		_butterParent.transform.localPosition = new Vector3(-534f, 201f, 0f);
		_plateButter.OnBeginDragAction += plateButterDragBegin;
	}

	void plateButterEnterAnimation() {
		// Drag is re-enabled only on arrival. judgeFinished calls this again between moulds.
		_butterParent.transform.DOLocalMove(new Vector2(-134f,201),1f).OnComplete(delegate {
			_plateButter.enabled = true;
            _plateButter.GetComponent<Image>().raycastTarget = true;
		});
	}

	void plateButterExitAnimation() {		
		_butterParent.transform.DOLocalMove(new Vector2(-534f,201),1f).OnComplete(delegate {
			// The plate is reactivated only after its parent is off-screen, because addPlateButter
			// hides it before this runs.
			_plateButter.gameObject.SetActive (true);
		});
	}
	
	void plateButterDragBegin(UGUIDrag g,PointerEventData b) {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		if (!chooseButterType) {
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Know_what_I_want,1f,0f,true);
			butterBottleExitAnimation();
			chooseType = 1;
			chooseButterType = true;
		}		
	}

	/// <summary>
	/// Holds the current butter object, so a repeat call destroys any leftover one before it
	/// creates another.
	/// </summary>
	GameObject desObj;
	void addPlateButter(int index) {
		if (desObj != null) {
			GameObject.Destroy(desObj);
			desObj = null;
		}
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_PourFlour);
		_triggers [index].gameObject.SetActive (false);
		// The butter object is placed 71 units up and then tweened to (-3.5, -15) over 0.5 s.
		GameObject butterObj = Utils.addChild(_plateButter.gameObject, _mouldsMaterials [index].transform);
		desObj = butterObj;
		butterObj.transform.localPosition = new Vector3(0f, 71f, 0f);
		butterObj.gameObject.SetActive (true);

		_plateButter.enabled = false;
		_plateButter.gameObject.SetActive (false);
		// Resets the plate to its parent's origin, so it re-enters at its original spot.
		_plateButter.transform.localPosition = Vector3.zero;
		plateButterExitAnimation ();

		butterObj.transform.DOLocalMove (new Vector3 (-3.5f, -15f, 0f), 0.5f).OnComplete (delegate {
			// The fade object hides itself when it finishes. 0.3 s after the fade starts, the same
			// buttered-mould image that the bottle path uses is shown and completion is checked.
			_mouldsButter [index].OnFinish = delegate {
				_mouldsButter [index].gameObject.SetActive (false);
			};
			_mouldsButter [index].gameObject.SetActive (true);
			SetTimeout.add(0.3f,delegate {
				_mouldsButterBottle [index].gameObject.SetActive (true);
				judgeFinished ();
			},true);
			if (desObj!= null) {
				GameObject.Destroy (desObj);
				desObj = null;
			}
		});
	}
	#endregion

	void dragTriggerHandler(bool status,string trigger) {
		if (status) {
			// Each trigger name maps to mould index 0, 1 or 2. The bottle starts spraying while it
			// is still moving, but the plate calls addPlateButter only after its 0.5 s move
			// completes.
			if (trigger == "trigger_0") {
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
				_triggers[0].gameObject.SetActive(false);
				if(chooseType == 0) {			
					_butterBottle.transform.DOLocalMove(new Vector3(42f, -84f),0.5f);
					addButterBottle(0);
				}else if(chooseType == 1) {		
					_plateButter.enabled = false;
					_plateButter.transform.DOLocalMove(new Vector3(138f, -320f),0.5f).OnComplete(delegate {
						addPlateButter(0);
					});
				}
			} else if (trigger == "trigger_1") {
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
				_triggers[1].gameObject.SetActive(false);			
				if(chooseType == 0) {
					_butterBottle.transform.DOLocalMove(new Vector3(198f,60f),0.5f);
					addButterBottle(1);
				}else if(chooseType == 1) {
					_plateButter.enabled = false;
					_plateButter.transform.DOLocalMove(new Vector3(312f, -118f),0.5f).OnComplete(delegate {
						addPlateButter(1);
					});
				}
			} else if (trigger == "trigger_2") {
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
				_triggers[2].gameObject.SetActive(false);			
				if(chooseType == 0) {
					_butterBottle.transform.DOLocalMove(new Vector3(-86f,88f),0.5f);
					addButterBottle(2);
				}else if(chooseType == 1) {
					_plateButter.enabled = false;
					_plateButter.transform.DOLocalMove(new Vector3(-53f, -153f),0.5f).OnComplete(delegate {
						addPlateButter(2);
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Checks whether the step is done. Every trigger hidden means every mould is greased, and an
	/// empty trigger list counts as finished.
	/// </summary>
	void judgeFinished() {
		bool finish = true;		
		for (int i = 0; i < _triggers.Count; i++) {
			if (_triggers[i].activeSelf) {
				finish = false;
				break;
			}
		}
		if (!finish) {
			// The plate re-enters 1.5 s later for the next mould. The bottle path needs nothing
			// here because addButterBottle re-enables the bottle itself.
			if(chooseType == 1) {
				SetTimeout.add(1.5f,delegate {
					plateButterEnterAnimation();
				},true);
			}
			return;
		}
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Yo_Ho);
		// Plays the voice line, then sends the finish message 0.8 s later.
		SetTimeout.add(0.8f,delegate {
			SendFinishMessage();
		},true);
	}
}
