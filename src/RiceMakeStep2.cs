/*
 * Runs the beef and onion step: two plates slide in, and each ingredient button pours its
 * ingredient into the pan. Each pour ends by marking its entry in _finishMaterial and calling
 * showNext. showNext either points the finger at an ingredient that is still pending or, once both
 * are done, dispatches "GameFinishStep". Start wires the buttons with them disabled, and Begin
 * enables them only after the intro ends.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class RiceMakeStep2 : BaseStep
{
	[SerializeField] private RectTransform _beef;
	[SerializeField] private RectTransform _onion;
	[SerializeField] private RectTransform _materials;
	[SerializeField] private RectTransform _panOnion;
	[SerializeField] private RectTransform _panBeef;

	[SerializeField] private RectTransform _beefPlate;
	[SerializeField] private RectTransform _oninPlate;
	[SerializeField] private GameObject _onionEffect;
	/// <summary>
	/// Completion flags keyed "onion" and "beef"; showNext treats the step as done only when every
	/// value is true.
	/// </summary>
	private Dictionary <string,  bool> _finishMaterial = new Dictionary <string, bool> ();
	protected override void Start ()
	{
		base.Start ();
		// Dictionary.Add throws on an existing key, so clearing first keeps exactly these two
		// entries.
		_finishMaterial.Clear ();
		_finishMaterial.Add ("onion", false);
		_finishMaterial.Add ("beef", false);
		_beef.GetComponent<Button> ().enabled = false;
		_onion.GetComponent<Button> ().enabled = false;
		_beef.GetComponent<Button> ().onClick.AddListener (beefClickHandler);
		_onion.GetComponent<Button> ().onClick.AddListener (onionClickHandler);
	}
	public override void Begin ()
	{
		base.Begin ();
		beginAnimation ();
	}

	private void beginAnimation()
	{
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ToolsSlideInAndOut);
		var _beefMove = new Vector3[] {new Vector3(544,207,0),new Vector3(497,294,0),new Vector3(435,366,0),new Vector3(398,444,0),new Vector3(325,514,0),new Vector3(233,451,0),new Vector3(159,362,0),new Vector3(119,225,0)};
		var _oninMove = new Vector3[] {new Vector3(-500,316,   0),new Vector3(-410,450,   0),new Vector3(-299,481,   0),new Vector3(-223,405,   0),new Vector3(-178,322,   0),new Vector3(-140,234,   0)};
		// Only the onion tween's completion is awaited; at 1.5 s it outlasts the 1.2 s beef path,
		// so both plates are in place when the buttons unlock.
		_beefPlate.transform.DOLocalPath (_beefMove, 1.2f, PathType.Linear, PathMode.Full3D, 10);
		DG.Tweening.Core.TweenerCore<Vector3, Path, PathOptions> tween = _oninPlate.transform.DOLocalPath (_oninMove, 1.5f, PathType.Linear, PathMode.Full3D, 10);
		tween.OnComplete (() => {
			_beef.GetComponent<Button> ().enabled = true;
			_onion.GetComponent<Button> ().enabled = true;
			showNext ();
		});
	}
	private void beefClickHandler ()
	{
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
		FingerView.Instance.Hide ();
		_beef.GetComponent<Button> ().enabled = false;
		_beefPlate.DOLocalMove (new Vector3 (175, 86, 0), 0.8f);
		// The beef drops only after the 1 s tilt. It is then reparented under _panBeef as last
		// sibling so it draws above the pan's other children, and the plate returns to its path's
		// start point (544,207) before beef is marked done.
		_beefPlate.DOLocalRotate(new Vector3(0,0,60),1).OnComplete(()=>{
			AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_BreadFall);	
		_beef.transform.DOLocalRotate(new Vector3(0,0,-60),0.5f);
			_beef.transform.DOLocalMove(new Vector3(-197.5f,80,0),0.7f).OnComplete(()=>{
				AudioManager.Instance.PlaySoundEffect (SoundConfig.VO_Good);	
				_beefPlate.DOLocalRotate(new Vector3(0,0,0),0.6f);
			_beefPlate.DOLocalMove(new Vector3(544,207,   0),0.8f).OnComplete(()=>{
				_finishMaterial["beef"]=true;
				showNext();
			});
			_beef.SetParent(_panBeef);
			_beef.SetAsLastSibling();
		});
	});
	}

	private void onionClickHandler ()
	{
		AudioManager.Instance.PlaySoundEffect (SoundConfig.Sound_ClickButton);
		FingerView.Instance.Hide ();
		_onion.GetComponent<Button> ().enabled = false;
		_oninPlate.DOLocalMove (new Vector3 (-201, 75f, 0), 0.6f);
		// The pour sound loops until the fill animation reports its end. OnFinish is assigned
		// before Play, so the callback is in place when the fill runs.
		_onion.parent.DOLocalRotate (new Vector3 (0, 0, -60), 0.8f).OnComplete (() => {
			AudioManager.Instance.PlayMusic (SoundConfig.Sound_FallDown,isLoop:true);
			_onion.GetComponent<ImageFillAnimation> ().OnFinish = () => {
				AudioManager.Instance.StopMusicByPath (SoundConfig.Sound_FallDown);
				AudioManager.Instance.PlaySoundEffect (SoundConfig.VO_Know_what_I_want);
				_onionEffect.gameObject.SetActive (false);
				_onion.parent.DOLocalRotate (new Vector3 (0, 0, 0), 0.6f);
				_onion.parent.DOLocalMove (new Vector3 (-565, 316, 0), 0.8f).OnComplete (() => {
					_finishMaterial ["onion"] = true;
					showNext ();
				});
			};
			_onion.GetComponent<ImageFillAnimation> ().Play ();
			_onionEffect.gameObject.SetActive (true);
			_panOnion.gameObject.SetActive (true);
		});
	}
	/// <summary>
	/// Hides any hint, then stops at the first unfinished entry it meets, so at most one finger is
	/// shown per call. The finger appears only if that ingredient's button is still enabled. For
	/// example, with beef done and the onion mid-pour (button disabled), no hint appears and
	/// nothing is dispatched.
	/// </summary>
	private void showNext ()
	{
		bool canNext = true;
		FingerView.Instance.Hide ();
		foreach (KeyValuePair <string,bool> item in _finishMaterial) {
			if (!item.Value) {
				canNext = false;
			switch (item.Key) {
			case "beef":
					if (_beef.GetComponent<Button> ().enabled) {
					FingerView.Instance.ShowFinger (_beef.transform.position);
				}
				break;
			case "onion":
					if (_onion.GetComponent<Button> ().enabled) {
					FingerView.Instance.ShowFinger (_onion.transform.position);
				}
				break;
			}
			break;
		}
	}
		// canNext stays true only when no entry was false, meaning both ingredients have finished
		// their return animations.
		if (canNext) {
			Messenger.DispatchEvent<int> ("GameFinishStep", this.StepNumber);
		}
}
}
