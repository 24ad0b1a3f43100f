/*
 * Runs the eating and serving screen for the food chosen earlier. The food button in _games that
 * matches the current GameType becomes a paint surface: taps draw on its RenderTexturePainter
 * children, and PaintCompleteChecker measures how much has been drawn. Init must run before Open,
 * because gameInit picks _painterButton and beginAnimation then resets it. The eat flag gates all
 * drawing. Serving is a chain of DOTween tweens and SetTimeout delays: an NPC walks in, the food
 * is copied to their plate, and a photo and a counter play. Closing the photo walks that NPC off
 * and brings the next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Bones2D;
using DG.Tweening;

public class EatWidget :BaseWidget
{ 
	/// <summary>
	/// Canvas of the view root, read in Init; its worldCamera maps mouse positions into the food's
	/// rect in painterButtonClickHandler.
	/// </summary>
	private Canvas canvas;
	[SerializeField]
	private RectTransform _background;
	[SerializeField]
	private RectTransform _npcParent;
	[SerializeField]
	private Button _eatButton;
	[SerializeField]
	private Button _serveButton;
	[SerializeField]
	private Button _eatAgain;
	[SerializeField]
	private Button _homeButton;
	[SerializeField]
	private Button _nextButton;
	[SerializeField]
	private RenderTexturePainter[] _painter;
	/// <summary>
	/// Filled by index in beginAnimation from each painter's own PaintCompleteChecker, so the
	/// serialized array needs at least as many slots as there are painters; painterButtonUp reads
	/// progress from slot 0 only.
	/// </summary>
	[SerializeField]
	private PaintCompleteChecker[] _checker;
	/// <summary>
	/// Set in gameInit; beginAnimation and the serve chain use it, so one entry of _games must be
	/// named exactly after the current GameType.
	/// </summary>
	private Button _painterButton;

	[SerializeField]
	private List<Button>_games = new List<Button>();

	[SerializeField]
	private GameObject _eatEffect;
	[SerializeField]
	private GameObject _photoObj;
	[SerializeField]
	private RectTransform _phtotParent;
	[SerializeField]
	private Button _photoCloseButton;
	[SerializeField]
	private List<GameObject>_lights = new List<GameObject>(); 
	[SerializeField]
	private GameObject _number;
	[SerializeField]
	private GameObject _zhanObj;
	[SerializeField]
	private RectTransform _zhanParent;
	[SerializeField]
	private GameObject _tapToEat;
	[SerializeField]
	private RectTransform _serverParent;
	[SerializeField]
	private Particle2DSystem _photoEffect;
	[SerializeField]
	private RectTransform _lightParent;

	/// <summary>
	/// True only while taps should bite the food; both pointer handlers return at once when it is
	/// false.
	/// </summary>
	private bool eat;
		/// <summary>
		/// Holds the leaving customer, so the walk-out tween can still destroy it after
		/// serveButtonClickHandler has replaced customer with the next NPC.
		/// </summary>
		private GameObject desObj;
		private Armature customer;

		private GameObject serveFood;

		/// <summary>
		/// Two five-point paths for the sprites spawned by frameEvent. Both start at (-144.7,
		/// -205.8) and end at (-144.7, -108), about 98 units higher, with _left bowing out to x
		/// -209 and _right to x -81.4.
		/// </summary>
		private Vector3[] _left = new Vector3[]{new Vector3(-144.7f,-205.8f,0),new Vector3(-188.0f,-178.0f,0.0f),new Vector3(-209.0f,-154.0f,0),new Vector3(-191.0f,-128.0f,0.0f),new Vector3(-144.7f,-108f,0.0f)};
		private Vector3[] _right = new Vector3[]{new Vector3(-144.7f,-205.8f,0),new Vector3(-90.2f,-179.5f,0.0f),new Vector3(-81.4f,-156.2f,0),new Vector3(-87.2f,-130f,0.0f),new Vector3(-144.7f,-108f,0.0f)};

		public override void Init ()
		{
			base.Init ();
			// Registers the button listeners and picks _painterButton; this has to happen before
			// Open calls beginAnimation.
			gameInit ();
			canvas = ViewManager.Instance.ViewParent.GetComponent<Canvas> ();
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_WindowPopUp);
			AudioManager.Instance.PlaySoundEffect (SoundConfig.VO_EatOrServe);
			_photoCloseButton.onClick.AddListener (photoCloseClickHandler);
			_tapToEat.gameObject.SetActive (false);
		}
		public override void Close (bool isOpenLast = true)
		{
			base.Close (isOpenLast);
		}

		public override void Open ()
		{
			base.Open ();
			beginAnimation ();
		}
		private void gameInit()
		{
			eat = false;

			// eat turns true at once, but the buttons hide only 0.5 s later; the tap hint then
			// shows for 2.5 s.
			_eatButton.onClick.AddListener(()=>{
				eat = true;
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Claps2,1f,0.5f);
			SetTimeout.add(0.5f,()=>{
				_eatButton.gameObject.SetActive(false);
				_serveButton.gameObject.SetActive(false);
				_nextButton.gameObject.SetActive(false);
				_tapToEat.gameObject.SetActive(true);
				SetTimeout.add(2.5f,()=>{
					_tapToEat.gameObject.SetActive(false);
				});
			});
			});

			_serveButton.onClick.AddListener (serveButtonClickHandler);

			_eatAgain.onClick.AddListener (eatAgaginButtonClickHandler);

			_homeButton.onClick.AddListener (homeButtonClickHandler);

			_nextButton.onClick.AddListener (nextButtonClickHandler);

			// Hides every food button and keeps the one named after the current GameType: its
			// click draws, and its pointer-up, via UGUIEventListener, ends the stroke and checks
			// progress.
			for (int i = 0; i < _games.Count; ++i) {
				_games [i].gameObject.SetActive (false);
				if (_games [i].gameObject.name == Singleton<GameModel>.Instance.Game.ToString ()) {
					_painterButton = _games [i];

					_painterButton.onClick.AddListener (painterButtonClickHandler);

					UGUIEventListener.Get (_painterButton.gameObject).onUp = painterButtonUp;
				}
			}
			showLight (false);
		}

		private void beginAnimation()
		{
			//游戏开始
			_painterButton.gameObject.SetActive (true);
			// Painters are re-read from the chosen food button, replacing the serialized _painter
			// array. Each painter's checker comes from the same GameObject, and both get the
			// current Picture as their source.
			_painter = _painterButton.transform.GetComponentsInChildren<RenderTexturePainter> ();
			for (int i = 0; i < _painter.Length; ++i) {
				_checker [i] = _painter [i].GetComponent<PaintCompleteChecker> ();
				_painter [i].sourceTexture = Singleton<GameModel>.Instance.Picture;
				_painter [i].ResetCanvas ();
				_painter [i].Init ();
				_checker [i].SetDataByTexture ((Texture2D)_painter [i].sourceTexture, _painter [i].penTex, _painter [i].brushScale);
				_checker [i].Reset ();
			}

			_eatButton.gameObject.SetActive (true);
			_serveButton.gameObject.SetActive (true);
		}
		/// <summary>
		/// Starts one customer visit; the photo close chain also calls it for each later customer.
		/// Turning eat off stops bites while the customer arrives.
		/// </summary>
		private void serveButtonClickHandler()
		{
			eat = false;
			_number.gameObject.SetActive (false);
			_zhanObj.gameObject.SetActive (false);
			SetTimeout.add(0.5f,()=>{
			_eatButton.gameObject.SetActive(false);
			_serveButton.gameObject.SetActive(false);
			});
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			string path = Singleton<GameModel>.Instance.GetNpcPath ();

			// The NPC prefab path comes from GameModel; the Armature is added under _npcParent at
			// x 800 and tweened to x 0 over 1 s, then ServeFood runs.
			UnityEngine.Object obj = Resources.Load(path);
			var go = obj as UnityEngine.GameObject;
			customer = go.AddChild<Armature> (_npcParent);
			customer.name = path;
			customer.GetComponent<CharecterHead> ().ShowPhoto ();
			customer.transform.localPosition = new Vector3 (800.0f, -330.0f, 0.0f);
			customer.transform.localScale = new Vector3 (70.0f, 70.0f, 70.0f);
			customer.animIndex = (float)0.0;

			// Offset for the light's parent comes from the first substring that matches the path,
			// checked with "boy" first; a path matching none leaves it at zero. A path containing
			// girl_2 gives (11, 5).
			Vector3 localVec = Vector3.zero;
			if (path.Contains("boy")){
				localVec = new Vector3(-4f,22.0f,0f);
			}else if(path.Contains("girl_1")){
				localVec = new Vector3(7f,-9.0f,0f);
			}else if(path.Contains("girl_2")){
				localVec = new Vector3(11,5.0f,0f);
			}else if(path.Contains("girl_3")){
				localVec = new Vector3(-5,9.0f,0f);
			}
			_lightParent.transform.parent.localPosition = localVec;
			// _lights[1] is passed to the customer head's SetPhoto; ServeFood later reparents that
			// light under _lightParent.
			customer.GetComponent<CharecterHead> ().SetPhoto (_lights[1].GetComponent<RectTransform>());
			customer.transform.DOLocalMove (new Vector3 (0.0f, -330.0f, 0.0f), 1.0f).OnComplete(delegate{
				ServeFood ();
			});

		}

		private void ServeFood()
		{
			// Copies the food button under _serverParent and removes the copy's Button so it
			// cannot be clicked, then hides the original.
			serveFood = _painterButton.gameObject.addChild (_serverParent);
			if (serveFood.GetComponent<Button>() != null){
				GameObject.DestroyImmediate(serveFood.GetComponent<Button>());
			}
			_painterButton.gameObject.SetActive (false);
			serveFood.gameObject.SetActive (true);
			// Plate position and scale per game type; any other type keeps the origin and 0.65.
			// Rice and Cake sit higher (y 60 and 58) than the rest (y -20), and Cookie and Cake
			// shrink to 0.45.
			Vector3 localPos = Vector3.zero;
			float scaleValue = 0.65f;
			if (Singleton<GameModel>.Instance.Game == GameType.Corn){
				localPos = new Vector3(3.0f,-20.0f,0.0f);
				scaleValue = 0.65f;
			}else if (Singleton<GameModel>.Instance.Game == GameType.Taco){
				localPos = new Vector3(3.0f,-20.0f,0.0f);
				scaleValue = 0.65f;
			}else if (Singleton<GameModel>.Instance.Game == GameType.Rice){
				localPos = new Vector3(3.0f,60.0f,0.0f);
				scaleValue = 0.65f;
			}else if (Singleton<GameModel>.Instance.Game == GameType.Cookie){
				localPos = new Vector3(3.0f,-20.0f,0.0f);
				scaleValue = 0.45f;
			}else if (Singleton<GameModel>.Instance.Game == GameType.Cake){
				localPos = new Vector3(3.0f,58.0f,0.0f);
				scaleValue = 0.45f;
			}
			serveFood.transform.DOScale (scaleValue, 0.5f);
			serveFood.transform.DOLocalMove (localPos, 0.5f).OnComplete(()=>{
				customer.GetComponent<Armature>().animIndex = (float)5.0;
				SetTimeout.add(0.5f,()=>{
					// Deactivating and reactivating the effect before Play restarts it for each
					// customer.
					_photoEffect.gameObject.SetActive(false);
					_photoEffect.gameObject.SetActive(true);
					_photoEffect.Play();
					// A second copy of the food button becomes the photo content under
					// _phtotParent. For Rice the painters go to order 7, between the first Canvas
					// at 6 and the second at 8, so that copy must contain at least two Canvas
					// components.
					GameObject obj = _painterButton.gameObject.addChild(_phtotParent);

					obj.transform.localPosition = Vector3.zero;
					var painters = obj.GetComponentsInChildren<RenderTexturePainter>();
					var canvases = obj.GetComponentsInChildren<Canvas>();
					if (Singleton<GameModel>.Instance.Game == GameType.Corn || Singleton<GameModel>.Instance.Game == GameType.Taco){
						obj.transform.localScale = new Vector3(0.55f,0.55f,0.55f);
						for (int i = 0; i < painters.Length; ++i) {
							painters[i].sortingOrder = 6;
						}
					}else if (Singleton<GameModel>.Instance.Game == GameType.Rice){
						canvases[0].sortingOrder = 6;
						for (int i = 0; i < painters.Length; ++i) {
							painters[i].sortingOrder = 7;
						}
						canvases[1].sortingOrder = 8;
					}else if (Singleton<GameModel>.Instance.Game == GameType.Cookie){
						obj.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
						obj.transform.localPosition = new Vector3(4.0f,-24.0f,0.0f);
						for (int i = 0; i < painters.Length; ++i) {
							painters[i].sortingOrder = 6;
						}
					}else if (Singleton<GameModel>.Instance.Game == GameType.Cake){
						obj.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
						obj.transform.localPosition = new Vector3(4.0f,8.0f,0.0f);
						for (int i = 0; i < painters.Length; ++i) {
							painters[i].sortingOrder = 6;
						}
					}
					// Flash sequence: _lights[1] shows first; 0.5 s later all lights show for 0.2
					// s with the camera sound, then all are hidden again.
					_lights [1].gameObject.SetActive (true);
					SetTimeout.add(0.5f,()=>{
						AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Camera);
						showLight (true);
						SetTimeout.add (0.2f, () => {
							showLight (false);
							_lights [1].GetComponent<RectTransform> ().SetParent (_lightParent);

							// The close button stays disabled until the counter animation ends, so
							// the photo cannot be closed mid-sequence.
							_photoCloseButton.enabled = false;
							serveFood.gameObject.SetActive (false);
							_photoObj.gameObject.SetActive (true);
							customer.GetComponent<Armature> ().animIndex = (float)2.0;
							SetTimeout.add(0.65f,()=>{
								SetTimeout.add(0.1f,()=>{
									// The like sound starts looping 0.75 s after the photo opens
									// (0.65 + 0.1); onPlayEndCall turns its loop off when the
									// counter animation finishes.
									AudioManager.Instance.PlayMusic(SoundConfig.Sound_LikeButton, 1.0f, true, false, true);
								});
					
								_number.gameObject.SetActive (true);
								_number.GetComponent<FrameAnimation>().ClearFrame();
								// Frames 0 to 4 each call frameEvent, so five pairs of sprites fly
								// out, ten clones in all.
								for (int i = 0; i < 5; ++i) {
									_number.GetComponent<FrameAnimation>().AddActionAtFrame(i,frameEvent);
								}
								_number.GetComponent<FrameAnimation>().onPlayEndCall = ()=>{
									var audio = AudioManager.Instance.GetMusicByPath(SoundConfig.Sound_LikeButton);
									audio.loop = false;
									_photoCloseButton.enabled = true;
								};

								_number.GetComponent<FrameAnimation>().Play();
								_zhanObj.gameObject.SetActive (true);
							});	
							
					});
					});
				});
			});


		}
		private void frameEvent()
		{
			// Each call spawns two clones of _zhanObj that follow _left and _right over 0.8 s
			// while shrinking to zero. They are not destroyed here; photoCloseClickHandler clears
			// them from _zhanParent.
			GameObject obj = _zhanObj.gameObject.addChild (_zhanParent);
			obj.transform.DOLocalPath (_left, 0.8f, PathType.Linear, PathMode.Full3D, 10);
			obj.transform.DOScale (0, 0.8f);
			GameObject obj1 = _zhanObj.gameObject.addChild (_zhanParent);
			obj1.transform.DOLocalPath (_right, 0.8f, PathType.Linear, PathMode.Full3D, 10);
			obj1.transform.DOScale (0, 0.8f);
		}
		private void showLight(bool status)
		{
			for (int i = 0; i < _lights.Count; ++i) {
				_lights [i].gameObject.SetActive (status);
			}
		}
		/// <summary>
		/// Runs the hand-off. The photo shrinks in 0.5 s and its copies are cleared. 1 s later the
		/// current customer walks to x -800 over 2 s and is destroyed. 1 s into that walk, the food
		/// button reappears and serveButtonClickHandler brings the next customer.
		/// </summary>
		private void photoCloseClickHandler()
		{
			AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_LikeButton);
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			_photoCloseButton.enabled = false;
			desObj = customer.gameObject;
			
			_photoObj.transform.DOScale (0, 0.5f).OnComplete (()=>{
				Utils.clearChild(_phtotParent);
				Utils.clearChild(_zhanParent);
				
				_photoObj.gameObject.SetActive (false);
				_photoObj.transform.localScale = Vector3.one;
				_photoCloseButton.enabled = true;
				SetTimeout.add (1.0f, () => {
					desObj.transform.DOLocalMove (new Vector3 (-800.0f, -330.0f, 0.0f), 2.0f).OnComplete(()=>{
						if (desObj != null){
							GameObject.DestroyImmediate(desObj);
						}
					});
					SetTimeout.add (1.0f, () => {

						_painterButton.gameObject.SetActive (true);
						serveButtonClickHandler ();
					});
				});
				});
				
			// Meanwhile the served copy is shown again right away and handed to the leaving
			// customer's head through NaFood.
			serveFood.gameObject.SetActive (true);
			customer.GetComponent<CharecterHead> ().NaFood (serveFood.transform.GetComponent<RectTransform> ());
		}

		/// <summary>
		/// Resets every painter and checker to the current Picture so the same food can be eaten
		/// again, then turns eat back on and shows the tap hint for 2.5 s.
		/// </summary>
		private void eatAgaginButtonClickHandler()
		{
			eat = true;
			for (int i = 0; i < _painter.Length; ++i) {
				_painter [i].sourceTexture = Singleton<GameModel>.Instance.Picture;
				_painter [i].ResetCanvas ();
				_painter [i].Init ();
				_checker [i].SetDataByTexture ((Texture2D)_painter [i].sourceTexture, _painter [i].penTex, _painter [i].brushScale);
				_checker [i].Reset ();
			}
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Burp,1f,0.5f);
			_eatAgain.gameObject.SetActive (false);
			_nextButton.gameObject.SetActive (false);
			_tapToEat.gameObject.SetActive (true);
			SetTimeout.add(2.5f,()=>{
				_tapToEat.gameObject.SetActive(false);
			});

		}

		/// <summary>
		/// Asks for confirmation through a tips dialog. Only on confirm does it clear the picture,
		/// cancel SetTimeout callbacks and coroutines, and clean up Messenger before loading the
		/// NPC scene.
		/// </summary>
		private void homeButtonClickHandler()
		{
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			Singleton<GameModel>.Instance.ShowTips("StartOver", () => {
				Singleton<GameModel>.Instance.Picture = null;
				_homeButton.enabled = false;

				SetTimeout.RemoveAll();
				StopAllCoroutines();
				Messenger.Cleanup();

				WidgetManager.CloseWidget("TipsWidget");
				
				Singleton<GameModel>.Instance.CurrentStep = 0;
				Singleton<GameModel>.Instance.ChangeScene("NPC","food1.0_character");
			});
		}

		/// <summary>
		/// Disabling the button first makes a second click during the 0.5 s delay do nothing; the
		/// same cleanup as the home button then runs before FoodChoose loads.
		/// </summary>
		private void nextButtonClickHandler()
		{
			_nextButton.enabled = false;
			AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
			SetTimeout.add(0.5f,()=>{
				Singleton<GameModel>.Instance.Picture = null;
				SetTimeout.RemoveAll();
				StopAllCoroutines();
				Messenger.Cleanup();

				Singleton<GameModel>.Instance.CurrentStep = 0;
				Singleton<GameModel>.Instance.ChangeScene("FoodChoose","food1.0_select");
			});

		}

		private void painterButtonClickHandler()
		{
			// Each press stamps every painter and its checker at the mouse with scale 1.5. An eat
			// effect spawns at that point only when the mouse position maps into the food's rect.
			if (!eat){
				return;
			}
			for (int i = 0; i < _painter.Length; ++i) {
				_painter [i].ClickDraw (Input.mousePosition, null, null, 1.5f);
				_checker [i].ClickDraw (Input.mousePosition, null, false);
			}
			
			Vector2 localPos;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle (_painterButton.GetComponent<RectTransform> (), Input.mousePosition, canvas.worldCamera, out localPos)) {
				var eatEffect = _eatEffect.gameObject.addChild (_painterButton.transform);
				eatEffect.transform.localPosition = new Vector3(localPos.x,localPos.y,0.0f);
				eatEffect.transform.localScale = Vector3.one;
				eatEffect.SetActive (true);
			}
		}

		void Update()
		{
			if (eat && Input.GetMouseButtonDown(0)){
			}

		}

		private bool playEatSound;

		/// <summary>
		/// The playEatSound flag limits the eat sound to once per 1.2 s, however fast the player
		/// taps.
		/// </summary>
		private void painterButtonUp(GameObject go){
			if (!eat){
				return;
			}
			if (!playEatSound){
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_MonsterEat);
				playEatSound = true;
				SetTimeout.add(1.2f,()=>{
					playEatSound = false;
				
				});
			}
			for (int i = 0; i < _painter.Length; ++i) {
				_painter [i].EndDraw ();
				_checker [i].EndDraw ();
			}

			// Only checker 0 decides completion: 0.6 for Corn, Taco, Cookie and Rice, and 0.55 for
			// Cake, which also shows the finished scribble. For example, a Cake at 0.57 finishes
			// while a Taco at 0.57 does not.
			Debug.LogWarning ("Progress = " + _checker [0].Progress);
			if (Singleton<GameModel>.Instance.Game == GameType.Corn || Singleton<GameModel>.Instance.Game == GameType.Taco ||Singleton<GameModel>.Instance.Game == GameType.Cookie) {
				if (_checker [0].Progress >= 0.60f) {
					showEatAgain (true);
				}
			} else if (Singleton<GameModel>.Instance.Game == GameType.Rice) {
				if (_checker [0].Progress >= 0.6f) {
					showEatAgain (true);
				}
			} else if (Singleton<GameModel>.Instance.Game == GameType.Cake) {
				if (_checker [0].Progress >= 0.55f) {
					for (int i = 0; i < _painter.Length; ++i) {
						_painter [i].ShowScribbleComplete ();
					}
					showEatAgain (true);
				}
			}
		}

		/// <summary>
		/// Turns eat off so further taps do nothing, and shows or hides the eat-again and next
		/// buttons together.
		/// </summary>
		private void showEatAgain(bool status = true)
		{	
			eat = false;
			_eatAgain.gameObject.SetActive (status);
			_nextButton.gameObject.SetActive (status);
		}
	}
