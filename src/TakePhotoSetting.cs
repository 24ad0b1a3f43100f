/*
 * Stores a snapshot in GameModel.Picture once enough loads have reported in. LoadFinish counts
 * completions while the object is active. TakePhoto hides the listed objects, captures with UI,
 * restores them, and half a second later sends this step's finish message.
 */
using System.Collections.Generic;
using UnityEngine;

public class TakePhotoSetting : MonoBehaviour {
	[SerializeField]
	private ScreenCapture _capture;
	[SerializeField]
	private List<GameObject> _hideObjects = new List<GameObject> ();

	public int NeedInitNumber;

	private int initFinishNumber;

	public bool AutoTakePhoto;

	void Awake() {
		initFinishNumber = 0;
	}

	void Start () {
	

	}
	

	public void TakePhotoHide(bool status) {
		for (int i = 0 ; i < _hideObjects.Count ; i++) {
			// Objects with these three names stay hidden even when status is true.
			if (_hideObjects[i].name=="MoreGameButton"  ||  _hideObjects[i].name=="homeButton" || _hideObjects[i].name=="nextButton") {
				_hideObjects [i].SetActive (false);
			} else {
				_hideObjects [i].SetActive (status);
			}
		}
	}


	public  void LoadFinish() {

		if (gameObject.activeSelf) {
			initFinishNumber++;
			if (AutoTakePhoto && NeedInitNumber != 0 && initFinishNumber != 0 && initFinishNumber >= NeedInitNumber) {
				TakePhoto();
			}
		}
	}

	public void TakePhoto() {
		if (initFinishNumber >= NeedInitNumber)
		{
			TakePhotoHide (false);
			Singleton<GameModel>.Instance.Picture = _capture.CaptureTexture2D(true);
			TakePhotoHide (true);
			SetTimeout.add (0.5f ,new CallBack (() => {
				BaseStep step = this.GetComponent<BaseStep>();
                step.SendFinishMessage();
			} ), true);
		}
		else {
			// If TakePhoto is called too early, auto-capture is turned on, so the LoadFinish call
			// that reaches NeedInitNumber takes the photo.
			AutoTakePhoto = true; 
		}	
	}
}
