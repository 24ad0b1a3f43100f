/*
 * Runs the oven page: the oven and pan slide in, and a click on the cover opens a panel with time
 * and temperature dials. Once both dials have been turned, the panel closes, the door animates and
 * a coroutine bakes the cookie. Baking lasts about twenty seconds, turning both dial displays back
 * and stepping the cookie sprite through four stages. Afterwards the door reverses, the pan is
 * moved under this step's transform, the oven slides away and the finish message is sent.
 * isChooseTime and isChooseTemperature gate the start of baking, and time is shared between
 * closeDoor and the coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

/// <summary>
/// Page_8:烤箱
/// </summary>
public class CookieMakeStep8 : BaseStep
{
	#region private members
	[SerializeField]
	private RectTransform _oven;
	[SerializeField]
	private RectTransform _pan;
	[SerializeField]
	private DynamicAsset _cookieStatus;
	[SerializeField]
	private Button _coverButton;
	[SerializeField]
	private GameObject _coverButtonView;
	[SerializeField]
	private Button _timeButton;
	[SerializeField]
	private RectTransform _timeShow;
	[SerializeField]
	private Button _temperatureButton;
	[SerializeField]
	private RectTransform _temperatureShow;
	[SerializeField]
	private FrameAnimation _coverDoor;
	[SerializeField]
	private GameObject _light;
	[SerializeField]
	private GameObject _gass;
	[SerializeField]
	private RectTransform _bg;

	/// <summary>
	/// Path prefix built from the form name and the lowercased food name; the baking stages append
	/// "1.png" through "4.png".
	/// </summary>
	private string _cookieStatusUrl;
	private bool isChooseTime;
	private bool isChooseTemperature;
	/// <summary>
	/// Seconds of baking elapsed; closeDoor resets it to 0 before starting the coroutine.
	/// </summary>
	private float time;
	#endregion

	#region public functions
	public override void Init()
	{
		base.Init();
		dataInit();

		// The cover stays unclickable until the pan finishes sliding in, when beginAnimation
		// enables it and shows the finger hint.
		_coverButton.enabled = false;
		_oven.transform.localPosition = new Vector3(822, -50, 0);

		_pan.gameObject.SetActive(false);
		// The pan is inactive and placed below until beginAnimation moves it to (-10, -72).
		_pan.transform.localPosition = new Vector3(-10, -725, 0);

		// Each handler is taken off before it is added, so a repeated Init does not add it twice.
		_coverButton.onClick.RemoveListener(coverButtonClickHandler);
		_coverButton.onClick.AddListener(coverButtonClickHandler);
		_timeButton.onClick.RemoveListener(timeButtonClickHandler);
		_timeButton.onClick.AddListener(timeButtonClickHandler);
		_temperatureButton.onClick.RemoveListener(temperatureClickHandler);
		_temperatureButton.onClick.AddListener(temperatureClickHandler);
	}

	public override void Begin()
	{
		base.Begin();
		beginAnimation();
	}
	#endregion

	#region private functions
	/// <summary>
	/// 进入下一页面动画
	/// </summary>
	private void beginAnimation()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f, 0f, true);
		_oven.transform
			 .DOLocalMove(new Vector3(0, -50, 0), 1)
			 .OnComplete(() => {
				 AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f, 0f, true);
				 _pan.gameObject.SetActive(true);
				 _pan.transform
					 .DOLocalMove(new Vector3(-10, -72, 0), 1)
					 .OnComplete(() =>
					 {
						 _coverButton.enabled = true;
						 FingerView.Instance.ShowFinger(_coverButton.transform.position, 0);
					 });
			 });
	}

	/// <summary>
	/// 数据初始化（动态加载数据）
	/// </summary>
	private void dataInit()
	{
		_cookieStatusUrl = "CCATS1073/UI/cookie/8/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/" + Singleton<GameModel>.Instance.ChooseFood.ToString().ToLower();
		_cookieStatus.url = _cookieStatusUrl + "1.png";
		_cookieStatus.LoadSprite();
	}

	/// <summary>
	/// 盖子按钮事件处理
	/// </summary>
	private void coverButtonClickHandler()
	{
		FingerView.Instance.Hide();
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_WindowPopUp, 1f, 0f, true);
		_coverButton.enabled = false;
		_coverButtonView.gameObject.SetActive(true);
		// Both flags are reset so baking starts only after both dials are turned during this
		// opening.
		isChooseTime = false;
		isChooseTemperature = false;
	}

	/// <summary>
	/// 时间按钮事件处理
	/// </summary>
	private void timeButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClockWindUp, 1f, 0f, true);
		// Disabling the button blocks a second turn; the flag is set only when the rotation
		// completes.
		_timeButton.enabled = false;
		_timeButton.transform
			.DOLocalRotate(new Vector3(0, 0, -180), 1)
			.OnComplete(() => {
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding, 1f, 0f, true);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Nice, 1f, 0.8f, true);
				_timeShow.transform.localEulerAngles = new Vector3(0, 0, -180);
				isChooseTime = true;
				// Both dials call StartBaking, and only the second one to finish passes the check
				// there.
				StartBaking();
			});
	}

	/// <summary>
	/// 温度按钮事件处理
	/// </summary>
	private void temperatureClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClockWindUp, 1f, 0f, true);
		_temperatureButton.enabled = false;
		_temperatureButton.transform
			.DOLocalRotate(new Vector3(0, 0, -180), 1)
			.OnComplete(() => {
				AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding, 1f, 0f, true);
				AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Uh_huh, 1f, 0.8f, true);
				_temperatureShow.transform.localEulerAngles = new Vector3(0, 0, -180);
				isChooseTemperature = true;
				StartBaking();
			});
	}

	/// <summary>
	/// 开始烤动画
	/// </summary>
	private void StartBaking()
	{
		if (isChooseTime && isChooseTemperature)
		{
			// OnFinish is assigned rather than added, so it replaces any earlier callback before
			// the panel scales back out.
			_coverButtonView.GetComponent<ScaleAnimation>().OnFinish = () =>
			{
				_coverButtonView.gameObject.SetActive(false);
				closeDoor();
			};
			_coverButtonView.GetComponent<ScaleAnimation>().PlayReverse();
		}
	}

	/// <summary>
	/// 烤箱门动画
	/// </summary>
	private void closeDoor()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_OpenAndCloseDoor, 1f, 0f, true);
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_AhHa, 1f, 1f, true);
		// The end callback is set before the door object is activated, so it is already in place
		// when the door animation ends.
		_coverDoor.onPlayEndCall = () => {
			_light.gameObject.SetActive(true);
			_gass.gameObject.SetActive(true);
			AudioManager.Instance.PlayMusic(SoundConfig.Sound_FreezerRunning, 1f, true, false, true);
			time = 0;
			StartCoroutine(bakingCookies());
		};
		_coverDoor.gameObject.SetActive(true);
	}

	/// <summary>
	/// 烤饼干
	/// </summary>
	/// <returns></returns>
	private IEnumerator bakingCookies()
    {
		yield return new WaitForSecondsRealtime(0.1f);
		// time grows by the frame delta, so the loop runs about 20 seconds; both displays turn 9
		// degrees per second from -180 and reach 0 at time 20.
		while (time <= 20.1f)
        {
			time += Time.deltaTime;
			_timeShow.transform.localEulerAngles = new Vector3(0, 0, -180 + time * 9f);
			_temperatureShow.transform.localEulerAngles = new Vector3(0, 0, -180 + time * 9f);
			// Checks run from the latest stage down, e.g. time 12 gives stage 3; below 2 seconds
			// the sprite stays as dataInit loaded it, and within a band it is reloaded every
			// frame.
			if (time >= 15)
			{
				_cookieStatus.url = _cookieStatusUrl + "4.png";
				_cookieStatus.LoadSprite();
			}
			else if (time >= 10f)
			{
				_cookieStatus.url = _cookieStatusUrl + "3.png";
				_cookieStatus.LoadSprite();
			}
			else if (time >= 5f)
			{
				_cookieStatus.url = _cookieStatusUrl + "2.png";
				_cookieStatus.LoadSprite();
			}
			else if (time >= 2f)
			{
				_cookieStatus.url = _cookieStatusUrl + "1.png";
				_cookieStatus.LoadSprite();
			}
			yield return null;
		}
		_light.gameObject.SetActive(false);
		_gass.gameObject.SetActive(false);

		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_Ding, 1f, 0f, true);
		AudioManager.Instance.StopMusicByPath(SoundConfig.Sound_FreezerRunning);

		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_OpenAndCloseDoor, 1f, 1f, true);
		AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good, 1f, 1.5f, true);

		// When the reversed door animation ends, it starts the tween chain that takes the pan out.
		_coverDoor.onPlayEndCall = () =>
		{
			_coverDoor.gameObject.SetActive(false);
			_pan.transform
				.DOLocalMove(new Vector3(-10, -415, 0), 0.8f)
				.OnComplete(() =>
				{
					// The pan is reparented before the oven slides back to its Init position at
					// (822, -50).
					_pan.transform.SetParent(transform);
					_oven.transform
						.DOLocalMove(new Vector3(822, -50, 0), 0.5f)
						.OnComplete(() =>
						{
							_pan.transform
								.DOLocalMove(new Vector3(0, -102, 0), 0.5f)
								.OnComplete(() =>
								{
									// Moves _bg to the end of its parent's children so it draws
									// after its siblings, just before the finish message is sent.
									_bg.transform.SetAsLastSibling();
									finishBaking();
								});
						});
				});
		};
		_coverDoor.PlayReverse();
	}

	private void finishBaking()
	{
		SendFinishMessage();
	}
    #endregion
}
