/*
 * Runs the cookie-cutter page: it loads the dough, cutter, hint and cut-shape sprites picked from
 * the GameModel's food and form, slides the draggable cutter in, and then waits for drop messages.
 * Each "UguiDragTriggers" message with status true names a trigger index. The cutter tweens to
 * that trigger, shakes, reveals the matching cut shape, and hides its hint and trigger. formIndex
 * carries that index from the drop handler into the tween callbacks. When no trigger is left
 * active, the cutter and dough slide away and the next button appears; its click sends the finish
 * message.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Page_7:压饼干模具
/// </summary>
public class CookieMakeStep7 : BaseStep
{
	#region private members
	[SerializeField]
	private UGUIDrag _form;
	[SerializeField]
	private RectTransform _formsParent;
	[SerializeField]
	private Button _nextButton;
	[SerializeField]
	private DynamicAsset _dough;
	[SerializeField]
	private List<DynamicAsset> _formTips = new List<DynamicAsset>();
	[SerializeField]
	private List<DynamicAsset> _forms = new List<DynamicAsset>();
	[SerializeField]
	private List<GameObject> _triggers = new List<GameObject>();

	/// <summary>
	/// Index of the trigger last dropped on, shared by the drop handler and the cutter animation;
	/// it is -1 until the first drop.
	/// </summary>
	private int formIndex = -1;
	#endregion

	#region public functions
	public override void Init()
	{
		base.Init();
		// Clearing all listeners first means a repeated Init leaves a single click handler, and it
		// also restores the one that nextButtonClickHandler removes.
		_nextButton.onClick.RemoveAllListeners();
		_nextButton.onClick.AddListener(nextButtonClickHandler);
		// Same point judgeFinish sends the cutter back to; dragging stays off until
		// beginAnimation's tween completes.
		_form.transform.localPosition = new Vector3(-489, 676, 0);
		_form.enabled = false;
		dataInit();
		showNextButton(false);
	}

	public override void Begin()
	{
		base.Begin();
		beginAnimation();
	}
	#endregion

	#region private functions
	protected override void OnEnable()
	{
		base.OnEnable();
		// The drop listener exists only while the step is enabled; OnDisable removes the same
		// delegate.
		Messenger.AddListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Messenger.RemoveListener<bool, string>("UguiDragTriggers", dragTriggerHandler);
	}

	/// <summary>
	/// 显示页边下一步按钮
	/// </summary>
	/// <param name="status">是否可见</param>
	private void showNextButton(bool status)
	{
		_nextButton.gameObject.SetActive(status);
	}

	/// <summary>
	/// 数据初始化（动态加载模具、面团等）
	/// </summary>
	private void dataInit()
	{
		string _formUrl = string.Empty;
		string _url = string.Empty;
		// A food value with no matching case leaves _dough.url as it was.
		switch (Singleton<GameModel>.Instance.ChooseFood)
		{
			case CookieChooseMaterials.Candy:
				_dough.url = "CCATS1073/UI/cookie/6-7/dough_candy.png";
				break;
			case CookieChooseMaterials.Chocolate:
				_dough.url = "CCATS1073/UI/cookie/6-7/dough_dark_chocolate7.png";
				break;
			case CookieChooseMaterials.Greentea:
				_dough.url = "CCATS1073/UI/cookie/6-7/dough_green_tea7.png";
				break;
			case CookieChooseMaterials.Strawberry:
				_dough.url = "CCATS1073/UI/cookie/6-7/dough_strawberry.png";
				break;
			case CookieChooseMaterials.Vanilla:
				_dough.url = "CCATS1073/UI/cookie/6-7/dough_original.png";
				break;
			case CookieChooseMaterials.Lemon:
				_dough.url = "CCATS1073/UI/cookie/6-7/dough_lemon.png";
				break;
		}

		// The hint and cutter paths use the ChooseForm name twice, once as folder and once as file
		// name; the cut-shape path further down uses the numeric value of ChooseFood as its file
		// name.
		_formUrl = "CCATS1073/UI/cookie/6-7/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "_hint.png";
		_form.GetComponent<DynamicAsset>().url = "CCATS1073/UI/cookie/6-7/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + ".png";
		// The listener removes itself on the first load, so later loads do not resize the image
		// again.
		_form.GetComponent<DynamicAsset>().onInited.AddListener(() =>
		{
			_form.GetComponent<DynamicAsset>().onInited.RemoveAllListeners();
			_form.GetComponent<Image>().SetNativeSize();
		});
		_form.GetComponent<DynamicAsset>().LoadSprite();

		_dough.LoadSprite();

		_formTips[0].url = _formUrl;
		// Only the first hint loads from the path; when it finishes, its sprite is copied to every
		// other hint, so all hints share one load.
		_formTips[0].onInited.AddListener(() => {
			_formTips[0].onInited.RemoveAllListeners();
			_formTips[0].GetComponent<Image>().SetNativeSize();
			for (int i = 1; i < _formTips.Count; i++)
			{
				_formTips[i].url = _formUrl;
				_formTips[i].GetComponent<Image>().sprite = _formTips[0].GetComponent<Image>().sprite;
				_formTips[i].GetComponent<Image>().SetNativeSize();
			}
		});
		_formTips[0].LoadSprite();

		_url = "CCATS1073/UI/cookie/6-7/" + Singleton<GameModel>.Instance.ChooseForm.ToString() + "/" + (int)Singleton<GameModel>.Instance.ChooseFood + ".png";
		_forms[4].url = _url;
		// Only _forms[4] loads; its callback copies the sprite to entries 0 through Count-2 and
		// hides them, so each cut shape stays hidden until its trigger is hit.
		_forms[4].onInited.AddListener(() => {
			_forms[4].onInited.RemoveAllListeners();
			_forms[4].GetComponent<Image>().SetNativeSize();
			for (int i = 0; i < _forms.Count - 1; i++)
			{
				_forms[i].url = _url;
				_forms[i].GetComponent<Image>().sprite = _forms[4].GetComponent<Image>().sprite;
				_forms[i].GetComponent<Image>().SetNativeSize();
				_forms[i].gameObject.SetActive(false);
			}
		});
		_forms[4].LoadSprite();
	}

	/// <summary>
	/// 面团动画
	/// </summary>
	private void beginAnimation()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ToolsSlideInAndOut, 1f, 0f, true);
		_form.transform
			 .DOLocalMove(new Vector3(-173, 369, 0), 1)
			 .OnComplete(() => {
				 _form.enabled = true;
			 });
	}

	/// <summary>
	/// 拖动区域事件处理
	/// </summary>
	/// <param name="status">是否激活拖动区</param>
	/// <param name="trigger">激活的拖动区的信息</param>
	private void dragTriggerHandler(bool status, string trigger)
	{
		if (status)
		{
			// Turning autoback off keeps the released cutter from returning, and disabling the
			// drag stops it from being moved while it tweens to the trigger.
			_form.releaseAutoBack = false;
			_form.enabled = false;

			// The second '_' part of the trigger name is its index, e.g. "x_2" gives formIndex 2,
			// which then selects the trigger, cut shape and hint; a name without a numeric second
			// part throws.
			string[] args = trigger.Split('_');
			formIndex = int.Parse(args[1].ToString());
			_form.transform
				 .DOLocalMove(_triggers[formIndex].transform.localPosition, 0.5f)
				 .OnComplete(() => {
					 _formAniamtion();
				 });
		}
		else {
			// A false status means the drag has left a trigger, so the cutter returns on release.
			_form.releaseAutoBack = true;
		}
	}

	/// <summary>
	/// 模具动画
	/// </summary>
	private void _formAniamtion()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_CookieCutter, 1f, 0f, true);
		Vector3 pos = _form.transform.localPosition;
		// Ten points that move x by +10, 0, -10, 0 around the current position, e.g. x 100 gives
		// 110, 100, 90, 100, … and ends at 100, so the shake leaves the cutter where it landed.
		Vector3[] trace = new Vector3[10]
		{
			new Vector3(pos.x + 10, pos.y, 0),
			new Vector3(pos.x, pos.y, 0),
			new Vector3(pos.x - 10, pos.y, 0),
			new Vector3(pos.x , pos.y, 0),
			new Vector3(pos.x + 10, pos.y, 0),
			new Vector3(pos.x, pos.y, 0),
			new Vector3(pos.x - 10, pos.y, 0),
			new Vector3(pos.x, pos.y, 0),
			new Vector3(pos.x + 10, pos.y, 0),
			new Vector3(pos.x, pos.y, 0)
		};

		_forms[formIndex].gameObject.SetActive(true);
		_forms[formIndex].GetComponent<Image>().SetNativeSize();
		_formTips[formIndex].gameObject.SetActive(false);
		_form.transform
			 .DOLocalPath(trace, 0.8f)
			 .OnComplete(() => {
				 // Dragging comes back only after the shake, and the deactivated trigger is what
				 // judgeFinish counts.
				 _form.enabled = true;
				 _form.GetComponent<Image>().raycastTarget = true;
				 _triggers[formIndex].SetActive(false);
				 judgeFinish();
			 });
	}

	/// <summary>
	/// 判断模具是否压完
	/// </summary>
	private void judgeFinish()
	{
		bool finished = true;
		// Finished means no trigger is still active; an empty list counts as finished.
		for (int i = 0; i < _triggers.Count; i++)
		{
			if (_triggers[i].activeSelf)
			{
				finished = false;
				break;
			}
		}
		if (finished)
		{
			AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_Well_done, 1f, 0f, true);
			// The cutter returns to its Init position and is hidden, then the dough slides out,
			// and only after that does the next button show.
			_form.transform
				 .DOLocalMove(new Vector3(-489, 676, 0), 0.5f)
				 .OnComplete(() =>
				 {
					 _form.gameObject.SetActive(false);
					 _dough.transform
						.DOLocalMove(new Vector3(800, 72, 0), 0.5f)
						.OnComplete(() =>
						{
							showNextButton(true);
						});
				 });
		}
	}

	/// <summary>
	/// 进入下一页
	/// </summary>
	private void nextButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1, 0, true);
		_nextButton.enabled = false;
		// Removing the handler ignores further clicks during the slide-out; Init adds it back.
		_nextButton.onClick.RemoveListener(nextButtonClickHandler);
		_formsParent.transform
			.DOLocalMove(new Vector3(800, 0, 0), 0.5f)
			.OnComplete(() =>
			{
				showNextButton(false);
				_nextButton.enabled = true;
				finishStep();
			});
	}

	[System.Diagnostics.DebuggerHidden]
	private void finishStep()
	{
		SendFinishMessage();
	}
	#endregion
}
