/*
 * Renders a camera into a temporary RenderTexture and turns the result into a Texture2D or a
 * Sprite. The size comes from the reference canvas rect, which Start finds through the view
 * manager if it is unset. Without a canvas the screen size is used. Captures with UI use the main
 * camera. Captures without UI use a temporary camera that copies the main camera's clear settings,
 * projection and position, and then destroy it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCapture : MonoBehaviour {
	  RenderTexture _rt;
	public CanvasScaler referenceCanvas;
	int CapWidth;
	int CapHeight;
	// Use this for initialization
	void Start () {

		if (referenceCanvas == null)
		{
			referenceCanvas = ViewManager.Instance.ViewParent.GetComponent<CanvasScaler>();
		}
	}

	// Update is called once per frame
	void Update () {

	}

	public void Init() {
	}

	public RenderTexture Capture(bool _haveUI) {

		if (referenceCanvas    )
		{
			// The canvas rect size is truncated to whole pixels, and a 16-bit depth buffer is
			// used.
			_rt = RenderTexture.GetTemporary((int)referenceCanvas.transform.GetComponent<RectTransform>().rect.width, (int)referenceCanvas.transform.GetComponent<RectTransform>().rect.height, 16, RenderTextureFormat.ARGB32);
		} else {
			_rt = RenderTexture.GetTemporary(Screen.width, Screen.height , 16, RenderTextureFormat.ARGB32);
		}

		_rt.autoGenerateMips = false;
		if (_haveUI) {
			Camera.main.targetTexture = _rt;
			Camera.main.Render();
			Camera.main.targetTexture = null;
		} else {
			GameObject cameraObj = new GameObject();
			Camera camera = cameraObj.AddComponent<Camera>();
			camera.clearFlags = Camera.main.clearFlags;
			camera.backgroundColor = Camera.main.backgroundColor;
			camera.orthographic = Camera.main.orthographic;
			camera.orthographicSize = Camera.main.orthographicSize;
			camera.transform.position = Camera.main.transform.position;

			camera.targetTexture = _rt;
			camera.Render();
			camera.targetTexture = null;
			Destroy(cameraObj);
		}

		Debug.Log ("材质是：" + _rt);
		Debug.Log ("材质大小是： x" + _rt.width + "  ,y " + _rt.height);

		return _rt;
	}

	public Texture2D CaptureTexture2D(bool haveUI){
		Texture2D texture = getTexture2d (Capture (haveUI));
		// This releases the temporary texture that was just read. Anyone who calls Capture
		// directly must release the returned texture.
		RenderTexture.ReleaseTemporary (_rt);
		return texture;
	}



	public Texture2D getTexture2d(RenderTexture renderT){

		if (renderT == null)
			return null;

		int width = renderT.width;
		int height = renderT.height;

		Texture2D _result = new Texture2D(width, height, TextureFormat.ARGB32, false);
		// ReadPixels copies from the active RenderTexture, so the texture is made active for the
		// read and cleared afterwards.
		RenderTexture.active = renderT;
		_result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		_result.Apply();
		RenderTexture.active = null;

		return _result;
	}

	public Sprite CaptureSprite(bool haveUI){
		Texture2D texture = CaptureTexture2D (haveUI);
		// The sprite covers the whole captured texture, with its pivot at the center.
		Sprite sprite = Sprite.Create(texture, new Rect(0,0, texture.width, texture.height), Vector2.one * 0.5f);
		return sprite;
	}
}
