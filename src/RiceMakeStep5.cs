/*
 * Adds ketchup in two clicks. Begin slides the bottle along a path and enables its button. The
 * first click tilts and lowers the bottle. The second click swaps the bottle to opened images,
 * pours the sauce into the materials group and slides the bottle out before dispatching
 * "GameFinishStep".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RiceMakeStep5 : BaseStep {
	[SerializeField] private Button _tomatoButton;			//触发按钮
	[SerializeField] private RectTransform _tomato;			//番茄酱
	[SerializeField] private RectTransform _materials;		//总图汇集
	/// <summary>
	/// 0 means the next click is the first; any higher value takes the pouring branch.
	/// </summary>
	private int tomatoClickNumber;							//点一次和点二次不同

	public override void Init ()
	{
		base.Init ();
		_tomatoButton.onClick.AddListener(tomatoButtonClickHandler);
		// Disabled until the entry path completes and shows the finger hint.
		_tomatoButton.enabled = false;
	}

	public override void Begin ()
	{
		base.Begin ();
		beginAnimation ();
	}

	//开始动画
	private void beginAnimation () {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f, 0, true);
		Vector3[] path = new Vector3[] {new Vector3 (455f, 31f), new Vector3 (392f, 148f), new Vector3 (308f, 2545f), new Vector3 (134f, 428f), new Vector3 (15f, 357f), new Vector3 (-174f, 296f)};
		_tomatoButton.transform.DOLocalPath (path, 1.0f).OnComplete (delegate {
			_tomatoButton.enabled = true;
			FingerView.Instance.ShowFinger (_tomatoButton.transform.position, 0f);
		});
	}

	//番茄酱触发动画
	private void tomatoButtonClickHandler () {
		FingerView.Instance.Hide ();
		if (tomatoClickNumber == 0) {
            AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1f, 0, true);
            // Disabled during the tilt and enabled again when the rotation ends, so the second
            // click waits for it.
            _tomatoButton.enabled = false;
			tomatoClickNumber++;
			_tomatoButton.transform.DOLocalMove (new Vector3 (-174f, 67f), 0.6f);
			_tomatoButton.transform.DOLocalRotate (new Vector3 (0f, 0f, -120f), 0.8f).OnComplete (delegate {
				FingerView.Instance.ShowFinger (_tomatoButton.transform.position, 0f);
				_tomatoButton.enabled = true;
			});
		} else {
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_BottleOpen, 1f, 0, true);
			tomatoClickNumber++;
			// Stays disabled for good; the pouring branch never enables the button again.
			_tomatoButton.enabled = false;
			_tomatoButton.GetComponent<DynamicAsset> ().url = "CCATS1073/UI/rice/3/tomato2.png";
			_tomatoButton.GetComponent<DynamicAsset> ().LoadSprite();
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_KidsLaughing3, 1f, 0, true);
			// After 0.3 s the fully opened image replaces the first one and the sauce appears.
			SetTimeout.add (0.3f, delegate {
				_tomato.gameObject.SetActive (true);
				//番茄酱完全拧开
				_tomatoButton.GetComponent<DynamicAsset> ().url = "CCATS1073/UI/rice/3/tomato3.png";
				_tomatoButton.GetComponent<DynamicAsset> ().LoadSprite();
                AudioManager.Instance.PlayMusic(SoundConfig.Sound_PouringSauce, 1f, true);
                _tomato.DOLocalMove (new Vector3 (158f, 298f), 1.3f);
				_tomato.DOLocalRotate (new Vector3 (0f, 0f, 120f), 1.5f).OnComplete (delegate {
					// Moving the sauce into _materials as the last sibling keeps it drawn on top
					// of that group after the bottle leaves.
					_tomato.SetParent(_materials);
					_tomato.SetAsLastSibling();
					_tomatoButton.transform.DOLocalRotate (Vector3.zero, 0.8f);
                    AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PouringSauce);
                    AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Delicious);
					_tomatoButton.transform.DOLocalMove (new Vector3 (509f, 31f), 1f).OnComplete (delegate {
						Messenger.DispatchEvent("GameFinishStep", StepNumber);
					});
				});
			});
		}
	}
}
