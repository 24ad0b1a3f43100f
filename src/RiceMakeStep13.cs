/*
 * Runs a three-round scooping interaction with a draggable spatula. Begin slides the bowl in, then
 * moves the spatula in along a path before dragging is allowed. Whenever the "UguiDragTrigger"
 * message reports true, dragIsInTrigger stops dragging, moves the spatula to that round's point in
 * the pan and starts spatulaAniamtion. That method wobbles the spatula, carries the rice to the
 * bowl, swaps the pan and bowl sprites and advances _spatulaNumber. After the third scoop,
 * spatulaBack slides the props away and dispatches "GameFinishStep". Init must run before Begin,
 * and the message listener exists only while the object is enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine.EventSystems;

/// <summary>
/// 铲子翻炒
/// </summary>
public class RiceMakeStep13 : BaseStep
{
	/// <summary>
	/// Drag target; toggling its enabled flag is how the step locks and unlocks dragging between
	/// animations.
	/// </summary>
	[SerializeField] private UGUIDrag _spatula;
	[SerializeField] private RectTransform _spatulaMask;
	[SerializeField] private GameObject _spatulaRice;
	[SerializeField] private RectTransform _bowl;
	[SerializeField] private DynamicAsset _bowlRice;
	[SerializeField] private DynamicAsset _finishState;
	[SerializeField] private RectTransform _pan;
	[SerializeField] private RectTransform _desk;
	[SerializeField] private RectTransform _showBg;
	/// <summary>
	/// Set from each trigger message and cleared when a drag ends; dragIsInTrigger branches on it
	/// straight after assigning it.
	/// </summary>
	private bool fry;
	/// <summary>
	/// Count of finished scoops, from 0 to 3; it picks each round's pan point, wobble path and
	/// sprites.
	/// </summary>
	private int _spatulaNumber;
	/// <summary>
	/// Mask offsets: maskIn is applied while the spatula dips into the pan and maskOut once it
	/// lifts out.
	/// </summary>
	private Vector3 maskIn = new Vector3(-93,	97,	0);
	private Vector3 maskOut = new Vector3(-168f, -62f,0);
	public override void Init()
	{
		base.Init ();
		// Dragging stays off until the intro in beginAnimation finishes; raycastTarget is switched
		// back on so the spatula can be picked again.
		_spatula.GetComponent<Image>().raycastTarget=true;
		_spatula.enabled=false;
		_spatula.dragChangeRotate =0;
		_spatula.transform.localPosition=new Vector3(-849f,211f);
		_spatulaMask.transform.localPosition = maskOut;
		_bowl.transform.localPosition = new Vector3(-699,318,0 );
		// Hides the hint finger as soon as the player starts dragging.
		_spatula.OnBeginDragAction += (UGUIDrag arg1, PointerEventData arg2) =>
		{
			FingerView.Instance.Hide ();
		};
		_spatula.OnEndDragAction += (UGUIDrag arg1, PointerEventData arg2) =>
		{

			fry=false;
		};
		_spatula.OnDragAction += (UGUIDrag arg1, PointerEventData arg2) =>
		{
		};
	}
	public override void Begin()
	{
		base.Begin ();
		beginAnimation ();
	}
	protected override void OnEnable()
	{
		base.OnEnable ();
		Messenger.AddListener<bool>("UguiDragTrigger",dragIsInTrigger);
	}
	protected override void OnDisable()
	{
		base.OnDisable ();
		Messenger.RemoveListener<bool> ("UguiDragTrigger",dragIsInTrigger);
	}
	/// <summary>
	/// Both tweens start inside the bowl's OnComplete, so the spatula appears only after the bowl's
	/// 0.8 s slide ends.
	/// </summary>
	private void beginAnimation()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

		_bowl.transform.DOLocalMove(new Vector3(-170,280),0.8f).OnComplete(()=>{
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
			_spatula.gameObject.SetActive(true);
			// The 2 s rotation outlasts the 1.2 s path, so drag and the finger hint from spatula
			// to pan are enabled only after both have ended.
			_spatula.transform.DOLocalRotate(new Vector3(0,0,100),2f).OnComplete(()=>{
				FingerView.Instance.ShowFingerMove(_spatula.transform.position,_pan.position,3,1);
				_spatula.enabled=true;
			});
			var  pos = new Vector3[]{new Vector3(-724,0), new Vector3(-472,124,0),	new Vector3(-416,244,0),new Vector3(-287,359,0),new Vector3(-122,465,0),new Vector3(86,401,0),new Vector3(235,315,0),new Vector3( 77,211,0)};
			_spatula.transform.DOLocalPath(pos, 1.2f, PathType.Linear, PathMode.Full3D, 10);
		});
	}
	/// <summary>
	/// A true status disables dragging and snaps the spatula to the current round's pan point over
	/// 0.5 s before playing the scoop; a false status re-enables dragging. When _spatulaNumber is 3
	/// or more, true only disables dragging.
	/// </summary>
	private void dragIsInTrigger (bool status)
	{
		fry = status;
		if (fry) {
			_spatula.enabled=false;
			if (_spatulaNumber == 0) {
				// Round 0 targets (-80,-150), round 1 (-35,-115) and round 2 (56,-156); each
				// wobble path in spatulaAniamtion begins at the same point.
				_spatula.transform.DOLocalMove(new Vector3(-80,-150,0),0.5f).OnComplete(()=>{
					_spatulaMask.transform.GetComponent<RectTransform>().anchoredPosition3D=maskIn;
					spatulaAniamtion();
				});

			}else if (_spatulaNumber == 1)
			{
				_spatula.transform.DOLocalMove(new Vector3(-35,-115,0),0.5f).OnComplete(()=>{
					_spatulaMask.transform.GetComponent<RectTransform>().anchoredPosition3D=maskIn;
					spatulaAniamtion();
				});
			}else if(_spatulaNumber==2)
			{
				_spatula.transform.DOLocalMove(new Vector3(56,-156,0),0.5f).OnComplete(()=>{
					_spatulaMask.transform.GetComponent<RectTransform>().anchoredPosition3D=maskIn;
					spatulaAniamtion();
				});
			}

		}else{
			_spatula.enabled=true;
		}
	}
	/// <summary>
	/// Builds a nine-point, 0.8 s PositionAnimation for the current round. Its OnFinish lifts the
	/// spatula with rice, moves it to the bowl at (-192,308) and only then increments
	/// _spatulaNumber, so the round index stays fixed while the animation runs.
	/// </summary>
	private void spatulaAniamtion()
	{
		// Reuses the component from an earlier round and only adds one the first time, so the
		// spatula never carries duplicates.
		PositionAnimation spatulaMove = _spatula.GetComponent<PositionAnimation> ();
		if (spatulaMove == null)
		{
			spatulaMove = _spatula.gameObject.AddComponent<PositionAnimation> ();
		}
		spatulaMove.isAutoPlay = false;
		spatulaMove.isLoop = false;
		spatulaMove.DurationTime =0.8f;
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_BreadFall);
		// The second sound starts 0.5 s after the first, inside the 0.8 s wobble.
		AudioManager.Instance.PlaySoundEffect(SoundConfig.riceFinish(),delayTime:0.5f);
		if (_spatulaNumber == 0) {
			spatulaMove.positionList.Clear ();
			spatulaMove.positionList.Add (new Vector3(-80,	-150,	0));
			spatulaMove.positionList.Add (new Vector3(-100,	-170,	0));
			spatulaMove.positionList.Add (new Vector3(-60,	-130,	0));
			spatulaMove.positionList.Add (new Vector3(-100,	-170,	0));
			spatulaMove.positionList.Add (new Vector3(-80,	-150,	0));
			spatulaMove.positionList.Add (new Vector3(-60,	-130,	0));
			spatulaMove.positionList.Add (new Vector3(-80,	-150,	0));
			spatulaMove.positionList.Add (new Vector3(-100,	-170,	0));
			spatulaMove.positionList.Add (new Vector3( -80,	-150,	0));
			// The pan's finish-state image advances one stage here, before the spatula leaves,
			// while the bowl image changes only when the spatula reaches the bowl.
			spatulaMove.OnFinish = () => {
				_spatulaRice.gameObject.SetActive(true);
				_spatulaMask.transform.localPosition = maskOut;
				_finishState.url = "CCATS1073/UI/rice/5/2.png";
				_finishState.LoadSprite();
				_spatula.transform.DOLocalMove(new Vector3(-192,308),0.8f).OnComplete(()=>{
					_bowlRice.url = "CCATS1073/UI/rice/5/ice1.png";
					_bowlRice.LoadSprite();

					_bowlRice.gameObject.SetActive(true);
					_spatulaRice.gameObject.SetActive(false);

					// The next round is unlocked by re-enabling drag and showing the finger hint
					// again from the spatula's new position near the bowl.
					_spatula.enabled=true;
					_spatula.GetComponent<Image>().raycastTarget=true;
					_spatulaNumber ++;
					FingerView.Instance.ShowFingerMove(_spatula.transform.position,_pan.position,3,1);
				});
			};
			spatulaMove.Play ();
		}else if(_spatulaNumber==1)
		{
			spatulaMove.positionList.Clear ();
			spatulaMove.positionList.Add (new Vector3(-35,	-115,	0));
			spatulaMove.positionList.Add (new Vector3(-55,	-135,	0));
			spatulaMove.positionList.Add (new Vector3(-35,	-115,	0));
			spatulaMove.positionList.Add (new Vector3(-15,	-100,	0));
			spatulaMove.positionList.Add (new Vector3(-35,	-135,	0));
			spatulaMove.positionList.Add (new Vector3(-55,	-115,	0));
			spatulaMove.positionList.Add (new Vector3(-35,	-135,	0));
			spatulaMove.positionList.Add (new Vector3(-15,	-100,	0));
			spatulaMove.positionList.Add (new Vector3( -35,	-135,	0));
			spatulaMove.OnFinish = () => {
				_spatulaRice.gameObject.SetActive(true);
				_spatulaMask.transform.localPosition = maskOut;
				_finishState.url = "CCATS1073/UI/rice/5/3.png";
				_finishState.LoadSprite();
				_spatula.transform.DOLocalMove(new Vector3(-192,308),0.8f).OnComplete(()=>{
					_bowlRice.url = "CCATS1073/UI/rice/5/ice2.png";
					_bowlRice.LoadSprite();

					_bowlRice.gameObject.SetActive(true);
					_spatulaRice.gameObject.SetActive(false);
					_spatula.enabled=true;
					_spatula.GetComponent<Image>().raycastTarget=true;
					_spatulaNumber ++;
					FingerView.Instance.ShowFingerMove(_spatula.transform.position,_pan.position,3,1);
				});
			};
			spatulaMove.Play();
		}else if(_spatulaNumber==2)
		{

			spatulaMove.positionList.Clear ();

			spatulaMove.positionList.Add (new Vector3(56,	-156,	0));
			spatulaMove.positionList.Add (new Vector3(36,	-176,	0));
			spatulaMove.positionList.Add (new Vector3(56,	-156,	0));
			spatulaMove.positionList.Add (new Vector3(76,	-136,	0));
			spatulaMove.positionList.Add (new Vector3(56,	-156,	0));
			spatulaMove.positionList.Add (new Vector3(36,	-176,	0));
			spatulaMove.positionList.Add (new Vector3(56,	-156,	0));
			spatulaMove.positionList.Add (new Vector3(36,	-176,	0));
			spatulaMove.positionList.Add (new Vector3(56,	-156,	0));
			// In the last round the pan's finish-state image is hidden instead of swapped,
			// dragging stays disabled and spatulaBack ends the step.
			spatulaMove.OnFinish = () => {
				_spatulaRice.gameObject.SetActive(true);
				_spatulaMask.transform.localPosition = maskOut;
				_finishState.gameObject.SetActive(false);
				_spatula.transform.DOLocalMove(new Vector3(-192,308),0.8f).OnComplete(()=>{
					_bowlRice.url = "CCATS1073/UI/rice/5/ice3.png";
					_bowlRice.LoadSprite();
					_bowlRice.gameObject.SetActive(true);
					_spatulaRice.gameObject.SetActive(false);
					_spatula.enabled=false;
					_spatulaNumber++;
					spatulaBack();
				});
			};
			spatulaMove.Play();
		}
	}
	/// <summary>
	/// Chains the exit: the pan leaves, then the spatula returns to its start point (-849,211) and
	/// is hidden, then bowl and desk move together. Only the desk tween's completion hides the
	/// desk's parent, shows the background and reports this step as finished.
	/// </summary>
	private void spatulaBack()
	{
		_desk.GetChild (0).gameObject.SetActive (false);
		_pan.transform.DOLocalMove (new Vector3 (808, -123, 0), 0.8f).OnComplete (() => {
			_spatula.transform.DOLocalMove(new Vector3(-849,211),0.8f).OnComplete(()=>{
				_spatula.gameObject.SetActive(false);
				// The 0.8 s bowl move is not awaited; the 1 s desk move is the one whose
				// completion ends the step.
				_bowl.transform.DOLocalMove(new Vector3(0,-92),0.8f);
				_desk.DOLocalMove(new Vector3(815,-137),1f).OnComplete(()=>{
					_desk.transform.parent.gameObject.SetActive(false);
					_showBg.gameObject.SetActive(true);
					Messenger.DispatchEvent<int> ("GameFinishStep", this.StepNumber);
				});
			});
		});
	}

}
