/*
 * Runs the decorating step. A picker widget is filled with thirteen icons, the player picks one,
 * and each tap inside the click area places a copy of that decoration at the tapped point. Picking
 * sets chooseIndex, which both gates tapping and names the sprite to load. Placed objects are
 * tracked per index in dressObj so the picker can be closed once limits are hit. Reset clears the
 * placements, and Next runs a chain of timed hides before taking a photo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;

public class CakeMakeStep10 : BaseStep
{
	private Canvas canvas;

	[SerializeField] private RectTransform _standCake;

	[SerializeField] private Button nextButton;

	[SerializeField] private Button resetButton;

	[SerializeField]
	[Tooltip("点击区域")]
	private RectTransform _clickArea;
	[SerializeField]
	private DynamicAsset _clickItem;

	/// <summary>
	/// Becomes true on the first placed decoration and is not cleared by reset, so Next stays
	/// usable after a reset.
	/// </summary>
	private bool enableFinish;
	private DecWidget _decWidget;

	private DecFoodItem chooseDec;
	[SerializeField] private RectTransform _shelf;
	private float min_x;
	private float max_x;
	private float min_y;
	private float max_y;
	/// <summary>
	/// Zero means nothing is picked and taps are ignored. dressChooseCallBack sets it from the
	/// chosen item's name, and it returns to zero on reset or when the limits close the picker.
	/// </summary>
	private int chooseIndex;
	/// <summary>
	/// Blocks new taps while a placed decoration's sprite is still loading. It is cleared in that
	/// sprite's onInited callback or when the tap falls outside the bounds.
	/// </summary>
	private bool clickWait;
	/// <summary>
	/// Placed objects grouped by decoration index, read only by the limit checks in
	/// checkAllDressNumer.
	/// </summary>
	Dictionary<int,List<GameObject>> dressObj = new Dictionary<int, List<GameObject>>();

	/// <summary>
	/// Number of the next icon to add to the picker; it counts down from 13 to 1.
	/// </summary>
	private int index = 13;

	public override void Init()
	{
		base.Init();
		_shelf.gameObject.SetActive(false);
		canvas = ViewManager.Instance.ViewParent.GetComponent<Canvas>();
		// As first sibling the cake is drawn before, and so behind, the other children of this
		// step.
		_standCake.transform.SetParent(this.transform);
		_standCake.transform.SetAsFirstSibling();
		nextButton.enabled = true;
		nextButton.gameObject.SetActive(false);
		resetButton.gameObject.SetActive(false);
		nextButton.onClick.RemoveAllListeners();
		nextButton.onClick.AddListener(nextButtonClickHandler);
		resetButton.onClick.AddListener(resetClickHandler);
		_clickArea.GetComponent<Button>().onClick.AddListener(clickAreaClickHandler);
		// Bounds are taken once, from the click area's own rect, in the same local space as the
		// tapped points they are compared with.
		min_x = _clickArea.rect.xMin;
		max_x = _clickArea.rect.xMax;
		min_y = _clickArea.rect.yMin;
		max_y = _clickArea.rect.yMax;
	}

	public override void Begin()
	{
		base.Begin();
		beginAnimation();
	}

	private void beginAnimation()
	{
		Singleton<LockModel>.Instance.LockedID = "CakeMakeView_Step15_";
		_decWidget = WidgetManager.OpenWidget<DecWidget>(null, true);
		_decWidget.clickCall = dressChooseCallBack;
		dressChooseChooseAnimation();
	}

	private void resetClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		// The reset work runs only when the tips prompt calls back. The picker is reopened and
		// refilled only when no widget reference is held.
		Singleton<GameModel>.Instance.ShowTips("Reset", () =>
		{
			Utils.clearChild(_clickArea);
			chooseIndex = 0;
			dressObj.Clear();
			chooseDec.isChoose = false;
			WidgetManager.CloseWidget("TipsWidget");
			if (_decWidget == null)
			{
				index = 13;
				beginAnimation();
			}
		});
	}
	private void nextButtonClickHandler()
	{
		AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton);
		if (enableFinish == false)
		{
			return;
		}

		// Disabling the button stops repeated clicks from queuing more timers. The chain below
		// waits 0.5 + 0.3 + 0.8 = 1.6 seconds before the photo.
		nextButton.enabled = false;

		SetTimeout.add(0.5f, () =>
		{
			if (_decWidget != null)
			{
				_decWidget.Close(true);	
			}
			nextButton.gameObject.SetActive(false);
			resetButton.gameObject.SetActive(false);
			_clickArea.GetComponent<Button>().enabled = false;
			SetTimeout.add(0.3f, () =>
			{
				nextButton.gameObject.SetActive(false);
				resetButton.gameObject.SetActive(false);
				SetTimeout.add(0.8f, () =>
				{
					GetComponent<TakePhotoSetting>().TakePhoto();
				},true);
			},true);
		},true);
	}

	private void addDressObj(int _index,GameObject _obj)
	{
		if (dressObj.ContainsKey(_index))
		{
			dressObj[_index].Add(_obj);
		}
		else
		{
			List<GameObject> _list = new List<GameObject>();
			_list.Add(_obj);
			dressObj.Add(_index, _list);
		}
	}

	/// <summary>
	/// Closes the picker and clears the choice when any one index holds more than 10 objects or the
	/// running total reaches 28. For example, counts of 10 and 18 add up to 28 and close it, while
	/// 11 of a single kind closes it on its own.
	/// </summary>
	private void checkAllDressNumer()
	{
		int allNumber = 0;
		foreach (var item in dressObj)
		{
			if (item.Value.Count > 10)
			{
				chooseIndex = 0;
				_decWidget.Close(true);
				return;
			}
			allNumber += item.Value.Count;
			if (allNumber >= 28)
			{
				chooseIndex = 0;
				_decWidget.Close(true);
				return;
			}
		}
	}
	private void clickAreaClickHandler()
	{
		if (!clickWait && chooseIndex != 0)
		{
			clickWait = true;
			Vector2 localPosition;
			// Converts the tap into the click area's local space, so the bound check below accepts
			// only points inside that rect.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
				    _clickArea,
				    Input.mousePosition, canvas.worldCamera,
				    out localPosition))
			{
				if (localPosition.x >= min_x && localPosition.x <= max_x && localPosition.y >= min_y &&
				    localPosition.y <= max_y)
				{
					enableFinish = true;
					nextButton.gameObject.SetActive(true);
					resetButton.gameObject.SetActive(true);
					FingerView.Instance.Hide();
					// The copy is placed at the tapped local point and is shown and resized to its
					// sprite's native size only after the sprite loads.
					DynamicAsset _addDress = Utils.AddChild<DynamicAsset>(_clickItem.gameObject, _clickArea.transform);
					AudioManager.Instance.PlaySoundEffect(SoundConfig.chooseLoading());
					addDressObj(chooseIndex,_addDress.gameObject);
					_addDress.gameObject.name = chooseIndex.ToString();
					_addDress.transform.GetComponent<RectTransform>().anchoredPosition3D = localPosition;
					_addDress.url = "DALNEREL/UI/cake/6/dec" + chooseIndex + ".png";
					_addDress.onInited.AddListener(() =>
					{
						clickWait = false;
						_addDress.GetComponent<Image>().SetNativeSize();
						_addDress.gameObject.SetActive(true);
						checkAllDressNumer();
					});
					_addDress.LoadSprite();
				}
				else
				{
					clickWait = false;
				}
			}
		}
	}

	/// <summary>
	/// Adds picker icons one at a time from 13 downward. Icon 12 waits for the widget's completion
	/// callback, the others advance after 0.2 seconds, and the chain stops after icon 1, when index
	/// reaches 0.
	/// </summary>
	private void dressChooseChooseAnimation()
	{
		var url = "DALNEREL/UI/cake/6/icon_dec/dec" + index + ".png";
		if (index == 12)
		{
			_decWidget.InitClickData(url, index, () =>
			{
				index--;
				if (index > 0)
				{
					dressChooseChooseAnimation();
				}
			});
		}
		else
		{
			_decWidget.InitClickData(url, index);
			SetTimeout.add(0.2f, () =>
			{
				index--;
				if (index > 0)
				{
					dressChooseChooseAnimation();
				}
			},true);
		}
	}

	private void dressChooseCallBack(DecFoodItem choose)
	{
		chooseDec = choose;
		// The picker item's name must parse as an integer, because it becomes the sprite number
		// used for placed decorations.
		chooseIndex = int.Parse(choose.name);
		AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose(), 1f, 1f, true);
		FingerView.Instance.ShowFinger(_standCake.transform.position, 5f);
	}
}
