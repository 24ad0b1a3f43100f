/*
 * Runs the ingredient step as three independent tasks: dragging three eggs onto the bowl, tapping
 * the sugar shaker and tapping the butter plate. Each tool slides in from off-screen at Begin and
 * becomes usable when its tween ends. Each finished task sets its flag in _finishMaterial and
 * calls showNext. showNext shows a one-time finger hint for an unfinished task and, once all three
 * flags are true, dispatches GameFinishStep after half a second. Egg drops arrive through the
 * UguiDragTriggers message, which is subscribed only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CakeMakeStep2 : BaseStep
{
	[SerializeField][Tooltip("碗的触碰区域")]private GameObject _bowlTrigger;
	[SerializeField] private RectTransform _eggsParent;
	[SerializeField] private RectTransform _butterParent;
	[SerializeField] private RectTransform _bowlButter;
	[SerializeField] private DynamicAsset _plateButter;
	[SerializeField] private DynamicAsset _addButter;
	[SerializeField] private List<UGUIDrag> _drageggs = new List<UGUIDrag>();
	[SerializeField] private List<RectTransform> _bowlEggs = new List<RectTransform>();
	[SerializeField] private Button _sugar;
	[SerializeField] private FrameAnimation _sugarAnimation;
	[SerializeField] private RectTransform _bowlSugar;
	private UGUIDrag _currenEggs;
	/// <summary>
	/// Count of eggs already broken into the bowl. It also selects the next _bowlEggs entry, so
	/// that list needs at least three items.
	/// </summary>
	private int eggsNumber;
	/// <summary>
	/// These three flags make each hint appear at most once. Starting an interaction also sets its
	/// flag, so no hint is shown for that task afterward.
	/// </summary>
	private bool showEggFinger;
	private bool showButterFinger;
	private bool showSugaeFinger;
	
	
	/// <summary>
	/// Completion flags for the three tasks, filled in Init. Init must run only once, because Add
	/// throws if a key already exists.
	/// </summary>
	private Dictionary<string,bool> _finishMaterial =  new Dictionary<string, bool>();
	
	/// <summary>
	/// Number of the next butter piece, from 1 to 5. It is never reset, so the pour sequence runs
	/// only once.
	/// </summary>
	private int butterNumber = 1;

	public override void Init()
	{
		base.Init();
		_finishMaterial.Add("egg",false);
		_finishMaterial.Add("sugar",false);
		_finishMaterial.Add("butter",false);
		
		eggsInit();
		sugarInit();
		butterInit();
	}

	public override void Begin()
	{
		base.Begin();
		beginAnimation();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler );
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler );
	}

	private void beginAnimation()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
		eggsEnterAnimation();
		sugarEnterAnimation();
		butterEnterAnimation();
	}

	#region Eggs

	private void eggsInit()
	{
		_eggsParent.transform.localPosition = new Vector3(-630, 198, 0);
		for (int i = 0; i < _drageggs.Count; i++)
		{
			_drageggs[i].OnBeginDragAction += eggsDragBegin;
		}
		// Eggs cannot be dragged until their slide-in completes.
		eggCanDrag(false);
	}

	private void eggsEnterAnimation()
	{
		// Only the egg tray calls showNext on arrival, which at that point shows a hint for the
		// first unfinished task.
		_eggsParent.transform.DOLocalMove(new Vector3(-230, 198, 0), 1.25f).OnComplete(() =>
		{
			eggCanDrag(true);
			showNext();
		});
	}

	private void eggsExitAnimation()
	{
		_eggsParent.transform.DOLocalMove(new Vector3(-630, 198, 0), 0.8f).OnComplete(() =>
		{
			
		});
		// The task is marked done as soon as the exit tween starts, not when it ends; sugar and
		// butter behave the same way.
		_finishMaterial["egg"] = true;
		showNext();
	}

	private void eggsDragBegin(UGUIDrag g, PointerEventData pointerEventData)
	{
		_eggsParent.SetAsLastSibling();
		// Remembered so that the drop handler knows which egg reached the bowl.
		_currenEggs = g;
		FingerView.Instance .Hide();
		showEggFinger = true;
	}

	private void eggCanDrag(bool status)
	{
		for (int i = 0; i < _drageggs.Count; i++)
		{
			_drageggs[i].enabled = status;
			_drageggs[i].GetComponent<Image>().raycastTarget = status;
		}
	}
	
	/// <summary>
	/// Only an entry into trigger_Bowl matters here. All eggs are disabled first, so no second egg
	/// can start while this one plays out.
	/// </summary>
	private void dragTriggerHandler(bool status,string trigger)
	{
		if (status&&trigger == "trigger_Bowl")
		{
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			eggCanDrag(false);
			_currenEggs.enabled = false;
			_currenEggs.transform.DOLocalRotate(Vector3.zero, 0.6f);
			_currenEggs.transform.DOLocalMove(new Vector3(440, -230, 0), 0.8f).OnComplete(() =>
			{
				_currenEggs.GetComponent<PositionAnimation>().OnFinish = (() =>
				{
					AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_EggBreak);
					Vector3 parentPosition;

					// Breaking position by egg count: 0 goes to (160,-230), 1 to (294,-195), and 2
					// or more to (243,-230).
					if (eggsNumber == 0)
					{
						parentPosition = (new Vector3(160,-230,0));
					}
					else if (eggsNumber == 1)
					{
						parentPosition = (new Vector3(294,-195,0));
					}
					else if (eggsNumber == 2)
					{
						parentPosition = (new Vector3(243,-230,0));
					}
					else
					{
						parentPosition = (new Vector3(243,-230,0));
					}
					
						_currenEggs.transform.DOLocalMove(parentPosition, 0.5f).OnComplete(() =>
						{
							_currenEggs.GetComponent<FrameAnimation>().onPlayEndCall = () =>
							{
								_currenEggs.gameObject.SetActive(false);
								// Shows the bowl egg for the current count, then increments it.
								// After the third egg eggsNumber is 3, so drags are turned back
								// off and the tray exits.
								_bowlEggs[eggsNumber++].gameObject.SetActive(true);
								eggCanDrag(true);
								if (eggsNumber > 2)
								{
									eggCanDrag(false);
									AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_You_are_very_talented);
									eggsExitAnimation();
								}
							};
							_currenEggs.GetComponent<FrameAnimation>().Play();
						});
				});
				_currenEggs.GetComponent<PositionAnimation>().Play();
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			});
		}
	}
	#endregion

	#region Sugar

	private void sugarInit()
	{
		_sugar.enabled = false;
		_sugar.onClick.AddListener(sugarClickHandler);
		_sugar.transform.localPosition =new Vector3(-630, 198, 0);
	}

	private void sugarEnterAnimation()
	{
		_sugar.transform.DOLocalMove(new Vector3(18, 236, 0), 1.05f).OnComplete(() =>
			{
			_sugar.enabled = true;
		});
	}
	private void sugarExitAnimation()
	{
		_sugar.transform.DOLocalMove(new Vector3(-630, 198, 0), 0.8f);
		_finishMaterial["sugar"] = true;
		showNext();
	}

	private void sugarClickHandler()
	{
		showSugaeFinger = true;
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		_sugar.enabled = false;
		_sugar.transform.SetAsLastSibling();
		FingerView.Instance.Hide();
		_sugar.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.5f);
		// Tilts the shaker and moves it over the bowl, plays the shaker sound and animation for 3
		// seconds, then returns it and finishes the task.
		_sugar.transform.DOLocalMove(new Vector3(101, 220, 0), 0.7f).OnComplete(() =>
			{
				AudioManager.Instance.PlayMusic(SoundConfig.Sound_SaltShaker);
				_sugarAnimation.gameObject.SetActive(true);
				_bowlSugar.gameObject.SetActive(true);
				SetTimeout.add(3.0f, () =>
				{
					AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_SaltShaker);
					AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Sweet);
					_sugarAnimation.gameObject.SetActive(false);
					_sugar.transform.DOLocalRotate(Vector3.zero, 0.4f);
					_sugar.transform.DOLocalMove(new Vector3(18, 236, 0), 0.6f).OnComplete(() =>
						{
							sugarExitAnimation();
						});
				},true);
			});
	}


	#endregion
	#region Butter
	private void butterInit()
	{
		_butterParent.transform.localPosition = new Vector3(-630, 198, 0);
		_butterParent.GetComponent<Button>().enabled = false;
		_butterParent.GetComponent<Button>().onClick.AddListener(butterClickHandler);
	}

	private void butterEnterAnimation()
	{
		_butterParent.transform.DOLocalMove(new Vector3(254, 178, 0), 0.9f).OnComplete(() =>
		{
			_butterParent.GetComponent<Button>().enabled = true;
		});
	}

	private void butterExitAnimation()
	{
		_butterParent.transform.DOLocalMove(new Vector3(-630, 198, 0), 0.7f).OnComplete(() =>
		{
		});
		_finishMaterial["butter"] = true;
		showNext();
	}
	
	private void butterClickHandler()
	{
		showButterFinger = true;
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		_butterParent.GetComponent<Button>().enabled = false;
		_butterParent.transform.SetAsLastSibling();
		FingerView.Instance.Hide();
		_butterParent.transform.DOLocalRotate(new Vector3(0,0,-60), 0.4f);
		_butterParent.transform.DOLocalMove(new Vector3(-196, 135, 0), 0.6f).OnComplete(() =>
		{
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Hit);
			addButterAnimation();
		});
	}

	/// <summary>
	/// Adds butter pieces one per call. For n from 1 to 5, a copy of _addButter loads bowl_butter
	/// n; once loaded, the plate switches to butter n-1, the piece moves into _bowlButter, and n
	/// increases after 0.35 seconds. At n = 6 the plate hides and the tool returns and exits.
	/// </summary>
	private void addButterAnimation()
	{
		if (butterNumber <= 5)
		{
			DynamicAsset _addButterIcon = Utils.AddChild<DynamicAsset>(_addButter.gameObject, _butterParent);
			_addButterIcon.url = "DALNEREL/UI/cookie/2-4/Common/bowl_butter" + butterNumber + ".png";
			_addButterIcon.onInited.AddListener(() =>
			{
				_plateButter.url = "DALNEREL/UI/cookie/2-4/Common/butter" + (butterNumber - 1) + ".png";
				_plateButter.LoadSprite();
				// Reparenting happens before the move, so (-75,-75) is taken relative to
				// _bowlButter.
				_addButterIcon.transform.SetParent(_bowlButter);
				_addButterIcon.gameObject.SetActive(true);
				_addButterIcon.gameObject.name = "Butter" + butterNumber;
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
				_addButterIcon.transform.DOLocalMove(new Vector3(-75,-75,0), 0.2f);
				SetTimeout.add(0.35f,() =>
				{
					butterNumber++;
					addButterAnimation();
				},true);
			});
			_addButterIcon.LoadSprite();
		}
		else
		{
			_plateButter.gameObject.SetActive(false);
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_GoodJob);
			SetTimeout.add(0.4f, () =>
			{
				_butterParent.transform.DOLocalRotate(Vector3.zero, 0.4f);
				_butterParent.transform.DOLocalMove(new Vector3(254, 178, 0), 0.6f).OnComplete(() =>
				 {
					 butterExitAnimation();
				 });
			}, true);
		}
	}
	#endregion

	/// <summary>
	/// Stops at the first unfinished flag it meets and shows that task's hint only if it has not
	/// been shown yet. b stays true only when no flag is false, and only then is the finish event
	/// scheduled.
	/// </summary>
	private void showNext()
	{
		var b = true;
		foreach (var a in _finishMaterial)
		{
			if (a.Value == false)
			{
				b = false;
				switch (a.Key)
				{
					case "egg":
						if (!showEggFinger)
						{
							FingerView.Instance.ShowFingerMove(_eggsParent.position,_bowlTrigger.transform.position,5,1f);
							showEggFinger = true;
						}
						break;
					case "butter":
						if (!showButterFinger)
						{
							FingerView.Instance.ShowFinger(_butterParent.transform.position);
							showButterFinger = true;
						}
						break;
					case "sugar":
						if (!showSugaeFinger)
						{
							FingerView.Instance.ShowFinger(_sugar.transform.position);
							showSugaeFinger = true;
						}
						break;
				}

				break;
			}
		}

		if (b)
		{
			SetTimeout.add(0.5f, () =>
			{
				Messenger.DispatchEvent("GameFinishStep", StepNumber);
			},true);
		}
	}
}
