/*
 * Runs the flour step of the cake game as a chain of tweens and input stages. Begin slides the
 * flour and sifter in and brings the spoon along a path, then enables the spoon's button. Clicking
 * it jiggles the spoon and allows dragging; dropping it on the griddle trigger (reported through
 * the "UguiDragTriggers" message) pours the flour into the sifter and enables the sifter's button.
 * Clicking the sifter shakes it until the bowl fill reports finishing, which sends the step's
 * finish message. Each stage turns on only the input the next stage needs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CakeMakeStep3 : BaseStep
{
	[SerializeField]
	RectTransform _flourParent;  //面粉父节点
	[SerializeField]
	[Tooltip("面粉勺子")]
	UGUIDrag _spoonForFlour;  //面粉勺子
	[SerializeField]
	RectTransform _spoonFlour;  //勺子中的面粉
	[SerializeField]
	[Tooltip("面粉塞子")]
	RectTransform _griddle;  //面粉筛子
	[SerializeField]
	[Tooltip("塞子中的面粉")]
	RectTransform _sifterlFlour;  //筛子中的面粉
	[SerializeField]
	GameObject _griddleEffect;  //筛子震动特效
	/// <summary>
	/// Its OnFinish callback, set in showGriddleAnimation, ends the step.
	/// </summary>
	[SerializeField]
    ImageFillAnimation _bowelFlour;  //碗里面的淡黄色面粉（简易位图合成的效果）

	public override void Init()
	{
		base.Init();

		// Both start to the right of their resting places; flourAnimation slides them to (90, 328)
		// and (0, 52).
		_flourParent.transform.localPosition = new Vector3(550, 328, 0); 
		_griddle.transform.localPosition = new Vector3(700, 52, 0);
		_sifterlFlour.gameObject.SetActive(false);

		// The spoon starts with both its button and its drag off; flourAnimation turns the button
		// on and the click handler turns dragging on.
		_spoonForFlour.GetComponent<Button>().onClick.AddListener(spoonForFlourClickHandler);
		_spoonForFlour.GetComponent<Button>().enabled = false;
		_spoonForFlour.enabled = false;
		_spoonForFlour.OnBeginDragAction += spoonForFlourDragBegin;
		_spoonForFlour.OnEndDragAction += spoonForFlourDragEnd;

		_griddle.GetComponent<Button>().enabled = false;
		_griddle.GetComponent<Button>().onClick.AddListener(griddleClickHandler);
	}

	public override void Begin ()
	{
		base.Begin ();
		beginAnimation();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Drop triggers are only handled while the step is enabled.
		Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
		// The drag handlers are subscribed only in Init, so after a disable they stay detached
		// until Init runs again.
		_spoonForFlour.OnBeginDragAction -= spoonForFlourDragBegin;
		_spoonForFlour.OnEndDragAction -= spoonForFlourDragEnd;
	}

	/// <summary>
	/// 开始动画
	/// </summary>
	void beginAnimation()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

		flourAnimation();
	}

	/// <summary>
	/// 面粉动画
	/// </summary>
	void flourAnimation()
	{
		_flourParent.gameObject.SetActive(true);
		// The sifter and spoon animations start only after the flour finishes sliding in.
		_flourParent.transform.DOLocalMove(new Vector3(90, 328, 0), 1f).OnComplete(()=>{
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);

			//筛子动画
			_griddle.transform.DOLocalMove(new Vector3(0, 52, 0), 0.6f);

			Vector3[] paths = {new Vector3(325, -90, 0),
							 new Vector3(244, 65, 0),
							 new Vector3(132, 214, 0),
							 new Vector3(-123, 153, 0),
							 new Vector3(40, 94, 0)};

			_spoonForFlour.gameObject.SetActive(true);
            // The path ends at (40, 94), where the click jiggle starts and ends.
            _spoonForFlour.transform.DOLocalPath(paths, 0.8f, PathType.Linear, PathMode.Full3D, 10).OnComplete(()=>{
				_spoonForFlour.enabled = false;
				_spoonForFlour.GetComponent<Button>().enabled = true;

				FingerView.Instance.ShowFinger(_spoonForFlour.transform.position, 0);
			});
		});
	}

	/// <summary>
	/// 点击勺子
	/// </summary>
	void spoonForFlourClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

		_spoonForFlour.GetComponent<Button>().enabled = false;
		_spoonForFlour.enabled = true;
		_spoonForFlour.GetComponent<Image>().raycastTarget = true;

		_spoonForFlour.GetComponent<Button>().enabled = false;
		_spoonForFlour.enabled = false;

		FingerView.Instance.Hide();

		// Shakes the spoon 20 units left and right of (40, 94) twice, ending back where it
		// started.
		Vector3[] paths = {new Vector3(40, 94, 0),
						new Vector3(60, 94, 0),
						new Vector3(40, 94, 0),
						new Vector3(20, 94, 0),
						new Vector3(40, 94, 0),
						new Vector3(60, 94, 0),
						new Vector3(40, 94, 0),
						new Vector3(20, 94, 0),
						new Vector3(40, 94, 0)};

		_spoonForFlour.transform.DOLocalPath(paths, 0.5f, PathType.Linear, PathMode.Full3D, 10).OnComplete(()=>{
			//出现沾满面粉的勺子
			_spoonFlour.gameObject.SetActive(true);
			// Dragging is enabled only after the shake, and the hint points from the spoon to the
			// sifter.
			_spoonForFlour.enabled = true;
			FingerView.Instance.ShowFingerMove(_spoonForFlour.transform.position, _griddle.transform.position, 5, 1f);
		});
	}

	void spoonForFlourDragBegin(UGUIDrag g, PointerEventData b)
	{
		FingerView.Instance.Hide();

		// A canvas with override sorting draws the dragged spoon above its siblings, and it is
		// removed when the drag ends or the drop is handled.
		Canvas _canvas = _spoonForFlour.GetComponent<Canvas>();
		if(_canvas == null)
		{
			_canvas = _spoonForFlour.gameObject.AddComponent<Canvas>();
		}
		_canvas.overrideSorting = true;
		_canvas.sortingOrder = 3;
	}

	void spoonForFlourDragEnd(UGUIDrag g, PointerEventData b)
	{
		Canvas _canvas = _spoonForFlour.GetComponent<Canvas>();
		if(_canvas != null)
		{
			Destroy(_canvas);
		}
	}

	/// <summary>
	/// 点击筛子
	/// </summary>
	void griddleClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);

		_griddle.GetComponent<Button>().enabled = false;
		FingerView.Instance.Hide();
		showGriddleAnimation();
	}

	/// <summary>
	/// 显示筛子的震动特效
	/// </summary>
	void showGriddleAnimation()
	{
		AudioManager.Instance.PlayMusic(SoundConfig.Sound_ShakeBowl, 1, true, false, true);

		// Sorting order 2 lifts the shaking sifter above normal UI but below the dragged spoon's
		// order 3.
		Canvas _canvas = _griddle.GetComponent<Canvas>();
		if(_canvas == null)
		{
			_canvas = _griddle.gameObject.AddComponent<Canvas>();
		}
		_canvas.overrideSorting = true;
		_canvas.sortingOrder = 2;
		
		_griddle.GetComponent<PositionAnimation>().Play();
		_griddleEffect.gameObject.SetActive(true);

		// The alpha list is rebuilt on every call, so the sifter flour fades from 1 to 0 over 7
		// units of duration.
		AlphaAnimation _alpha = _sifterlFlour.GetComponent<AlphaAnimation>();
		_alpha.alphaList.Clear();
		_alpha.alphaList.Add(1);
		_alpha.alphaList.Add(0);
		_alpha.DurationTime = 7;
		_alpha.Play();
		_bowelFlour.OnFinish = delegate {
			AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_ShakeBowl);
            AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Well_done);

			_griddle.GetComponent<PositionAnimation>().Stop();
			_griddleEffect.gameObject.SetActive(false);
			_griddle.transform.DOLocalMove(new Vector3(666, 40, 0), 0.8f).OnComplete(()=>{
				_griddle.gameObject.SetActive(false);
				SendFinishMessage();
			});
			
			// The canvas is removed right away, while the sifter is still sliding out.
			if(_canvas != null)
			{
				Destroy(_canvas);
			}
		};
		_bowelFlour.gameObject.SetActive(true);
	}

	void dragTriggerHandler(bool status, string trigger)
	{
		// Only successful drops on the griddle trigger are acted on; other triggers and releases
		// are ignored.
		if(status && trigger == "trigger_griddle")
		{
			Debug.LogWarning("trigger_griddle");

            _spoonForFlour.enabled = false;
            // SetParent keeps the world position by default, so the flour stays in place while the
            // empty spoon returns, then moves to (20, -9) in the sifter's space.
            _spoonFlour.transform.SetParent(_griddle);
            _spoonForFlour.BackPosition();
            _spoonFlour.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.6f);
            _spoonFlour.transform.DOLocalMove(new Vector3(20, -9, 0), 0.8f).OnComplete(delegate {
				Canvas _canvas = _spoonForFlour.GetComponent<Canvas>();
				if(_canvas != null)
				{
					Destroy(_canvas);
				}
                AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_PourCornKernal);
				_spoonFlour.GetComponent<AlphaAnimation>().Play();
				_sifterlFlour.gameObject.SetActive(true);
                _flourParent.transform.DOLocalMove(new Vector3(580, 305, 0), 0.8f).OnComplete(delegate {
		        	_flourParent.gameObject.SetActive(false);
		        });
                // After 0.6 seconds the spoon flour is hidden and put back under the spoon at its
                // origin, ready to show again, and the sifter becomes clickable.
                SetTimeout.add(0.6f, delegate {
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_AhHa);
                    _spoonFlour.gameObject.SetActive(false);
                    _spoonFlour.transform.SetParent(_spoonForFlour.transform);
                    _spoonFlour.transform.localPosition = Vector3.zero;
                    _griddle.GetComponent<Button>().enabled = true;
		        	FingerView.Instance.ShowFinger(_griddle.transform.position, 0);
		        }, true);
            });
		}
	}

	
}
