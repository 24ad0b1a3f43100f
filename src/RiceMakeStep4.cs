/*
 * Pours rice into the pan. Begin slides the rice along a path, then enables the button and shows a
 * finger hint. A click tips the rice over, starts the pour sound, effect and bowl fill, and 3.5
 * seconds later swings it back out before dispatching "GameFinishStep".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RiceMakeStep4 : BaseStep {
	[SerializeField] private RectTransform _rice;			//米拖动的图片
	[SerializeField] private GameObject _riceEffect;		//米倒入时的效果图
	[SerializeField] private Button _riceButton;			//触发拖动的按钮
	[SerializeField] private GameObject _panRice;			//米倒入完成之后的图片
    [SerializeField] private ImageFillAnimation _bowlRice; //碗里面米的动画

	public override void Init ()
	{
		base.Init ();
		// Kept disabled until the entry path ends, so a click cannot start the pour mid-slide.
		_riceButton.enabled = false;
		_riceButton.onClick.AddListener(riceButtonClickHandler);
	}

	public override void Begin ()
	{
		base.Begin ();
		beginAnimation ();
	}

	//开始的动画
	private void beginAnimation () {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f, 0, true);
		Vector3[] path = new Vector3[] {new Vector3 (533f, 0f), new Vector3 (394f, 195f), new Vector3 (263f, 460f), new Vector3 (-36f, 306f)};

		_rice.DOLocalPath (path, 0.8f).OnComplete (delegate {
			_riceButton.enabled = true;
            FingerView.Instance.ShowFinger(_rice.transform.position, 0f);
		});
	}

	//米的按钮
	private void riceButtonClickHandler () {
		// Disabled at once so further clicks cannot restart the pour; nothing enables it again.
		_riceButton.enabled = false;
		FingerView.Instance.Hide ();
		// The 0.6 s move and 0.8 s rotation run together, and the pour starts when the longer
		// rotation completes.
		_rice.DOLocalMove (new Vector3 (116, 202), 0.6f);
		_rice.DOLocalRotate (Vector3.zero, 0.8f).OnComplete (delegate {
            AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourCereal, 1f, true);
            _riceEffect.SetActive (true);
            _bowlRice.Play();
			_panRice.SetActive (true);
			SetTimeout.add (3.5f, delegate {
                AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourCereal);
				_riceEffect.SetActive (false);
                AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Nice);
                _rice.DOLocalRotate (new Vector3 (0f, 0f, -70f), 0.8f);
				_rice.DOLocalMove (new Vector3 (533f, 0f), 1f).OnComplete (delegate {
					Messenger.DispatchEvent("GameFinishStep", StepNumber);
				});
			});
		});
	}
}
