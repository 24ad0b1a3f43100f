/*
 * Shows a tutorial finger on the UI canvas in one of three ways: a looping or timed pointing
 * animation, a one-shot tap with a click marker, or a finger sliding between two points. A shared
 * instance is created on first use under ViewManager's view parent, and it keeps that parent's
 * Canvas for screen-to-canvas conversion. Timed endings go through SetTimeout. Each show path
 * cancels any pending Hide and clickAnimationHide before it schedules its own, so only the latest
 * request ends the display. Hide stops the frame animation and the DOTween tweens, clears both
 * timers and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FingerView : MonoBehaviour {

	public Canvas canvas;
	
	public RectTransform rectTransform;
	
	[SerializeField]
	FrameAnimation _animation;
	
	[SerializeField]
	GameObject _click;
	
	private static FingerView _instance;

	/// <summary>
	/// Set by Click and run once by clickAnimationHide, then cleared, so a later tap without a
	/// callback can't fire it again.
	/// </summary>
	CallBack clickCall;

	Vector3 startPosition;
	Vector3 endPosition;

	int showTimes;
	float duration;

	/// <summary>
	/// First access instantiates the Finger prefab from Resources and parents it under the view
	/// parent at local origin with unit scale; assigning the property replaces the cached instance.
	/// </summary>
	public static FingerView Instance
	{
		get
		{
			if (_instance == null)
			{
				// 先把预设体找出来  
				GameObject prefab = Instantiate(Resources.Load<GameObject>("UIPrefab/Others/Finger")) as GameObject; 
				_instance = prefab.GetComponent<FingerView>();
				prefab.name = _instance.GetType().ToString();
				prefab.transform.GetComponent<RectTransform>().SetParent(ViewManager.Instance.ViewParent);
				prefab.transform.localPosition = Vector3.zero;
				prefab.transform.localScale = Vector3.one;

				_instance.canvas = ViewManager.Instance.ViewParent.GetComponent<Canvas>();
				_instance.rectTransform = _instance.canvas.transform as RectTransform;
			}
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	public void Click(CallBack call)
	{
		clickCall = call;
		
		Vector2 pos;
		
		// Turns the mouse position into a point local to the canvas rect; when the conversion
		// fails nothing is shown and the stored callback is never run.
		bool flag = RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, canvas.worldCamera, out pos);
		if(flag)
		{
			// The finger, not the canvas rect, goes to the tap point.
			GetComponent<RectTransform>().anchoredPosition = pos;
			Instance.ShowClick(pos);
		}
	}

	/// <summary>
	/// The Vector2 overloads place the finger by anchoredPosition in canvas space, the Vector3
	/// overloads by world position.
	/// </summary>
	public void ShowFinger(Vector2 pos,float time = 0)
	{
		gameObject.SetActive(true);
		_click.SetActive(false);
		GetComponent<RectTransform>().anchoredPosition = pos;
		startFingerAnimation(time,true);
	}

	public void ShowFinger(Vector3 pos,float time = 0)
	{
		gameObject.SetActive(true);
		_click.SetActive(false);
		transform.transform.position = pos;
		startFingerAnimation(time,true);
	}

	public void ShowClick(Vector2 pos)
	{
		gameObject.SetActive(true);
		_click.SetActive(false);
		GetComponent<RectTransform>().anchoredPosition = pos;
		fingerClickShow();
	}

	public void ShowClick(Vector3 pos)
	{
		gameObject.SetActive(true);
		_click.SetActive(false);
		transform.transform.position = pos;
		fingerClickShow();
	}

	private void startFingerAnimation(float time,bool isLoop = true)
	{
		_animation.gameObject.SetActive(true);
		_animation.Stop();
		_animation.Loop = isLoop;
		_animation.Foward = true;
		_animation.isSetNativeSize = true;
		_animation.Play();
		
		// A time of 0 schedules no hide, so the looping finger stays until Hide is called, and
		// timers already pending are left as they are.
		if(time != 0)
		{
			if(SetTimeout.contains(Hide))
			{
				SetTimeout.remove(Hide);
			}
			
			if(SetTimeout.contains(clickAnimationHide))
			{
				SetTimeout.remove(clickAnimationHide);
			}
			
			SetTimeout.add(time,Hide,true);
		}
	}
	
	private void fingerClickShow()
	{
		_animation.gameObject.SetActive(true);
		_animation.Stop();
		_animation.Loop = false;
		_animation.Foward = true;
		_animation.isSetNativeSize = true;
		_animation.Play();
		
		_click.SetActive(true);
		
		if(SetTimeout.contains(Hide))
		{
			SetTimeout.remove(Hide);
		}
		
		if(SetTimeout.contains(clickAnimationHide))
		{
			SetTimeout.remove(clickAnimationHide);
		}
		
		// After 0.5 seconds the tap animation and marker are hidden and the click callback runs;
		// the finger object itself stays active.
		SetTimeout.add(0.5f,clickAnimationHide,true);
	}
	
	private void clickAnimationHide()
	{
		_animation.gameObject.SetActive(false);
		_click.SetActive(false);
		if(clickCall != null)
		{
			clickCall();
			clickCall = null;
		}
	}

	public void ShowFingerMove(Vector3 _startPosition,Vector3 _endPosition,int loopTimes = -1,float durationTime = 1)
	{
		gameObject.SetActive(true);
		// -1 repeats the slide forever; a positive count gives that many passes, e.g. 2: after the
		// first pass showTimes is 1 and the slide restarts, after the second it is 0 and Hide
		// runs; 0 or 1 gives a single pass.
		showTimes = loopTimes;
		duration = durationTime;

		startPosition = _startPosition;
		endPosition = _endPosition;
		// Kills any running slide so its OnComplete can't keep restarting the old loop alongside
		// the new one.
		transform.DOKill();
		transform.transform.position = startPosition;
		_animation.AutoPlay = false;
		_animation.gameObject.SetActive(true);
		_animation.Stop();
		_animation.AutoPlay = true;
		_click.SetActive(false);
		
		if(SetTimeout.contains(Hide))
		{
			SetTimeout.remove(Hide);
		}
		
		if(SetTimeout.contains(clickAnimationHide))
		{
			SetTimeout.remove(clickAnimationHide);
		}

		showFingerMoveAnimation();
	}

	private void showFingerMoveAnimation()
	{
		// Stops the loop once Hide has deactivated the finger; Hide and a new move kill the
		// running tween.
		if(!gameObject.activeSelf)
		{
			return;
		}

		transform.transform.DOMove(endPosition,duration).OnComplete(()=>{
			if(showTimes == -1)
			{
				// Snaps back to the start before each new pass, because DOMove leaves the finger
				// at the end point.
				transform.transform.position = startPosition;
				showFingerMoveAnimation();
			}
			else
			{
				showTimes--;
				if(showTimes > 0)
				{
					transform.transform.position = startPosition;
					showFingerMoveAnimation();
				}
				else
				{
					Hide();
				}
			}
		});
	}
	
	public void Hide()
	{
		_animation.Stop();
		transform.DOKill();
		
		if(SetTimeout.contains(Hide))
		{
			SetTimeout.remove(Hide);
		}
		
		if(SetTimeout.contains(clickAnimationHide))
		{
			SetTimeout.remove(clickAnimationHide);
		}
		
		gameObject.SetActive(false);
	}
	
	
}
