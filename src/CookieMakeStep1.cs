/*
 * Runs a scripted UI sequence for mixing dry ingredients. The bowl slides in, flour is scooped and
 * dropped onto a sifter, then sifted into the bowl. Baking powder is then spooned in, and a
 * blender is dragged around the bowl until a progress bar fills, after which the tools slide away
 * and SendFinishMessage is called. Control passes from tween OnComplete callbacks to button
 * clicks, to "UguiDragTriggers" messages handled in dragTriggerHandler, and finally to the
 * blendFlourAndBaking coroutine. Init puts every object at the start positions that Begin's
 * animations move from. The stirring state lives in isBlending, position, time and _progress,
 * which the trigger handler, the drag handlers and the coroutine all share.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CookieMakeStep1 : BaseStep
{
    [SerializeField]
    RectTransform _bowlMaterials;
    [SerializeField]
    RectTransform _bowel;
    [SerializeField]
    FrameAnimation _fogAniamtion;

    /// <summary>
    /// Opened on the first blender drag and reused on later drags, then closed once stirring
    /// finishes. The coroutine writes to it, so a drag must begin before the bowl trigger can start
    /// stirring.
    /// </summary>
    ProgressWidget _progress;

	/// <summary>
	/// 面粉桶
	/// </summary>
    [SerializeField]
    RectTransform _flourParent;
    [SerializeField,Tooltip("面粉勺子")]
    UGUIDrag _spoonForFlour;
    [SerializeField]
    RectTransform _spoonFlour;
    [SerializeField, Tooltip("面粉塞子")]
    RectTransform _griddle;
    [SerializeField, Tooltip("塞子中的面粉")]
    RectTransform _sifterlFlour;
    [SerializeField, Tooltip("塞面粉特效")]
    GameObject _griddleEffect;
    [SerializeField]
    ImageFillAnimation _bowelFlour;

	/// <summary>
	/// 烘培粉桶
	/// </summary>
    [SerializeField]
    RectTransform _bakingPowder;
    [SerializeField]
    UGUIDrag _spoonForBakingPowder;
    [SerializeField]
    RectTransform _spoonBakingPowder;
    [SerializeField]
    RectTransform _bowlBakingPowder;
    [SerializeField, Tooltip("铲子")]
    UGUIDrag _blenderHand;
    [SerializeField]
    GameObject _bowlTrigger;
    [SerializeField]
    DynamicAsset _mix;
    /// <summary>
    /// True only while the blender is over the bowl during a drag. The running coroutine breaks out
    /// of its loop on the first frame it sees false.
    /// </summary>
    bool isBlending = false;
    /// <summary>
    /// The blender's local position from the previous coroutine frame. An unchanged value means the
    /// blender stood still that frame. It starts at Vector3.one.
    /// </summary>
    Vector3 position = Vector3.one;
    /// <summary>
    /// Stirring progress. It is not reset when a new coroutine starts, so progress adds up across
    /// several dips into the bowl; only showBlenderAnimation sets it back to 0.
    /// </summary>
    float time = 0f;
    /// <summary>
    /// The enumerator of the stirring coroutine now running, kept so dragTriggerHandler can stop it
    /// before starting another.
    /// </summary>
    IEnumerator blending;
    /// <summary>
    /// Hides each tool and places it at its off-screen start. Button listeners are removed before
    /// being added, so repeated calls leave one listener each. The drag handlers added here are
    /// unhooked in OnDisable.
    /// </summary>
    public override void Init()
    {
        base.Init();
        _mix.gameObject.SetActive(true);
        _blenderHand.canDrag = false;
        _blenderHand.gameObject.SetActive(false);
        // The blender is moved under the bowl's parent so that its local path coordinates, and the
        // parent it is dragged under, match the bowl's.
        _blenderHand.transform.SetParent(_bowlMaterials.transform.parent);
        _blenderHand.dragingParentNode = _bowlMaterials.transform.parent;
        _blenderHand.transform.localEulerAngles = Vector3.zero;
        _blenderHand.transform.localPosition = new Vector3(657f, 150f, 0);
        _bowlTrigger.gameObject.SetActive(false);

        _bowel.transform.localPosition = new Vector3(-740f, 38f);
        _bakingPowder.gameObject.SetActive(false);
        _flourParent.gameObject.SetActive(false);
        _flourParent.transform.localPosition = new Vector3(580f,305f,0f);
        _spoonForFlour.gameObject.SetActive(false);
        _spoonFlour.gameObject.SetActive(false);
        _spoonForFlour.transform.localPosition = new Vector3(325f,-90f);
        _sifterlFlour.gameObject.SetActive(false);
        _griddle.transform.localPosition = new Vector3(666, 40);
        // Stays off until flour has been tipped onto it in dragTriggerHandler.
        _griddle.GetComponent<Button>().enabled = false;
        _griddle.GetComponent<Button>().onClick.RemoveListener(griddleClickHandler);
        _griddle.GetComponent<Button>().onClick.AddListener(griddleClickHandler);
        _sifterlFlour.gameObject.SetActive(false);
        _spoonForFlour.GetComponent<Button>().onClick.RemoveListener(spoonForFlourClickHandler);
        _spoonForFlour.GetComponent<Button>().onClick.AddListener(spoonForFlourClickHandler);
        // Enabled only after the slide-in path finishes, so an early click cannot start the shake.
        _spoonForFlour.GetComponent<Button>().enabled = false;
        _spoonForFlour.OnBeginDragAction += spoonForFlourDragBegin;
        _spoonForFlour.OnEndDragAction += spoonForFlourDragEnd;

        _bakingPowder.transform.localPosition = new Vector3(-476f,290f,0f);
        _spoonForBakingPowder.gameObject.SetActive(false);
        _spoonForBakingPowder.transform.localPosition = new Vector3(-418f,-21f,0f);
		_spoonForBakingPowder.GetComponent<Button>().onClick.RemoveListener(spoonForBakingPowderClickHandler);
		_spoonForBakingPowder.GetComponent<Button>().onClick.AddListener(spoonForBakingPowderClickHandler);
		_spoonForBakingPowder.GetComponent<Button>().enabled = false;
		_spoonForBakingPowder.OnBeginDragAction += spoonForBakingPowderDragBegin;
		// The drag component stays off until the spoon has been clicked and filled.
		_spoonForBakingPowder.enabled = false;
		_blenderHand.OnBeginDragAction += blenderDragBegin;
		_blenderHand.OnDragAction += blenderDraging;
		_blenderHand.OnEndDragAction += blenderDragEnd;

        // Being the last child of the bowl materials, the fog draws over everything else in the
        // bowl.
        _fogAniamtion.transform.SetParent(_bowlMaterials.transform);
        _fogAniamtion.transform.SetAsLastSibling();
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
        // Only the drag actions are unhooked here; the button listeners are left because Init
        // removes them before adding them again.
        _spoonForFlour.OnBeginDragAction -= spoonForFlourDragBegin;
        _spoonForFlour.OnEndDragAction -= spoonForFlourDragEnd;
        _blenderHand.OnBeginDragAction -= blenderDragBegin;
        _blenderHand.OnDragAction -= blenderDraging;
        _blenderHand.OnEndDragAction -= blenderDragEnd;
        _spoonForBakingPowder.OnBeginDragAction -= spoonForBakingPowderDragBegin;
    }

	/// <summary>
	/// 进来动画
	/// </summary>
	void beginAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        // Moves from Init's x = -740 to the centre in 1 s, then starts the flour part.
        _bowel.transform.DOLocalMove(new Vector3(0, 38f), 1f).OnComplete(() =>
        {
            flourAnimation();
        });
    }
    void flourAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        _flourParent.gameObject.SetActive(true);
        _flourParent.transform.DOLocalMove(new Vector3(175, 305), 1f).OnComplete(() =>
        {
            _griddle.transform.DOLocalMove(new Vector3(24f,40f), 0.6f);

            // Starts at the spoon's Init position (325, -90) and ends at (40, 94), the point the
            // click shake is centred on.
            Vector3[] path = new Vector3[5] {
                new Vector3(325f,-90f), 
                new Vector3(244f,65f), 
                new Vector3(132f,214f), 
                new Vector3(-123f,153f), 
                new Vector3(40f,94f) };
            _spoonForFlour.gameObject.SetActive(true);
            _spoonForFlour.transform.DOLocalPath(path, 0.8f).OnComplete(() =>
            {
                // The spoon cannot be dragged yet; the player must first click it to scoop.
                _spoonForFlour.enabled = false;
                _spoonForFlour.GetComponent<Button>().enabled = true;
                FingerView.Instance.ShowFinger(_spoonForFlour.transform.position);
            });
        });
    }
	void spoonForFlourClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_SaltShaker);

		_spoonForFlour.enabled = false;
		_spoonForFlour.GetComponent<Image>().raycastTarget = true;
		_spoonForFlour.GetComponent<Button>().enabled = false;
		FingerView.Instance.Hide();

		// Shakes x by ±20 around 40 (40→60→40→20…) at y = 94 over 0.5 s, ending back at (40, 94).
		Vector3[] path = new Vector3[9] {new Vector3(40f,94f), new Vector3(60f,94f), new Vector3(40f,94f), new Vector3(20f, 94f), new Vector3(40f,94f), new Vector3(60f,94f), new Vector3(40f,94f), new Vector3(20f,94f), new Vector3(40f,94f) };
		_spoonForFlour.transform.DOLocalPath(path, 0.5f).OnComplete(() =>
		{
			// After the shake the spoon shows flour and becomes draggable, and the hint points at
			// the sifter. A drop there raises "trigger_griddle".
			_spoonFlour.gameObject.SetActive(true);
			_spoonForFlour.enabled = true;
			_spoonForFlour.GetComponent<Image>().raycastTarget = true;
			FingerView.Instance.ShowFingerMove(_spoonForFlour.transform.position, _griddle.transform.position);
		});
	}
    void griddleClickHandler()
    {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

        // Turned off so that repeated clicks cannot restart the pour while it runs.
        _griddle.GetComponent<Button>().enabled = false;
        FingerView.Instance.Hide();
        showGriddleAnimation();
    }
    void showGriddleAnimation()
    {
        // A Canvas with overrideSorting and order 2 draws the sifter above its siblings while it
        // shakes. OnFinish destroys it so the normal order returns.
        Canvas canvas = _griddle.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = _griddle.gameObject.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = 2;
        _griddle.GetComponent<PositionAnimation>().Play();
		_griddleEffect.gameObject.SetActive(true);

		AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourFlour);

		AlphaAnimation alp  = _sifterlFlour.GetComponent<AlphaAnimation>();
		// The alpha keys are cleared and rebuilt, so each run fades the sifter flour from 1 to 0
		// over 6.5 s.
		_sifterlFlour.GetComponent<AlphaAnimation>().Clear();
		alp.alphaList.Clear();
		alp.alphaList.Add(1);
		alp.alphaList.Add(0);
		alp.DurationTime = 6.5f;
		alp.Play();
	    
        // Set before the fill object is activated, so the callback is already in place. It
        // retracts the flour tools to their Init positions and chains on to the baking powder.
        _bowelFlour.OnFinish = delegate() {

	        if (canvas != null)
	        {
		        GameObject.Destroy(canvas);
	        }
			AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourFlour);
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_GoodJob);
			_griddle.GetComponent<PositionAnimation>().Stop();
			_griddleEffect.gameObject.SetActive(false);
	        _griddle.transform.DOLocalMove(new Vector3(666, 40), 0.8f).OnComplete(() =>
	        {
		        _griddle.gameObject.SetActive(false);
	        });
	        _flourParent.transform.DOLocalMove(new Vector3(580, 305), 0.8f).OnComplete(() =>
	        {
		        _flourParent.gameObject.SetActive(false);
	        });
	        // Places the fog over the spot where the mixture will be stirred.
	        _fogAniamtion.transform.localPosition = new Vector3(-16f,71f);
            bakingPowderAnimation();
        };
        _bowelFlour.gameObject.SetActive(true);
    }
    void spoonForFlourDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
        // Order 3 draws the dragged spoon above the sifter's order 2. The canvas is removed again
        // in spoonForFlourDragEnd.
        Canvas canvas = _spoonForFlour.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = _spoonForFlour.gameObject.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = 3;
    }
    void spoonForFlourDragEnd(UGUIDrag g, PointerEventData b)
    {
        Canvas canvas = _spoonForFlour.GetComponent<Canvas>();
        if (canvas != null)
        {
            GameObject.Destroy(canvas);
        }
    }

	/// <summary>
	/// 烘培粉
	/// </summary>
	void bakingPowderAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
        _bakingPowder.gameObject.SetActive(true);
        _bakingPowder.DOLocalMove(new Vector3(-118f,290f), 1f).OnComplete(() =>
        {
            // Runs from the spoon's Init position (-418, -21) to (24, 78), around which the click
            // shake moves.
            Vector3[] path = new Vector3[7] {
                new Vector3( -418f,-21f,0),
				new Vector3( -350f,85f,0),
				new Vector3( -261f ,189f,0),
				new Vector3( -68f ,242f,0),
				new Vector3( 134f,197f,0),
				new Vector3( 211f,127f,0),
				new Vector3( 24f,78f,0)
            };

            _spoonForBakingPowder.gameObject.SetActive(true);
			_spoonForBakingPowder.transform.DOLocalPath(path, 1f).OnComplete(() =>
            {
                _spoonForBakingPowder.GetComponent<Button>().enabled = true;
                FingerView.Instance.ShowFinger(_spoonForBakingPowder.transform.position);
            });
        });
    }
    void spoonForBakingPowderClickHandler()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

        _spoonForBakingPowder.GetComponent<Button>().enabled = false;
        FingerView.Instance.Hide();

        // Shakes x by ±30 around 24 at y = 78 over 0.5 s. The last point is (54, 78).
        Vector3[] path = new Vector3[9] {new Vector3(24f,78f),new Vector3(54f,78f),new Vector3(24f, 78f), new Vector3(-6f, 78f), new Vector3(24f,78f), new Vector3(54f,78f), new Vector3(24f,78f), new Vector3(-6f,78f), new Vector3(54f,78f) };
        _spoonForBakingPowder.transform.DOLocalPath(path, 0.5f).OnComplete(() =>
        {
            _spoonBakingPowder.gameObject.SetActive(true);
            _spoonForBakingPowder.enabled = true;
            _spoonForBakingPowder.GetComponent<Image>().raycastTarget = true;
            // Clears any tweens left on the spoon's transform before the player starts dragging
            // it.
            _spoonForBakingPowder.transform.DOKill();
            // The hint points at the bowl's baking-powder layer. A drop there raises
            // "trigger_BakingPowder".
            FingerView.Instance.ShowFingerMove(_spoonForBakingPowder.transform.position, _bowlBakingPowder.transform.position);
        });
    }
    void spoonForBakingPowderDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
    }

	/// <summary>
	/// 显示铲子动画
	/// </summary>
	void showBlenderAnimation()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

        // Sends the baking-powder tub back to its Init position and hides it, while the blender
        // comes in at the same time.
        _bakingPowder.transform.DOLocalMove(new Vector3(-476f, 290f), 0.8f).OnComplete(() =>
        {
            _bakingPowder.gameObject.SetActive(false);
        });

        Vector3[] path = new Vector3[]
        {
            new Vector3( 584f,10f,0),
			new Vector3( 543f,156f,0),
			new Vector3( 436f,339f,0),
			new Vector3( 168f,465f,0),
			new Vector3( -107f,342f,0),
			new Vector3( 45f, 163f,0)
        };
        _blenderHand.gameObject.SetActive(true);
        _blenderHand.transform.DOLocalRotate(new Vector3(0, 0, -50f), 0.8f);
        // Ends at (45, 163), tilted -50°. Only then can the blender be dragged and is the bowl
        // trigger shown.
        _blenderHand.transform.DOLocalPath(path, 1f).OnComplete(() =>
        {
            _blenderHand.canDrag = true;
            _bowlTrigger.gameObject.SetActive(true);
            FingerView.Instance.ShowFingerMove(_blenderHand.transform.position, _bowlTrigger.transform.position);

            // Both the shared model progress and the local time are zeroed, so stirring starts
            // empty.
            Singleton<GameModel>.Instance.Progress = 0;
            time = 0;
        });
    }
    void blenderDragBegin(UGUIDrag g, PointerEventData b)
    {
        FingerView.Instance.Hide();
        if(_progress == null)
            _progress = WidgetManager.OpenWidget<ProgressWidget>();
    }
    void blenderDragEnd(UGUIDrag g, PointerEventData b)
    {
        // Resets the sprite and the bowl scale. Setting isBlending to false is what makes the
        // running coroutine break on its next frame.
        _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
        _blenderHand.GetComponent<DynamicAsset>().LoadSprite();

        _bowlMaterials.GetComponent<ScaleAnimation>().Stop();
        _bowlMaterials.localScale = Vector3.one;
		isBlending = false;
        StopCoroutine(blendFlourAndBaking());
	}
	void blenderDraging(UGUIDrag g, PointerEventData b)
	{ }
	/// <summary>
	/// Runs each frame while the blender is in the bowl. Only frames where the blender moved add to
	/// time, and the mix sprite changes at set time thresholds. When time passes 2.8, the finish
	/// sequence runs; when isBlending turns false, the loop exits and keeps the progress made so
	/// far.
	/// </summary>
	IEnumerator blendFlourAndBaking()
	{
		bool rePlaying = false;
		bool isNotMove = false;
		_fogAniamtion.gameObject.SetActive(true);
		_fogAniamtion.Play();

		bool _finish = false;

		_mix.gameObject.SetActive(true);
		AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing);

		yield return new WaitForSecondsRealtime(0.2f);
		while (time < 3.1f)
		{
			if(isBlending)
			{
				// An unchanged position since the last frame counts as standing still. The fog,
				// the bowl scaling and the mixing sound are then stopped.
				if(position == _blenderHand.transform.localPosition)
				{
					position = _blenderHand.transform.localPosition;
					isNotMove = true;
					_fogAniamtion.gameObject.SetActive(true);
					_fogAniamtion.Stop();
					_bowlMaterials.GetComponent<ScaleAnimation>().StopReset();
					_bowlMaterials.localScale = Vector3.one;
					// Cleared so that the next moving frame restarts the sound, the scaling and
					// the fog exactly once.
					rePlaying = false;

					AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
				}
				else
				{
					isNotMove = false;
					if (rePlaying == false)
					{
						AudioManager.Instance.PlayMusic(SoundConfig.Sound_LiquidMixing);
						rePlaying = true;
						_bowlMaterials.GetComponent<ScaleAnimation>().Play();
						_fogAniamtion.gameObject.SetActive(true);
						_fogAniamtion.Play();
					}
				}
				position = _blenderHand.transform.localPosition;

				if (isNotMove == false)
				{
					// Progress grows by elapsed seconds / 5 and is shown as time / 2.8. For
					// example, at 60 fps one frame adds about 0.0033, and 2.8 is reached after 14
					// s of movement in total.
					time += Time.deltaTime / 5;
					_progress.SetProgress(time / 2.8f);
					if (time > 2.8f)
					{
						AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
						AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding);

						_finish = true;
						_bowlMaterials.GetComponent<ScaleAnimation>().StopReset();
						_bowlMaterials.localScale = Vector3.one;
						_blenderHand.canDrag = false;
						_blenderHand.BackPosition();
						_blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
						_blenderHand.GetComponent<DynamicAsset>().LoadSprite();
						break;
					}
					// The three mix sprites appear after 2.5 s, 7.5 s and 12.5 s of movement (time
					// 0.5, 1.5 and 2.5), the later stages checked first.
					if (time > 2.5f)
					{
						_mix.url = "CCATS1073/UI/cookie/1/mixture1_mix3.png";
						_mix.LoadSprite();
					}
					else if (time > 1.5f)
					{
						_mix.url = "CCATS1073/UI/cookie/1/mixture1_mix2.png";
						_mix.LoadSprite();
					}
					else if (time > 0.5f)
					{
						_mix.url = "CCATS1073/UI/cookie/1/mixture1_mix1.png";
						_mix.LoadSprite();
						// The activeSelf check hides the separate flour and baking-powder layers
						// only the first time, as the mix sprite now shows them.
						if (_bowelFlour.gameObject.activeSelf)
						{
							_bowelFlour.gameObject.SetActive(false);
							_bowlBakingPowder.gameObject.SetActive(false);
						}
					}
				}
			}
			else
            {
				// The blender has left the bowl or the drag ended: stop the sound and fog and end
				// this coroutine. Time keeps its value for the next dip.
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LiquidMixing);
				_fogAniamtion.gameObject.SetActive(false);
				_fogAniamtion.Stop();
				break;
			}
			yield return 0;
		}
		if (_finish)
		{
			_fogAniamtion.gameObject.SetActive(false);
			_fogAniamtion.Stop();
			// After 0.6 s the progress bar closes, the blender returns to (584, 10) and the bowl
			// slides back to x = -740, then jp ends the step.
			SetTimeout.add(0.6f, new CallBack(() =>
			{
				_progress.Close();
				_blenderHand.transform.DOLocalMove(new Vector3(584f, 10f), 0.6f).OnComplete(() =>
				{
					_blenderHand.gameObject.SetActive(false);
					_bowel.transform.DOLocalMove(new Vector3(-740f, 38f), 0.8f).OnComplete(() =>
					{
						_bowel.gameObject.SetActive(false);
						jp();
					});
				});
			}),true);
		}
		
	}
	/// <summary>
	/// Handles "UguiDragTriggers" messages. A true status with the trigger name starts the matching
	/// drop; a false status for the bowl stops the stirring visuals.
	/// </summary>
	void dragTriggerHandler(bool status,string trigger)
	{
		if(status)
		{
			if(trigger == "trigger_griddle")
			{
				_spoonForFlour.canDrag = false;
				// The flour is moved under the sifter so it stays there while the spoon flies
				// back. Its move to (20, -9) is in the sifter's local space.
				_spoonFlour.transform.SetParent(_griddle);
				_spoonForFlour.BackPosition();
				_spoonFlour.transform.DOLocalRotate(new Vector3(0,0,-20f), 0.6f);
				_spoonFlour.transform.DOLocalMove(new Vector3(20f,-9f), 0.8f).OnComplete(() =>
				{
					_spoonFlour.GetComponent<AlphaAnimation>().Play();
					_sifterlFlour.gameObject.SetActive(true);
					SetTimeout.add(0.6f,new CallBack(() => {
                        
					_spoonFlour.gameObject.SetActive(false);
					// Put back under the spoon at its origin and hidden, so the spoon is back in
					// its empty state.
					_spoonFlour.transform.SetParent(_spoonForFlour.transform);
					_spoonFlour.transform.localPosition = Vector3.zero;
					// The sifter can now be clicked to pour, which leads to showGriddleAnimation.
					_griddle.GetComponent<Button>().enabled = true;
                    FingerView.Instance.ShowFinger(_griddle.transform.position);
                }),true);
				});
			}	
			else if(trigger == "trigger_BakingPowder")
			{
				_spoonForBakingPowder.canDrag = false;
				// Moved under the bowl materials so the powder stays in the bowl while the spoon
				// returns. Its move to (31, 65) is relative to the bowl materials.
				_spoonBakingPowder.transform.SetParent(_bowlMaterials);
				_spoonForBakingPowder.BackPosition();
				_spoonBakingPowder.transform.DOLocalRotate(new Vector3(0,0,-30f), 0.6f);
				_spoonBakingPowder.transform.DOLocalMove(new Vector3(31f,65f), 0.8f).OnComplete(() =>
				{
					_spoonBakingPowder.GetComponent<AlphaAnimation>().Play();
					_bowlBakingPowder.gameObject.SetActive(true);

					AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Uh_huh);
						SetTimeout.add(0.6f, new CallBack(() => {
							_spoonBakingPowder.gameObject.SetActive(false);
							_spoonBakingPowder.transform.SetParent(_spoonForBakingPowder.transform);
							_spoonBakingPowder.transform.localPosition = Vector3.zero;

							// Once the powder has faded, the blender phase begins.
							showBlenderAnimation();
						}),true);
				});
			}
			else if(trigger == "trigger_Bowl")
			{
                _blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender1.png";
                _blenderHand.GetComponent<DynamicAsset>().LoadSprite();

				// Set before the coroutine starts, because its first loop check after the 0.2 s
				// wait reads this flag.
				isBlending = true;
                _bowlMaterials.GetComponent<ScaleAnimation>().Play();
				// A new coroutine is started each time the blender enters the bowl, and the earlier
				// one is stopped: within its 0.2 s start wait it would not see that the blender
				// had left, and two loops would stir.
				if (blending != null) StopCoroutine(blending);
				blending = blendFlourAndBaking();
				StartCoroutine(blending);
			}
		}
		else
		{
			if(trigger == "trigger_Bowl")
			{
				_blenderHand.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cake/1/blender.png";
                _blenderHand.GetComponent<DynamicAsset>().LoadSprite();

                // Clearing the flag makes the stirring coroutine break on its next frame; the
                // progress in time is kept.
                isBlending = false;
				_bowlMaterials.GetComponent<ScaleAnimation>().StopReset();
                _bowlMaterials.localScale = Vector3.one;
            }
		}
	}
    /// <summary>
    /// Called only at the end of the finish sequence in blendFlourAndBaking.
    /// </summary>
    void jp()
    {
        SendFinishMessage();
    }

}
