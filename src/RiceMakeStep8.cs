/*
 * Slides fennel and chili containers into place and lets the player pour each into the pan in
 * either order, tracking completion in _finishMaterial. Each click handler tilts its container,
 * shows the pan layer and effect, and plays an ImageFillAnimation. Its OnFinish callback returns
 * the container and marks the material done. showNext runs after the slide-in and after each pour:
 * it points the finger at an unfinished material, or dispatches GameFinishStep once both are
 * marked. Buttons stay disabled from Init until the slide-in ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class RiceMakeStep8 : BaseStep 
{

	[SerializeField]
	private RectTransform _fennel;


	[SerializeField]
	private ImageFillAnimation _fennelAnimation;

	[SerializeField]
	private GameObject _fennelEffect;

	[SerializeField]
	private RectTransform _panFennel;

	[SerializeField]
	private RectTransform _chili;

	[SerializeField]
	private ImageFillAnimation _chiliAnimation;

	[SerializeField]
	private GameObject _chiliEffect;

	[SerializeField]
	private RectTransform _panChili;



	/// <summary>
	/// Keys must match the case labels in showNext. A material counts as done only once its
	/// container has returned to its start point.
	/// </summary>
	private Dictionary<string,bool> _finishMaterial = new Dictionary<string,bool>();
	public override void Init()
	{
		base.Init();
		// Cleared before adding, because Dictionary.Add throws on a duplicate key, so a second
		// Init would otherwise fail.
		_finishMaterial.Clear();
		_finishMaterial.Add("fennel",false);
		_finishMaterial.Add("chili",false);
		_fennel.GetComponent<Button>().onClick.AddListener(fennelClickHandler);
		_chili.GetComponent<Button>().onClick.AddListener(chiliClickHandler);
		_fennel.GetComponent<Button>().enabled = false;
		_chili.GetComponent<Button>().enabled = false;
	}

	public override void Begin()
	{
		base.Begin ();
		beginAnimation();
	}


	private void beginAnimation() {
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut);
		Vector3[] materialPath = new Vector3[]{
			new Vector3(544,207,0),
			new Vector3(497,294,0),
			new Vector3(435,366,0),
			new Vector3(398,444,0),
			new Vector3(325,514,0),
			new Vector3(233,451,0),
			new Vector3(159,362,0),
			new Vector3(119,259,0)
		};
		Vector3[] fennelPath = new Vector3[] {
			new Vector3(-500, 316, 0),
			new Vector3(-410, 450, 0),
			new Vector3(-299, 481, 0),
			new Vector3(-223, 405, 0),
			new Vector3(-178, 322, 0),
			new Vector3(-102, 257, 0)
		};
		// The fennel path takes 1.3 s and the chili path takes 1.5 s. Enabling both buttons when
		// the chili tween completes therefore waits until both containers have arrived.
		_fennel.DOLocalPath(fennelPath,1.3f);
		_chili.DOLocalPath(materialPath,1.5f).OnComplete(() => {
			_fennel.GetComponent<Button>().enabled = true;
			_chili.GetComponent<Button>().enabled = true;
			showNext();
		});

	}

	private void fennelClickHandler() {
		_fennel.GetComponent<Button>().enabled = false;
		FingerView.Instance.Hide();
		AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourFlour,1,true);
		_fennel.DOLocalMove(new Vector3(-202,228,0),0.6f);
		_fennel.DOLocalRotate(new Vector3(0,0,-60),0.8f).OnComplete(() => {
			_fennelEffect.SetActive(true);
			_panFennel.gameObject.SetActive(true);
			_panFennel.SetAsLastSibling();
			// OnFinish is assigned before Play, so the callback is in place when the fill ends.
			_fennelAnimation.OnFinish = () => {
				_fennelEffect.SetActive(false);
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourFlour);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Yo_Ho);
				_fennel.DOLocalRotate(Vector3.zero,0.6f);
				_fennel.DOLocalMove(new Vector3(-500,316,0),0.8f).OnComplete(() => {
					// Marked only after the return move, so showNext cannot finish the step while
					// the container is still travelling.
					_finishMaterial["fennel"] = true;
					showNext();
				});
			};
			_fennelAnimation.Play();
		});
	}
	private void chiliClickHandler() {
		_chili.GetComponent<Button>().enabled = false;
		FingerView.Instance.Hide();
		AudioManager.Instance.PlayMusic(SoundConfig.Sound_PourFlour,1,true);
		_chili.DOLocalMove(new Vector3(240,174,0),0.6f);
		_chili.DOLocalRotate(new Vector3(0,0,60),0.8f).OnComplete(()=> {
			_chiliEffect.SetActive(true);
			_panChili.gameObject.SetActive(true);
			_panChili.SetAsLastSibling();
			_chiliAnimation.OnFinish = () =>
			{
				_chiliEffect.SetActive(false);
				AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_PourFlour);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Yo_Ho);
				_chili.DOLocalRotate(Vector3.zero,0.6f);
				_chili.DOLocalMove(new Vector3(544,207,0),0.8f).OnComplete(() =>{
					_finishMaterial["chili"] = true;
					showNext();
				});
			};
			_chiliAnimation.Play();
		});
	}


	private void showNext() {
		bool allFinished = true;
		FingerView.Instance.Hide();
		// Stops at the first unfinished entry the dictionary yields, so the finger points at one
		// material at a time. For example, with fennel marked true and chili false with its button
		// enabled, the finger goes to the chili.
		foreach(KeyValuePair<string,bool> m in _finishMaterial)
		{
			if(m.Value == false)
			{
				allFinished = false;
				switch(m.Key)
				{
					case "chili":
						// A disabled button here means that material's pour is still running, so
						// no finger is shown for it.
						if(_chili.GetComponent<Button>().enabled)
						FingerView.Instance.ShowFinger(_chili.transform.position);
						break;
					case "fennel":
						if(_fennel.GetComponent<Button>().enabled)
						FingerView.Instance.ShowFinger(_fennel.transform.position);
						break;
				}
				break;
			}
		}
		// Reached only when no entry is false, meaning both pours have completed.
		if(allFinished)
		{
			Messenger.DispatchEvent ("GameFinishStep", StepNumber);
		}
	}
}
