/*
 * Final step: Init brings the background to the front and wires the next button, which starts a
 * photo capture half a second after a click.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RiceMakeStep14:BaseStep
{
	[SerializeField] private RectTransform _bowl;
	[SerializeField] private Button _nextButton;
	[SerializeField] private RectTransform _bg;
	[SerializeField] private TakePhotoSetting _takePhoto;
	public override void Init ()
	{
		base.Init ();
		// Clearing listeners first keeps repeated Init calls from stacking click handlers.
		_nextButton.onClick.RemoveAllListeners ();
		_nextButton.gameObject.SetActive (true);
		_nextButton.enabled = true;
		_bg.SetAsLastSibling ();
		_bg.gameObject.SetActive (true);
		_nextButton.onClick.AddListener (nextButtonClickHandler);
	}
	public override void Begin ()
	{
		base.Begin ();
	}
	private void beginAnimation()
	{
	}
	private void nextButtonClickHandler ()
	{
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
		// Disabling stops repeat clicks during the 0.5 s delay.
		_nextButton.enabled = false;
		SetTimeout.add (0.5f, new CallBack (() => {
			_takePhoto.TakePhoto();
		}), true);
	}
}
