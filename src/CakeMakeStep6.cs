/*
 * Runs the step that pours the mix from a bowl into three moulds, one mould at a time in order 0,
 * 1, 2. The bowl enters along a curved path, and only then is its drag enabled and the first
 * mould's trigger shown with a finger hint. Each drop message from "UguiDragTriggers" tilts the
 * bowl over the current mould and shrinks the bowl's contents. addOriginal then fills the mould,
 * returns the bowl and advances the index. After the third mould the bowl and moulds leave and the
 * finish message is sent. The shared field index ties showTriggerIndex, the drop handler and
 * addOriginal together.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CakeMakeStep6 : BaseStep {
	[SerializeField]
	UGUIDrag _bowl;
	[SerializeField]
	RectTransform _bowlMix;
	[SerializeField]
	FrameAnimation _originalAnimation;

	[SerializeField]
	RectTransform _triggerList;

	[SerializeField]
	List<GameObject> _triggers = new List<GameObject>();
	[SerializeField]
	List<ScaleAnimation> _moulds = new List<ScaleAnimation>();
	[SerializeField]
	List<RectTransform> _mouldsMix = new List<RectTransform> ();
	/// <summary>
	/// The current mould, 0 to 2, or -1 before the first trigger is shown. Only showTriggerIndex
	/// sets it.
	/// </summary>
	int index = -1;

	public override void Init() {		
		base.Init();			
		index = -1;		
		_bowl.enabled = false;
		_triggerList.transform.SetParent (this.transform);
		// The bowl starts off-screen with drag disabled, and bowlEnterAnimation enables it when
		// the path completes.
		_bowl.transform.localPosition = new Vector3(-800f, 187f,0);
		_bowl.OnBeginDragAction += bowlDragBegin;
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
		_bowl.OnBeginDragAction -= bowlDragBegin;
	}	

	void beginAnimation() {	
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
		bowlEnterAnimation ();
	}

	void bowlEnterAnimation() {	
		Vector3[] positions = {new Vector3(-659f, 187f, 0f),new Vector3(-572f, 340f, 0f),new Vector3(-347f, 463f, 0f),new Vector3(-113f, 358f, 0f),new Vector3(0f, 241f, 0f)};
		// The path ends at (0, 241), the home point that addOriginal returns the bowl to between
		// pours.
		_bowl.transform.DOLocalPath(positions,1.0f,PathType.CatmullRom,PathMode.Sidescroller2D,10).OnComplete(delegate {
			_bowl.enabled = true;
			_bowl.GetComponent<Image>().raycastTarget = true;
			showTriggerIndex(0);
		});
	}

	void bowlExitAnimation() {
		Vector3[] positions = {new Vector3(0f, 241f, 0f),new Vector3(-113f, 358f, 0f),new Vector3(-347f, 463f, 0f),new Vector3(-572f, 340f, 0f),new Vector3(-659f, 187f, 0f)};
		// The finish message waits for the bowl's 1 s path. The moulds slide to the same
		// off-screen coordinates CakeMakeStep5.Init uses and are then deactivated.
		_bowl.transform.DOLocalPath(positions,1.0f,PathType.CatmullRom,PathMode.Sidescroller2D,10).OnComplete(delegate {
			SendFinishMessage();			
		});
		_moulds[0].transform.DOLocalMove(new Vector3(-7f, -737f,0),.8f).OnComplete(delegate {
			_moulds[0].gameObject.SetActive(false);
		});
		_moulds[1].transform.DOLocalMove(new Vector3(574f, 8f,0),.8f).OnComplete(delegate {
			_moulds[1].gameObject.SetActive(false);
		});
		_moulds[2].transform.DOLocalMove(new Vector3(-586f, 18f,0),.8f).OnComplete(delegate {
			_moulds[2].gameObject.SetActive(false);
		});
	}

	void bowlDragBegin(UGUIDrag g,PointerEventData b) {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		FingerView.Instance.Hide ();
	}

	/// <summary>
	/// Shows only the trigger for _index, plays that mould's scale animation and points the finger
	/// hint from the bowl to the trigger.
	/// </summary>
	void showTriggerIndex(int _index) {
		index = _index;
		for (int i = 0; i <_triggers.Count; i++) {
			_triggers[i].gameObject.SetActive(i == index);
		}
		_moulds [index].Play ();
		FingerView.Instance.ShowFingerMove (_bowl.transform.position, _triggers [index].transform.position, 5);
	}
	
	void dragTriggerHandler(bool status,string trigger) {
		if (status) {
			// The three branches differ only in the bowl's target, the mould's reset scale, the
			// shrinking of _bowlMix, the pour position and the voice line. _bowlMix scales to 0.9,
			// 0.8 and then 0.7 as the bowl empties.
			if (trigger == "trigger_0") {
				_bowl.enabled = false;
				// Stops the mould's scale animation and fixes its scale. Mould 1 is left at 0.85,
				// while the others are left at 1.
				_moulds[index].Stop();
				_moulds[index].transform.localScale = Vector3.one;
				// Tilts the bowl 40 degrees while it moves over the mould, to pour.
				_bowl.transform.DOLocalRotate(new Vector3(0f, 0f, 40f), 0.3f);
				_bowl.transform.DOLocalMove(new Vector3(179f, -4f, 0f),0.5f).OnComplete(delegate {
					AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce);
					_bowlMix.transform.DOScale(0.9f,2.8f);
					_bowlMix.transform.DOLocalMove(new Vector3(1f, -15f, 0f),2.8f);
					// The pour sound stops once this 0.8 s move ends, while the 2.8 s shrink of
					// _bowlMix continues.
					_originalAnimation.transform.DOLocalMove(new Vector3(-207f, -15f, 0f),0.8f).OnComplete(delegate {						
						AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
						AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Fabulous,1f,0f,true);
					});
					addOriginal();
				});				
			} else if (trigger == "trigger_1") {
				_bowl.enabled = false;
				_moulds[index].Stop();
				_moulds[index].transform.localScale = new Vector3(0.85f, 0.85f,1f);
				_bowl.transform.DOLocalRotate(new Vector3(0f, 0f, 40f), 0.3f);
				_bowl.transform.DOLocalMove(new Vector3(332f, 224f, 0f),0.5f).OnComplete(delegate {
					AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce);
					_bowlMix.transform.DOScale(0.8f,2.8f);
					_bowlMix.transform.DOLocalMove(new Vector3(3f, -28f, 0f),2.8f);
					_originalAnimation.transform.DOLocalMove(new Vector3(-216f, -40f, 0f),0.8f).OnComplete(delegate {						
						AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
						AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_You_are_very_talented,1f,0f,true);
					});
					addOriginal();
				});		
			} else if (trigger == "trigger_2") {
				_bowl.enabled = false;
				_moulds[index].Stop();
				_moulds[index].transform.localScale = Vector3.one;
				_bowl.transform.DOLocalRotate(new Vector3(0f, 0f, 40f), 0.3f);
				_bowl.transform.DOLocalMove(new Vector3(-38f, 260f, 0f),0.5f).OnComplete(delegate {
					AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce);
					_bowlMix.transform.DOScale(0.7f,2.8f);
					_bowlMix.transform.DOLocalMove(new Vector3(3f, -28f, 0f),2.8f);
					_originalAnimation.transform.DOLocalMove(new Vector3(-197f, -49f, 0f),0.8f).OnComplete(delegate {						
						AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
						AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Yummy,1f,0f,true);
					});
					addOriginal();
				});		
			}
		}
	}
	
	/// <summary>
	/// Shows the pour animation and the filled mould. After 3.2 s it undoes the tilt and returns
	/// the bowl home.
	/// </summary>
	void addOriginal() {
		_originalAnimation.gameObject.SetActive (true);
		_originalAnimation.Play ();
		_mouldsMix [index].gameObject.SetActive (true);
		// 3.2 s is longer than the 2.8 s shrink, so the bowl's contents finish shrinking before
		// the bowl moves back.
		SetTimeout.add(3.2f,delegate {
			_originalAnimation.Stop();
			if(index == 2) {
				_bowlMix.gameObject.SetActive(false);
			}
			_originalAnimation.gameObject.SetActive (false);
			_bowl.transform.DOLocalRotate(Vector3.zero, 0.3f);
			_bowl.transform.DOLocalMove(new Vector3(0f, 241f, 0f),0.5f).OnComplete(delegate {
				if(index < 2)
				{
					_bowl.enabled = true;
					_bowl.GetComponent<Image>().raycastTarget = true;
					// index += 1 updates the field before passing it on. For example, after mould
					// 0 the index becomes 1 and trigger_1 is shown.
					showTriggerIndex(index += 1);
				}else{
					// After the last mould, hides trigger 2 and starts the exit, which leads to
					// the finish message.
					_triggers[2].gameObject.SetActive(false);
					bowlExitAnimation();
				}
			});					
		},true);
	}
}
