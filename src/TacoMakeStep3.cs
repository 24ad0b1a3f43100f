/*
 * Runs one cooking step of a Unity UI scene, in one of two variants picked by
 * GameModel.Instance.TacoType. In type 1 a helper clip slides a taco into the pan; in type 2 the
 * player taps a box and then the clamp to carry a taco into the pan. Both variants then run a
 * per-frame frying coroutine that advances a clock and swaps pan sprites. That clock opens a done
 * window in which the clamp may grab the taco, and it burns the taco if left too long, which
 * throws the taco away and replays the variant's intro. Clamp drag triggers become messages in
 * clampTriggerHandler, handled by dragInFryPan and then dragInPlate, which ends the step through
 * SendFinishMessage. Init must run before Begin, and beDone, isFrying and isClamp are shared
 * between the coroutines and the message handlers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TacoMakeStep3 : BaseStep {
	[SerializeField]
	private RectTransform				_fryingPan;
	[SerializeField]
	private RectTransform				_bg;
	[SerializeField]
	private UGUIDrag					_clamp;
	[SerializeField]
	private RectTransform				_clampFood;
	[SerializeField]
	private AngleAnimation				_clampAnimation;
	/// <summary>
	/// Opened anew by whichever frying coroutine runs and closed on a burn or in dragInPlate, so it
	/// stays null until a frying run has started.
	/// </summary>
	private ProgressWidget				_progress;
	[SerializeField]
	private RectTransform				_plate;
	[SerializeField]
	private AlphaAnimation				_badAnimation;
	[SerializeField]
	private GameObject					_clampTipsPoint;

	//The taco1 from pan
	[SerializeField]
	private DynamicAsset				_tacoClip;
	[SerializeField]
	private RectTransform				_taco1Parent;
	[SerializeField]
	private DynamicAsset				_panTaco1;
	[SerializeField]
	private GameObject					_taco1BubbleAnimation;
	//The taco2 from box
	[SerializeField]
	private RectTransform				_taco2Parent;
	[SerializeField]
	private DynamicAsset				_panTaco2;
	[SerializeField]
	private GameObject					_panTaco2BubbleAnimation;
	[SerializeField]
	private RectTransform				_box;
	[SerializeField]
	private Button						_boxButton;
	[SerializeField]
	private RectTransform				_boxLid;
	[SerializeField]
	private RectTransform				_boxTaco;
	[SerializeField]
	private RectTransform				_boxTacoParent;

	/// <summary>
	/// True only inside the done window of the frying loop, from time 110 up to the burn at 150;
	/// dragInFryPan needs it before the clamp may take the taco.
	/// </summary>
	private bool						beDone = false;
	/// <summary>
	/// Set once the clamp holds the pan taco; the frying loop checks it every frame and stops, and
	/// clampTriggerHandler lets the plate-enter message through only while it is true.
	/// </summary>
	private bool						isClamp = false;
	/// <summary>
	/// Rewritten to true at the top of every loop iteration and cleared when the loop ends by a
	/// grab or a burn.
	/// </summary>
	private bool						isFrying = false;
	/// <summary>
	/// Gates the first-click branch of clampButtonClickHandler; boxBeginAnimation resets it to 0
	/// before the box can be tapped.
	/// </summary>
	private int							clampClickNumer = 0;
	/// <summary>
	/// Frying clock shared by both coroutines, advanced by four units per second and reset to 0
	/// just before each coroutine starts.
	/// </summary>
	private float						time;
	/// <summary>
	/// Keeps the ding to once per frying run even though the done branch runs every frame; it is
	/// cleared only when a taco burns.
	/// </summary>
	private bool						playDingSound = false;



	/// <summary>
	/// Puts every piece at its starting place before Begin animates anything, and the TacoType
	/// branch decides which of the two taco paths is visible.
	/// </summary>
	public override void Init () {
		base.Init ();

		_bg.SetAsLastSibling ();
		_badAnimation.gameObject.SetActive (false);

		// The clamp starts with both dragging and its click button off; the frying coroutines and
		// the box handler turn them on once the player may use it.
		_clamp.enabled = false;
		_clamp.GetComponent<Button> ().enabled = false;
		_clamp.GetComponent<Button> ().onClick.AddListener (clampButtonClickHandler);


		_clamp.transform.DOLocalMove (new Vector3(648, 157, 0), 0.8f);
		// OnDisable removes these three, so after a disable they come back only if Init runs
		// again.
		_clamp.OnBeginDragAction += clampBeginDrag;
		_clamp.OnEndDragAction += clampEndDrag;
		_clamp.OnDragAction += clampDraging;

		_fryingPan.transform.localPosition = new Vector3 (-820, -129, 0);
		_plate.transform.localPosition = new Vector3 (- 584, 184, 0);
		_plate.gameObject.SetActive (false);
		if (GameModel.Instance.TacoType == 1) {
			_taco1Parent.gameObject.SetActive (true);
			_taco2Parent.gameObject.SetActive (false);
			_box.gameObject.SetActive (false);
			// As first sibling under the type 1 parent the clip draws behind the other pieces
			// there; it waits off to the right at x 692, hidden until taco1BeginAnimation shows
			// it.
			_tacoClip.transform.SetParent (_taco1Parent);
			_tacoClip.transform.SetAsFirstSibling ();
			_tacoClip.url = "CCATS1073/UI/taco/2/6.png";
			_tacoClip.LoadSprite ();
			_tacoClip.transform.localPosition = new Vector3 (692, 26, 0);
			_tacoClip.gameObject.SetActive (false);
			_panTaco1.gameObject.SetActive (false);
			_taco1BubbleAnimation.gameObject.SetActive (false);
		} else if (GameModel.Instance.TacoType == 2) {
			_taco1Parent.gameObject.SetActive (false);
			_taco2Parent.gameObject.SetActive (true);
			// Type 2 hides the clamp until the box lid opens, and the box button stays off until
			// the box has finished sliding in.
			_clamp.gameObject.SetActive (false);
			_box.transform.localPosition = new Vector3 (-753, -40, 0);
			_boxButton.onClick.AddListener (boxButtonClickHandler);
			_boxButton.enabled = false;
		}
	}

	public override void Begin () {
		base.Begin ();
		beginAnimation ();
	}

	private void beginAnimation() {

		fryingPanAnimation ();
	}



	/// <summary>
	/// The four message listeners exist only while the step is enabled, and OnDisable removes the
	/// same four, so each enable adds them exactly once.
	/// </summary>
	protected override void OnEnable () {
		base.OnEnable ();
		Messenger.AddListener ("TacoMakeDragInFryPan", dragInFryPan);
		Messenger.AddListener ("TacoMakeDragInPlate", dragInPlate);
		Messenger.AddListener ("TacoMakeDragOutPlate", dragOutPlate);
		Messenger.AddListener<bool, string> ("UguiDragTriggers", clampTriggerHandler);
	}

	protected override void OnDisable () {
		base.OnDisable ();
		_clamp.OnBeginDragAction -= clampBeginDrag;
		_clamp.OnEndDragAction -= clampEndDrag;
		_clamp.OnDragAction -= clampDraging;
		Messenger.RemoveListener ("TacoMakeDragInFryPan", dragInFryPan);
		Messenger.RemoveListener ("TacoMakeDragInPlate", dragInPlate);
		Messenger.RemoveListener ("TacoMakeDragOutPlate", dragOutPlate);
		Messenger.RemoveListener<bool, string> ("UguiDragTriggers", clampTriggerHandler);
	}

	/// <summary>
	/// The clamp's DragTrigger reports the pan and the plate, the triggers it is dragged over, by
	/// name; this sends the pan and plate messages. Only a clamp holding the taco goes into the plate.
	/// </summary>
	private void clampTriggerHandler (bool status, string trigger) {
		if (status && trigger == _fryingPan.name) {
			Messenger.DispatchEvent (GameModel.TACO_DRAGINFRYPAN);
		} else if (trigger == _plate.name && (isClamp || !status)) {
			Messenger.DispatchEvent (status ? GameModel.TACO_DRAGINPLATE : GameModel.TACO_DRAGOUTPLATE);
		}
	}


	/// <summary>
	/// The pan slides from x -820 to 0 over 0.8 s, and only its completion starts the type's intro,
	/// so nothing can be grabbed before the pan is in place.
	/// </summary>
	private void fryingPanAnimation() {
		_fryingPan.DOLocalMove (new Vector3(0, -129, 0), 0.8f).OnComplete (delegate() {
			if (GameModel.Instance.TacoType == 1) {
				taco1BeginAnimation();
			} else if(GameModel.Instance.TacoType == 2) {
				boxBeginAnimation();
			}
		});
	}




	/// <summary>
	/// 夹子点击处理
	/// </summary>
	private void clampButtonClickHandler() {
		// The button is disabled at once, so a second tap during the animation does nothing; for
		// type 1 a click only hides the finger.
		FingerView.Instance.Hide ();
		_clamp.GetComponent<Button> ().enabled = false;
		if (clampClickNumer == 0) {
			if (GameModel.Instance.TacoType == 1) {

			} else if (GameModel.Instance.TacoType == 2) {
				Vector3[] paths = {
					new Vector3 (229, -46, 0),
					new Vector3 (177, 107, 0),
					new Vector3 (93, 240, 0),
					new Vector3 (-73, 145, 0),
					new Vector3 (22, 57, 0)
				};
				_clamp.transform.DOLocalPath (paths, 0.8f).OnComplete (delegate() {
					// Reparenting the box taco under the clamp's food holder makes it follow the
					// clamp, and the clamp animation's finish leads on to pushToPanAnimation.
					_boxTaco.SetParent(_clampFood);
					_clampAnimation.OnFinish = delegate() {
						AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_BreadFall);
						pushToPanAnimation();
					};
					_clampAnimation.Play();
				});
			}
		}
	}




	/// <summary>
	/// 夹子拖拽处理
	/// </summary>
	private void clampBeginDrag(UGUIDrag g, PointerEventData b) {
		FingerView.Instance.Hide ();
	}

	private void clampEndDrag(UGUIDrag g, PointerEventData b) {
	}

	private void clampDraging(UGUIDrag g, PointerEventData b) {
	}


	/// <summary>
	/// 拖拽锅中食物到平底锅处理
	/// </summary>
	private void dragInFryPan() {
		// Acts only during frying, inside the done window and once; isClamp blocks repeats, and a
		// trigger before time 110 or after the burn is ignored.
		if (isFrying && beDone && !isClamp) {
			if (GameModel.Instance.TacoType == 1) {
				_taco1BubbleAnimation.gameObject.SetActive (false);
				// localEulerAngles.z is reported from 0 to 360, so the else branch runs only at
				// exactly 0. Otherwise the clamp animation plays first and the taco is attached on
				// its finish. isClamp is set before that so the frying loop stops next frame and
				// repeated pan triggers are ignored while it plays.
				if (_clampAnimation.transform.localEulerAngles.z > 0) {
					isClamp = true;
					_clampAnimation.OnFinish = delegate() {
						// Clearing the material returns the Image to the default UI material
						// before it moves under the clamp's food holder at offset (5, -10).
						_panTaco1.GetComponent<Image> ().material = null;
						_panTaco1.transform.SetParent (_clampFood);
						_panTaco1.transform.localPosition = new Vector3 (5, -10, 0);
					};
					_clampAnimation.Play ();
					AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_BreadFall);
					AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_Spring);
				} else {
					_panTaco1.GetComponent<Image> ().material = null;
					_panTaco1.transform.SetParent (_clampFood);
					_panTaco1.transform.localPosition = new Vector3 (5, -10, 0);
					isClamp = true;
				}
			} else if (GameModel.Instance.TacoType == 2) {
				_panTaco2BubbleAnimation.gameObject.SetActive (false);
				if (_clampAnimation.transform.localEulerAngles.z > 0) {
					isClamp = true;
					_clampAnimation.OnFinish = delegate() {
						_panTaco2.GetComponent<Image>().material = null;
						_panTaco2.transform.SetParent(_clampFood);
						_panTaco2.transform.localPosition = new Vector3(20, -62, 0);
					};
					_clampAnimation.Play();
					AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_BreadFall);
					AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_Spring);
				} else {
					_panTaco2.GetComponent<Image>().material = null;
					_panTaco2.transform.SetParent(_clampFood);
					_panTaco2.transform.localPosition = new Vector3(20, -62, 0);
					isClamp = true;
				}
			}
		}
	}



	/// <summary>
	/// 放入盘子里
	/// </summary>
	private void dragInPlate() {
		// Dragging is switched off and the clamp sent back before the taco leaves it, so the
		// player cannot drag again while the ending plays.
		_clamp.enabled = false;
		_clamp.BackPosition ();
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Spring2);
		if (GameModel.Instance.TacoType == 1) {
			// SetParent keeps the world position by default, so the taco glides from where the
			// clamp held it to its place on the plate.
			_panTaco1.transform.SetParent (_plate);
			_panTaco1.transform.DOLocalMove (new Vector3 (4.25f, 47, 0), 0.6f).OnComplete (delegate() {
				AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_BreadFall);
				_clamp.transform.DOLocalMove (new Vector3 (568, 195, 0), 0.6f);
				// The nested callbacks fix the ending order: the taco lands, the clamp and pan
				// leave, then the bar closes, the plate grows 1.6x and slides to x -800, and only
				// that last completion calls finishStep.
				_fryingPan.transform.DOLocalMove (new Vector3 (-820, -129, 0), 0.8f).OnComplete (delegate() {
					_progress.Close ();
					_panTaco1.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.6f);
					_plate.transform.DOScale (new Vector3 (1.6f, 1.6f, 1.6f), 0.6f);
					_plate.DOLocalMove (new Vector3 (-800, -129, 0), 0.8f).OnComplete (delegate() {
						_clamp.gameObject.SetActive (false);
						finishStep ();
					});
				});
			});
		} else if (GameModel.Instance.TacoType == 2) {
			_panTaco2.transform.SetParent(_plate);
			_panTaco2.transform.DOLocalMove(new Vector3(0, 49.5f, 0), 0.6f).OnComplete (delegate() {
				AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_BreadFall);
				_clamp.transform.DOLocalMove (new Vector3 (568, 195, 0), 0.6f);
				_fryingPan.transform.DOLocalMove (new Vector3 (-820, -129, 0), 0.8f).OnComplete (delegate() {
					_progress.Close ();
					_panTaco2.transform.DOScale (new Vector3 (1.1f, 1.1f, 1.1f), 0.6f);
					_plate.transform.DOScale (new Vector3 (1.6f, 1.6f, 1.6f), 0.6f);
					_plate.DOLocalMove (new Vector3 (-800, -129, 0), 0.8f).OnComplete (delegate() {
						finishStep ();
					});
				});
			});
		}
	}



	/// <summary>
	/// Single exit of the step; both taco types reach it only after the plate animation completes.
	/// </summary>
	private void finishStep() {
		SendFinishMessage ();
	}



	private void dragOutPlate() {
		
	}

	// ############################################################## //
	/// <summary>
	/// taco-1的锅煎炸动画
	/// </summary>
	private void taco1BeginAnimation() {
		// Every run, including a retry after a burn, reloads the clip sprite and restarts it from
		// x 692, so the intro looks the same each time.
		_tacoClip.url = "CCATS1073/UI/taco/2/6.png";
		_tacoClip.LoadSprite ();
		_tacoClip.gameObject.SetActive (true);
		Vector3[] clipPaths = {
			new Vector3(492, 26, 0),
			new Vector3(410, 193, 0),
			new Vector3(260, 324, 0),
			new Vector3(92, 205, 0),
			new Vector3(10, 76, 0),
			new Vector3(173, -36, 0)
		};
		_tacoClip.transform.localPosition = new Vector3 (692, 26, 0);
		_tacoClip.gameObject.SetActive (true);
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ToolsSlideInAndOut);
		// After the clip has followed its path into the pan, the pan taco is shown and loaded; the
		// rest waits on onInited, so the bubbles and the clip's sprite swap happen only after
		// loading.
		_tacoClip.transform.DOLocalPath (clipPaths, 1f).OnComplete (delegate() {
			_panTaco1.onInited.AddListener(delegate() {
				// Each handler removes itself when first called; taco1BeginAnimation runs again
				// after every burn, and without this the handlers would pile up and fire once per
				// past run.
				_panTaco1.onInited.RemoveAllListeners();
				_taco1BubbleAnimation.SetActive(true);
				_tacoClip.url = "CCATS1073/UI/taco/2/1.png";
				_tacoClip.onInited.AddListener(delegate() {
					_tacoClip.onInited.RemoveAllListeners();
					_tacoClip.transform.DOLocalMove(new Vector3(692, 26, 0), 0.8f).OnComplete(delegate() {
						_tacoClip.gameObject.SetActive(false);
					});
					// Frying state is reset only after the clip's second sprite has loaded, so a
					// retry always starts the clock from 0.
					GameModel.Instance.Progress = 0f;
					time = 0;
					beDone = false;
					StartCoroutine (taco1Frying ());
				});
				_tacoClip.LoadSprite();
			});
			_panTaco1.gameObject.SetActive (true);
			_panTaco1.LoadSprite ();
		});
	}


	/// <summary>
	/// taco1煎炸
	/// </summary>
	/// <returns>The fry.</returns>
	private IEnumerator taco1Frying() {
		_clamp.enabled = true;

		beDone = false;
		AudioManager.Instance.PlayMusic (SoundConfig.Sound_FryingFood, 1f, true, false, true);
		_progress = WidgetManager.OpenWidget<ProgressWidget> (null, true);
		_plate.gameObject.SetActive (true);
		yield return new WaitForSecondsRealtime (0.1f);
		bool isBad = false;
		bool showFinger = false;
		// Each frame adds deltaTime times 4, so the thresholds 30, 70, 110 and 150 arrive after
		// about 7.5, 17.5, 27.5 and 37.5 seconds; the 150 branch breaks out first, so frying alone
		// never reaches the 180 limit.
		while (time <= 180) {
			isFrying = true;
			// A grab in dragInFryPan sets isClamp; the loop sees it on its next frame, stops the
			// frying sound and leaves without burn handling.
			if (isClamp) {
				isFrying = false;
				AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FryingFood);
				break;
			}
			time += Time.deltaTime * 4;
			// Scaled so that 110, the start of done, shows as full: time 55 gives 0.5, and the
			// value keeps rising past 1 to about 1.36 at the burn.
			_progress.SetProgress (time / 110);
			// Thresholds are tested from highest down, so each frame loads exactly one sprite for
			// the current stage.
			if (time >= 150) {
				_badAnimation.gameObject.SetActive (true);
				_badAnimation.OnFinish = delegate() {
					SetTimeout.add(0.3f, delegate() { 
						_badAnimation.gameObject.SetActive(false);
					});
				};
				_badAnimation.Play ();
				_badAnimation.GetComponent<ScaleAnimation> ().Play ();	
				AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FryingFood);
				AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_SmallExplosion);	
				// StopAllCoroutines prevents resumption, but this coroutine runs on until its next
				// yield; the break below reaches the isBad block with no yield between, so the
				// throw-away animation still starts. KillAll also drops the done-phase clamp and
				// plate tweens, which is why fresh moves follow.
				StopAllCoroutines ();
				DOTween.KillAll ();
				isFrying = false;
				_progress.Close ();
				beDone = false;
				isBad = true;
				_panTaco1.url = "CCATS1073/UI/taco/3/taco-bad.png";
				_panTaco1.LoadSprite ();
				_taco1BubbleAnimation.gameObject.SetActive (false);
				_plate.transform.DOLocalMove (new Vector3 (- 584, 184, 0), 0.5f);
				_clamp.gameObject.SetActive (true);

				// The clamp returns to its start and hides there, with dragging enabled and its
				// button off for the next run.
				_clamp.transform.DOLocalMove (new Vector3(648, 157, 0), 0.8f).OnComplete (delegate() {
					_clamp.GetComponent<Button>().enabled = false;
					_clamp.enabled = true;
					_clamp.GetComponent<Image>().raycastTarget = true;
					_clamp.gameObject.SetActive(false);
				});
				FingerView.Instance.Hide ();
				break;
			} else if (time >= 110) {
				// showFinger is local, so the plate and clamp come forward once per run even
				// though this branch runs every frame from 110 to 150.
				if (showFinger == false) {
					_plate.DOLocalMove (new Vector3 (-184, 184, 0), 1);
					_clamp.gameObject.SetActive (true);
					_clamp.transform.DOLocalMove (new Vector3 (189, 195, 0), 0.8f).OnComplete (delegate() {
						_clamp.enabled = true;
						_clamp.GetComponent<Button> ().enabled = false;
						_clamp.GetComponent<Image> ().raycastTarget = true;
						FingerView.Instance.ShowFinger (_clampTipsPoint.transform.position, 0f);
					});
					showFinger = true;
				}
				beDone = true;
				_panTaco1.url = "CCATS1073/UI/taco/3/taco4.png";
				_panTaco1.LoadSprite ();
				if (playDingSound == false) {
					AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_Ding);
					playDingSound = true;
				}
			} else if (time >= 70) {
				_panTaco1.url = "CCATS1073/UI/taco/3/taco3.png";
				_panTaco1.LoadSprite ();
			} else if (time >= 30) {
				_panTaco1.url = "CCATS1073/UI/taco/3/taco2.png";
				_panTaco1.LoadSprite ();
			} else {
				_panTaco1.url = "CCATS1073/UI/taco/3/taco1.png";
				_panTaco1.LoadSprite ();
			}
			yield return new WaitForEndOfFrame ();
		}
		// Only the burn path sets isBad; a grab leaves with isBad false and just stops the frying
		// sound.
		if (isBad) {
			playDingSound = false;
			isBad = false;
			_clamp.gameObject.SetActive (false);
			Vector3[] paths = {
				new Vector3(24, -26, 0),
				new Vector3(-71, 138, 0),
				new Vector3(-221, 262, 0),
				new Vector3(-483, 390, 0),
				new Vector3(-704, 237, 0),
				new Vector3(-940, 46, 0)
			};
			// The burnt taco flies off to the left, is hidden, reset to (24, -26) with its first
			// sprite, and the whole type 1 intro runs again.
			_panTaco1.transform.DOLocalPath (paths, 0.8f).OnComplete (delegate() {
				_panTaco1.gameObject.SetActive (false);
				_panTaco1.transform.localPosition = new Vector3(24, -26, 0);
				_panTaco1.url = "CCATS1073/UI/taco/3/taco1.png";
				_panTaco1.LoadSprite();
				taco1BeginAnimation();
			});
		} else {
			AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FryingFood);
		}
	}

	// ############################################################## //

	/// <summary>
	/// taco-2盒子动画
	/// </summary>
	private void boxBeginAnimation() {
		// Also the intro of every type 2 retry: dragging stays off and the plate hidden until
		// frying starts.
		_clamp.enabled = false;
		_plate.gameObject.SetActive (false);
		Vector3[] paths = {
			new Vector3(-676, 101, 0),
			new Vector3(-593, 231, 0),
			new Vector3(-514, 344, 0),
			new Vector3(-252, 459, 0),
			new Vector3(33, 378, 0),
			new Vector3(-123, 237, 0)
		};
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ToolsSlideInAndOut);
		// Only when the box has arrived are the click counter reset, the finger shown and the box
		// button enabled, so the box cannot be tapped mid-flight.
		_box.DOLocalPath (paths, 1f).OnComplete (delegate() {
			clampClickNumer = 0;
			FingerView.Instance.ShowFinger(_box.transform.position, 0f);
			_boxButton.enabled = true;
		});
	}

	/// <summary>
	/// 点击盒子处理
	/// </summary>
	private void boxButtonClickHandler() {
		_boxButton.enabled = false;
		FingerView.Instance.Hide ();
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_SodaCup);
		// The lid turns 60 degrees before the clamp appears, and its later slide-out gates the
		// clamp button.
		_boxLid.DOLocalRotate (new Vector3 (0, 0, 60), 0.8f).OnComplete (delegate() {
			AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_KidsLaughing2);
			// Under the box taco's parent the clamp's local coordinates match
			// clampButtonClickHandler's path; it slides from x 629 to 229, that path's first
			// point.
			_clamp.transform.SetParent(_boxTacoParent);
			_clamp.gameObject.SetActive(true);
			_clamp.transform.localPosition = new Vector3(629, -46, 0);
			_clamp.transform.DOLocalMove(new Vector3(229, -46, 0), 0.6f).OnComplete(delegate() {
			});
			// The clamp button is enabled only after the lid has moved away and been hidden.
			_boxLid.DOLocalMove(new Vector3(-516, -116, 0), 0.8f).OnComplete (delegate() {
				_boxLid.gameObject.SetActive(false);
				_clamp.GetComponent<Button>().enabled = true;
				FingerView.Instance.ShowFinger(_clampTipsPoint.transform.position, 0f);
			});
		});
	}


	/// <summary>
	/// 将taco2 推入到平底锅
	/// </summary>
	private void pushToPanAnimation() {
		// Both spring sounds loop while the clamp carries the taco and stop in the reverse
		// animation's finish.
		AudioManager.Instance.PlayMusic (SoundConfig.Sound_Spring, 1f, true, false, true);
		AudioManager.Instance.PlayMusic (SoundConfig.Sound_Spring2, 1f, true, false, true);
		Vector3[] paths = {
			new Vector3(22, 57, 0),
			new Vector3(266, 191, 0),
			new Vector3(329, 32, 0),
			new Vector3(159, -235, 0)
		};
		// The path starts at (22, 57), where clampButtonClickHandler's path ended, so the clamp
		// carries the taco into the pan without a jump.
		_clamp.transform.DOLocalPath (paths, 1f).OnComplete (delegate() {
			// Runs once the clamp has reopened: frying starts, the pan taco replaces the box taco,
			// and the box taco goes back under its box parent at (2, 11) for a later round.
			_clampAnimation.OnFinish = delegate() {
				_clamp.DOKill(false);
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_Spring);
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_Spring2);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Oh_yeah);
				GameModel.Instance.Progress = 0f;
				time = 0;
				beDone = false;
				StartCoroutine(taco2Frying ());
				_boxTaco.gameObject.SetActive(false);
				_panTaco2.gameObject.SetActive(true);
				_panTaco2BubbleAnimation.SetActive(true);
				_boxTaco.SetParent(_boxTacoParent);
				_boxTaco.transform.localPosition = new Vector3(2, 11, 0);
				// Leaving the box hierarchy for the current view puts the clamp's later moves to
				// (189, 195) and (648, 157) in the same space as the done-phase moves.
				_clamp.transform.SetParent(ViewManager.Instance.CurrentView.transform);
				_clamp.enabled = false;

				_clamp.transform.DOLocalMove (new Vector3(189, 195, 0), 0.6f).OnComplete (delegate() {
					_clamp.transform.DOLocalMove (new Vector3(648, 157, 0), 0.8f).OnComplete (delegate() {
						_clamp.enabled = true;
						_clamp.GetComponent<Image>().raycastTarget = true;
					});
				});

				// The box returns to its path's first point, and the lid is reset closed with the
				// taco back inside, ready for boxBeginAnimation on a retry.
				_box.DOLocalMove (new Vector3(-676, 101, 0), 1).OnComplete (delegate() {
					_boxLid.gameObject.SetActive(true);
					_boxLid.transform.localPosition = new Vector3(-116, 41, 0);
					_boxLid.transform.localEulerAngles = Vector3.zero;
					_boxTaco.gameObject.SetActive(true);
				});

			};	
			_clampAnimation.PlayReverse ();
		});
	}


	/// <summary>
	/// taco-2的锅煎炸动画
	/// </summary>
	private IEnumerator taco2Frying() {
		// Same stages and thresholds as taco1Frying with the type 2 sprites; here yield return 0
		// resumes the loop on the next frame.
		_clamp.enabled = true;
		beDone = false;
		_progress = WidgetManager.OpenWidget<ProgressWidget> (null, true);
		_plate.gameObject.SetActive (true);
		AudioManager.Instance.PlayMusic (SoundConfig.Sound_FryingFood, 1f, true, false, true);
		yield return new WaitForSecondsRealtime(0.1f);
		bool isBad = false;
		bool showFinger = false;
		while (time <= 180) {
			isFrying = true;
			if (isClamp) {
				AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FryingFood);
				isFrying = false;
				break;
			}
			time += Time.deltaTime * 4;
			_progress.SetProgress (time / 110);
			if (time >= 150) {
				_badAnimation.gameObject.SetActive (true);
				_badAnimation.OnFinish = delegate() {
					SetTimeout.add(0.3f, delegate() { 
						_badAnimation.gameObject.SetActive(false);
					});
				};
				_badAnimation.Play ();
				_badAnimation.GetComponent<ScaleAnimation> ().Play ();	
				AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FryingFood);
				AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_SmallExplosion);	
				StopAllCoroutines ();
				DOTween.KillAll ();
				isFrying = false;
				_progress.Close ();
				beDone = false;
				isBad = true;
				_panTaco2.url = "CCATS1073/UI/taco/4/taco2_bad.png";
				_panTaco2.LoadSprite ();
				_panTaco2BubbleAnimation.gameObject.SetActive (false);
				_clamp.gameObject.SetActive (true);
				_plate.transform.DOLocalMove (new Vector3 (- 584, 184, 0), 0.5f);
				_clamp.transform.DOLocalMove (new Vector3(648, 157, 0), 0.8f).OnComplete(delegate() {
					_clamp.gameObject.SetActive (false);
				});
				FingerView.Instance.Hide ();
				break;
			} else if (time >= 110) {
				if (showFinger == false) {
					// Dragging stays off until the clamp reaches (189, 195), then it is enabled
					// with the button off, so the grab can only be made by dragging.
					_clamp.enabled = false;
					_plate.DOLocalMove (new Vector3 (-184, 184, 0), 1);
					_clamp.gameObject.SetActive (true);
					_clamp.transform.DOLocalMove (new Vector3 (189, 195, 0), 0.8f).OnComplete (delegate() {
						_clamp.GetComponent<Button> ().enabled = false;
						_clamp.enabled = true;
						_clamp.GetComponent<Image> ().raycastTarget = true;
						FingerView.Instance.ShowFinger (_clampTipsPoint.transform.position, 0f);
					});
					showFinger = true;
				}
				beDone = true;
				_panTaco2.url = "CCATS1073/UI/taco/4/taco2_4.png";
				_panTaco2.LoadSprite ();
				if (playDingSound == false) {
					AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_Ding);
					playDingSound = true;
				}
			} else if (time >= 70) {
				_panTaco2.url = "CCATS1073/UI/taco/4/taco2_3.png";
				_panTaco2.LoadSprite ();
			} else if (time >= 30) {
				_panTaco2.url = "CCATS1073/UI/taco/4/taco2_2.png";
				_panTaco2.LoadSprite ();
			} else {
				_panTaco2.url = "CCATS1073/UI/taco/4/taco2_1.png";
				_panTaco2.LoadSprite ();
			}
			yield return 0;
		}
		// Same burn and grab split as in taco1Frying, with the box intro as the retry.
		if(isBad) {
			_clamp.gameObject.SetActive (false);
			isBad = false;
			playDingSound = false;
			Vector3[] paths = {
				new Vector3(24, -26, 0),
				new Vector3(-71, 138, 0),
				new Vector3(-221, 262, 0),
				new Vector3(-483, 390, 0),
				new Vector3(-704, 237, 0),
				new Vector3(-940, 46, 0)
			};
			_panTaco2.transform.DOLocalPath (paths, 0.8f).OnComplete (delegate() {
				_panTaco2.gameObject.SetActive (false);
				// The burnt taco returns to (-7, -62) with its first sprite, and the box intro
				// repeats so the player takes a fresh taco from the box.
				_panTaco2.transform.localPosition = new Vector3(-7, -62, 0);
				_panTaco2.url = "CCATS1073/UI/taco/4/taco2_1.png";
				_panTaco2.LoadSprite();
				boxBeginAnimation();
			});
		} else {
			AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FryingFood);
		}
	}
}
