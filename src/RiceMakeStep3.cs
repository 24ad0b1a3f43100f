/*
 * Runs a frying step in which the player drags a spatula over a pan. Begin slides the spatula in
 * and opens the progress widget. The drag callbacks set isDraging, and the "UguiDragTrigger"
 * message sets fry while the spatula is over the pan. While both flags hold, the dragAnimation
 * coroutine turns the beef and onion pans and reports progress, then turns loaded pan images stage
 * by stage. Once GameModel's Progress is at least 1, changState is queued through SetTimeout and
 * shows stages 5 to 7. After the last stage the spatula leaves and "GameFinishStep" is dispatched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class RiceMakeStep3 : BaseStep {
	[SerializeField] private GameObject _arrow;							//箭头
	[SerializeField] private GameObject _line;
	[SerializeField] private RectTransform _materials;					//第一次显示的combine图片合集
	[SerializeField] private RectTransform _materials2;					//煎祝完成显示的combine图片合集
	[SerializeField] private RectTransform _panOnion;					//锅+洋葱
	[SerializeField] private RectTransform _panBeef;					//牛锅
	[SerializeField][Tooltip("铲子")] private UGUIDrag _spatula;		//铲子
    private ProgressWidget _progress;
	[SerializeField] private DynamicAsset _panState;                    //牛肉锅
	[SerializeField] private CircleCollider2D _trigger;                 //碰撞区域
    [SerializeField] private AngleAnimation _oilObj;                    //煎的动作
	[SerializeField] private FrameAnimation _fogAniamtion;              //烟雾
    /// <summary>
    /// Prefix for the pan images; the stage number and ".png" are appended, so stage 3 loads
    /// ".../pan3.png".
    /// </summary>
    private string _stateChange = "CCATS1073/UI/rice/1/pan";            //变化状态使用
	/// <summary>
	/// Stage number used in image paths: 2 to 4 while the player turns the pan, 5 to 7 while
	/// changState swaps images, and above 7 once the step is done.
	/// </summary>
	private int _currentState = 2;										//当前牛肉煎祝阶段
    private bool isDraging = false;										//是否正在拖动铲子
    private bool _useStateImage = false;								//是否做完前面的一步使用了图片
    /// <summary>
    /// Degrees added per frame. Beef turns +0.5° and onion −0.5° each frame, so the 120° first
    /// phase takes 240 frames. Image stages add half that, 0.25°, so 60° also takes 240 frames.
    /// </summary>
    private float _space = 0.5f;                                        //奇怪的动作的参数
    private Vector3 _beefRotation;                                      //存储的牛肉煎的角度
    private Vector3 _onionRotation;                                     //存储的洋葱煎的角度
    private Vector3 _maskIn = new Vector3 (-106f, 106f, 0f);            //遮罩显示
	private Vector3 _maskOut = new Vector3 (-106f, -106f, 0f);          //遮罩隐藏
    private bool showDragFinger = false;								//让箭头手显示一次
    private bool fry = false;											//是否在煎

	public override void Init ()
	{
		base.Init ();
		// These handlers are removed only in the finish sequence of changState.
		_spatula.OnBeginDragAction += dragBegin;
		_spatula.OnEndDragAction += dragEnd;
		_spatula.OnDragAction += draging;

		// Moved under this step as the last sibling so the fog draws above the other children.
		_fogAniamtion.transform.SetParent (transform);
		_fogAniamtion.transform.SetAsLastSibling ();
	}

	//拖动开始时开始煎牛肉
	private void dragBegin (UGUIDrag g, PointerEventData b) 
	{
		isDraging = true;
        // Before completion a drag resumes frying; after completion it only queues the image chain
        // again.
        if (Singleton<GameModel>.Instance.Progress < 1.0f)
        {
			_beefRotation = _panBeef.transform.localEulerAngles;
			_onionRotation = _panOnion.transform.localEulerAngles;
            if (_useStateImage) {
                _panState.GetComponent<ScaleAnimation>().Play();
            }
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_FryingFood, 1f, true);
            _oilObj.Play ();
            // Only z is zeroed, so each new drag restarts the current stage's turn, and the
            // progress share it gives, from 0.
            _beefRotation.z = 0;
            StartCoroutine (dragAnimation ());
        }
        else
        {
            // 已经完成的情况再次拖动铲子
            //异步并且是唯一的
            if (SetTimeout.contains(changState))
            {
                SetTimeout.remove(changState);
            }
            SetTimeout.add(1.0f, changState);
        }
	}

	//拖动松开后止牛肉煎
	private void dragEnd (UGUIDrag g, PointerEventData b) 
	{
		// Clearing both flags ends the dragAnimation loop on its next frame and makes a pending
		// changState return at once.
		fry = false;
		isDraging = false;
		 
		_materials.GetComponent<ScaleAnimation> ().Stop ();
		_panState.GetComponent<ScaleAnimation> ().Stop ();
		
		if (Singleton<GameModel>.Instance.Progress < 1.0f) {
			_oilObj.Stop ();
			StopCoroutine (dragAnimation ());
		}
		_spatula.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition3D = _maskOut;
        AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FryingFood);
		_fogAniamtion.gameObject.SetActive (false);
	}

    #region 拖动铲子的遮罩

	//拖动铲子
	private void draging (UGUIDrag g, PointerEventData b) {
        if (fry)
        {
			_spatula.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition3D = _maskIn;
        }
        else
        {
			_spatula.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition3D = _maskOut;
        }
    }

	private IEnumerator dragAnimation ()
	{
		yield return new WaitForEndOfFrame ();
        while (isDraging)
        {
            if (fry)
            {//如果铲子碰到了牛肉锅
                // Completion is checked first, so once Progress reaches 1 the next frame over the
                // pan ends the hand turning and hands over to changState from stage 5.
                if (Singleton<GameModel>.Instance.Progress >= 1.0f)
                {//如果已经做完了第一个状态
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FryingFood);
                    _currentState = 5;
                    _panState.GetComponent<ScaleAnimation>().Stop();
                    _oilObj.gameObject.SetActive(false);
                    _panState.transform.localEulerAngles = Vector3.zero;
                    _arrow.SetActive(true);

                    _progress.resetProgress = false;
					_progress.Close (true);
                    _line.SetActive(true);
                    _fogAniamtion.gameObject.SetActive(false);
                    // The finger hint and the larger trigger radius apply only on the first
                    // completion; the radius goes back to 120 when the step finishes.
                    if (!showDragFinger)
                    {//提示动作
                        FingerView.Instance.ShowFingerMove(_arrow.transform.position, _line.transform.position, loopTimes:3, durationTime:1f);
                        showDragFinger = true;
                        _trigger.radius = 180f;
                    }

                    //异步并且是唯一的
                    if (SetTimeout.contains(changState))
                    {
                        SetTimeout.remove(changState);
                    }
                    SetTimeout.add(1.0f, changState);
                    // Ends the coroutine; from here on changState drives the remaining stages.
                    break;
                }
                else
                {
                    if (!_useStateImage)
                    {//直接动的牛肉锅还没有使用图片没有修改之前
                        _beefRotation.z += _space;
                        _onionRotation.z -= _space;
                        _panBeef.transform.localEulerAngles = _beefRotation;
                        _panOnion.transform.localEulerAngles = _onionRotation;
						if (_progress != null) {
							// The first phase fills the bar from 0 to 0.3; for example, at 60° it
							// shows 60 / 120 × 0.3 = 0.15.
							_progress.SetProgress(_beefRotation.z / 120f * 0.3f);
						}
                        //牛肉锅转到120度的时候的改成加载图片方式转动牛肉锅
                        if (_beefRotation.z >= 120)
                        {
                            _panState.onInited.AddListener(() =>
							{
                                _panState.onInited.RemoveAllListeners();
                                _useStateImage = true;
                                _beefRotation = _panState.transform.localEulerAngles;
								_panState.gameObject.SetActive (true);
                                _panState.GetComponent<ScaleAnimation>().Play();
								_materials.gameObject.SetActive (false);
							});
							_panState.LoadSprite();
                        }
                    }
                    else
                    {//切换到图片
                        _beefRotation.z += _space / 2;
			            if (_progress != null) {
                            // Each image stage adds 0.3. Stage 2 at 30° gives 0.3 + 0 + 30 / 60 ×
                            // 0.3 = 0.45, and stage 4 at 60° gives 1.2.
                            _progress.SetProgress(0.3f + (_currentState - 2) * 0.3f + _beefRotation.z / 60 * 0.3f);
                        }
                        _panState.transform.localEulerAngles = _beefRotation;
                        if (_beefRotation.z >= 60)
                        {//如果第一阶段的图片转动60度
                            _currentState++;
                            // The turn starts again from 0 at once, so each stage is counted
                            // once even while its image is still loading.
                            _beefRotation.z = 0;
                            // Stages from 5 up load no image here.
                            if (_currentState < 5)
                            {
                                _panState.url = _stateChange + _currentState + ".png";
                                // Clearing before adding leaves one callback for this load; the
                                // callback fits the new image and turns it back to 0°.
                                _panState.onInited.RemoveAllListeners();
                                _panState.onInited.AddListener(() =>
                                {
                                    _panState.onInited.RemoveAllListeners();
                                    _panState.GetComponent<Image>().SetNativeSize();

                                    _useStateImage = true;
                                    _panState.transform.localEulerAngles = Vector3.zero;
                                    _beefRotation = _panState.transform.localEulerAngles;
                                });
                                _panState.LoadSprite();
                            }
                        }
                    }
                }
            }
			// One step per frame, so the turning speed follows the frame rate.
			yield return 0;
		}
	}
	
	//切换切换切换切换
	private void changState () {
        // Stops the chain when the spatula is released or leaves the pan, or once every stage past
        // 7 is done.
        if (!fry || !isDraging || _currentState > 7)
        {
            return;
        }
        _panState.url = _stateChange + _currentState + ".png";
        _panState.onInited.RemoveAllListeners();
        _panState.onInited.AddListener(() =>
        {
            // Checked again when the image is ready, in case the drag ended after the request.
            if (!fry || !isDraging || _currentState > 7)
            {
                return;
            }
            _panState.GetComponent<Image>().SetNativeSize();
            if (_currentState == 4)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Uh_huh);
            }
            // Starting from stage 5, pan5, pan6 and pan7 are shown in turn; the counter then
            // reaches 8 and the finish branch runs.
            _currentState++;
            if (_currentState > 7)
            {//全部动画已经走完
                if (SetTimeout.contains(changState))
                {
                    SetTimeout.remove(changState);
                }

                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Oh_yeah);
                _panState.GetComponent<Image>().SetNativeSize();

                _panState.transform.localPosition = new Vector3(37f, -114.5f, 0f);

                _arrow.SetActive(false);
                _line.SetActive(false);
                // The finished pan group is hidden and the second materials set takes its place.
                _materials2.gameObject.SetActive(true);
                _panState.transform.parent.gameObject.SetActive(false);
                _spatula.enabled = false;
                
                _spatula.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition3D = _maskOut;

                // The spatula returns first. 0.8 s later it slides to x 608, the start of its
                // entry path, and only then are the handlers removed and the step reported.
                _spatula.BackPosition();
                SetTimeout.add(0.8f, delegate()
                {
                    _spatula.transform.DOLocalMove(new Vector3(608, 0, 0), 0.8f).OnComplete(delegate()
                    {
                        _spatula.OnBeginDragAction -= dragBegin;
                        _spatula.OnEndDragAction -= dragEnd;
                        _spatula.OnDragAction -= draging;
                        
                        _spatula.gameObject.SetActive(false);
                        _trigger.radius = 120f;
                        FingerView.Instance.Hide();
                        Messenger.DispatchEvent("GameFinishStep", StepNumber);
                    });
                });
            }
            else
            {
                if (!fry || !isDraging || _currentState > 7)
                {
                    return;
                }
                // The next image follows 1.5 s later while the drag continues.
                SetTimeout.add(1.5f, changState);
            }
        });
        _panState.LoadSprite();
    }
    #endregion

    //开始动画
	public override void Begin ()
	{
		base.Begin ();
		beginAnimation ();
	}

    #region 铲子动作

	//铲子开始动作
	private void beginAnimation () {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
		Vector3[] path = new Vector3[] {new Vector3 (608f, 0f), new Vector3 (547f, 128f), new Vector3 (433f, 248f), new Vector3 (327f, 326f), new Vector3 (-118f, 308f)};
		// Each run starts in the hand-turning phase, with the current stage's image path set ready
		// for the 120° swap.
		_useStateImage = false;
		_panState.url = _stateChange + _currentState + ".png";
		// _progress stays null until Begin opens the widget, which is why the coroutine checks it
		// before use.
		_progress = WidgetManager.OpenWidget<ProgressWidget>(null, true);
		_materials.SetParent(transform);
		_panBeef.gameObject.SetActive (true);
		_spatula.gameObject.gameObject.SetActive (true);
		_spatula.transform.DOLocalPath (path, 1.5f).OnComplete (delegate {

		});
	}

	//开始监听
	protected override void OnEnable ()
	{
		base.OnEnable ();
		// Paired with the removal in OnDisable, so the step reacts to trigger messages only while
		// it is enabled.
		Messenger.AddListener<bool>("UguiDragTrigger", dragIsInTrigger);
	}

	//卸载监听
	protected override void OnDisable ()
	{
		base.OnDisable ();
		Messenger.RemoveListener<bool>("UguiDragTrigger", dragIsInTrigger);
	}

	//监听是否进入触发区
	private void dragIsInTrigger (bool status) {
		// fry is stored even after completion, because dragAnimation and changState both read it.
		fry = status;
		// Before completion, entering the pan starts fog, sound, oil and the materials wobble, and
		// leaving stops them. After completion only the fog and mask are hidden.
		if (Singleton<GameModel>.Instance.Progress < 1.0f) {
			if (fry) {
				_fogAniamtion.gameObject.SetActive (true);
				_fogAniamtion.SetFrame (1);
				AudioManager.Instance.PlayMusic (SoundConfig.Sound_FryingFood, 1f, true);
				if (_oilObj.gameObject.activeSelf) {
					_oilObj.Play ();
				}
				if (_materials.gameObject.activeSelf) {
					_materials.GetComponent<ScaleAnimation> ().Play ();
                }
				_spatula.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition3D = _maskIn;
			} else {
				_fogAniamtion.gameObject.SetActive (false);
				_oilObj.Stop ();
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FryingFood);
                _materials.GetComponent<ScaleAnimation> ().Stop ();
				_spatula.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition3D = _maskOut;
			}
		} else {
			_fogAniamtion.gameObject.SetActive (false);
			_spatula.transform.GetChild (0).GetComponent<RectTransform> ().anchoredPosition3D = _maskOut;
		}
	}
    #endregion 铲子动作
}
