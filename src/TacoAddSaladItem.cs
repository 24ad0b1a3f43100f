/*
 * Runs one salad slot that has a clickable image and a draggable image, both showing the same
 * sprite. A click calls clickCall with this item, then enables the drag and subscribes its
 * handlers. While the item is dragged, its local y is clamped to min_y, whose value depends on
 * TacoType. Once GameModel.Progress reaches 0.8, the drag stops and dragPositionBack tweens the
 * item home and unsubscribes the handlers. A "TacoMakeSaladDrag" message carries true when a drag
 * starts and false when it stops.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
public class TacoAddSaladItem : MonoBehaviour
{
	[SerializeField] public DynamicAsset _dragItem;
	[SerializeField] public DynamicAsset _clickItem;
	[SerializeField] LockedObj _locked;
	/// <summary>
	/// The callback receives this item so the caller knows which slot was clicked.
	/// </summary>
	CallBack<TacoAddSaladItem> clickCall = null;
	public UGUIDrag _drag;
	/// <summary>
	/// Set by SetBackPosition; if that is never called, dragPositionBack tweens to the zero vector.
	/// </summary>
	Vector3 backPosition;
	/// <summary>
	/// Lets the choose sound play once per round; dragPositionBack resets it when it completes.
	/// </summary>
	bool playSoundEffect;
	/// <summary>
	/// Lowest local y allowed while dragging: -150 for TacoType 1 and -100 for TacoType 2.
	/// </summary>
	float min_y = -150;
		void Start()
        {
			_clickItem.GetComponent<Button>().onClick.AddListener(saladClickHandler);
			_drag = _dragItem.GetComponent<UGUIDrag>();
			if (Singleton<GameModel>.Instance.TacoType==1)
			{
				min_y = -150;
			}
			else if(Singleton<GameModel>.Instance.TacoType==2)
			{
				min_y = -100f;
			}
		}

		//点这个按钮
		void saladClickHandler()
		{			
			// clickCall runs while the drag is disabled; the drag is enabled again and subscribed
			// afterwards.
			_drag.enabled = false;
			if (clickCall != null)
			{
				clickCall(this);
			}
			_drag.enabled = true;
			_drag.OnBeginDragAction += dragBegin;
			_drag.OnEndDragAction += dragEnd;
			_drag.OnDragAction += draging;
		}

        public void InitData(int index, CallBack<TacoAddSaladItem> _clickCall = null)
        {
	        clickCall = _clickCall;
	        // Both images load the same path and are named after the index.
	        string url = "CCATS1073/UI/taco/8/" + index + ".png";
        	_dragItem.url = url;
        	_dragItem.LoadSprite();
        	_dragItem.gameObject.name = index.ToString();
        	_clickItem.url = url;
        	_clickItem.LoadSprite();
        	_clickItem.gameObject.name = index.ToString();
        	_locked.isLocked(index);
        }
        //设置回正的坐标
        public void SetBackPosition()
        {
			backPosition = _dragItem.transform.localPosition;
        }

		//拖拽 并且由点击状态设置回拖拽状态
		public void dragPositionBack()
		{
			// Unsubscribes and reparents, rotates back to zero in 0.3 s and moves to backPosition
			// in 0.5 s, then restores the click state on completion.
			_drag.enabled = false;
			_drag.OnBeginDragAction -= dragBegin;
			_drag.OnEndDragAction -= dragEnd;
			_drag.OnDragAction -= draging;
			_dragItem.transform.SetParent(transform);			
			_dragItem.transform.DOLocalRotate(Vector3.zero, 0.3f);
			_dragItem.transform.DOLocalMove(backPosition, 0.5f, false).OnComplete(
				() => 
				{
					 Canvas canvas = _dragItem.GetComponent<Canvas>();
						  if (canvas != null)
						  {
							Destroy(canvas);
						  }
						  _clickItem.gameObject.SetActive(true);
						  _dragItem.transform.localPosition = new Vector3(0,127,0);
						  _dragItem.transform.SetAsFirstSibling();
						  _dragItem.transform.localEulerAngles = Vector3.zero;
						  _clickItem.GetComponent<Button>().enabled = true;
						  _dragItem.GetComponent<UGUIDrag>().enabled = true;
						  _dragItem.GetComponent<Image>().raycastTarget = true;
						  // The slot's sibling index is its name minus 1, so slot names must be
						  // integers starting at 1; for example, "3" goes to index 2.
						  transform.SetSiblingIndex(int.Parse(gameObject.name) - 1);
						  playSoundEffect = false;
						  // _drag sits on the _dragItem object, so this hides the drag image after
						  // it has been restored.
						  _drag.gameObject.SetActive(false);//设置蔬菜显示代理
				});
		}

		//用于控制直属的位置
		public void backToStartPosition()
		{
			// Moves to a fixed point rather than backPosition; this is used when a drag ends
			// before the progress threshold.
			_dragItem.transform.DOLocalMove(new Vector3(169f, 125f, 0), 0.5f, false);
		}


		void dragBegin(UGUIDrag g, PointerEventData b)
        {
	        // Example: with min_y -150 and y -180, y is set to -150, the item tilts 50 degrees,
	        // and OnPointerDown is replayed with canDrag briefly off around the write.
	        if (_drag.transform.localPosition.y < min_y)
	        {
		        _drag.canDrag = false;
		        Vector3 tempPos = _drag.transform.localPosition;
		        tempPos.y = min_y;
		        _drag.transform.localPosition = tempPos;
		        _drag.canDrag = true;
		        _drag.transform.localEulerAngles = new Vector3(0, 0, 50);
		        _drag.OnPointerDown(b);
	        }
	        if (!playSoundEffect)
	        {
		        playSoundEffect = true;
		        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose());
	        }
           
         	_dragItem.transform.localEulerAngles = Vector3.zero;
         	Canvas canvas = _dragItem.GetComponent<Canvas>();
	        if (canvas == null)
	        {
		        canvas = _dragItem.gameObject.AddComponent<Canvas>();
	        }
            canvas.overrideSorting = true;
            // Sorting order 4 draws the salad above the food drag copies, which use 2.
            canvas.sortingOrder = 4;
            _clickItem.gameObject.SetActive(false);
            Messenger.DispatchEvent<bool>("TacoMakeSaladDrag",true);
        }

		void draging(UGUIDrag g, PointerEventData b)
        {
	        if (_drag.transform.localPosition.y < min_y)
	        {
		        _drag.canDrag = false;
		        Vector3 tempPos = _drag.transform.localPosition;
		        tempPos.y = min_y;
		        _drag.transform.localPosition = tempPos;
		        _drag.canDrag = true;
		        _drag.transform.localEulerAngles = new Vector3(0, 0, 50);
		        _drag.OnPointerDown(b);
	        }
	        
	        // The test 1 - Progress <= 0.2 means Progress >= 0.8; for example, 0.85 gives 0.15, so
	        // the drag ends midway.
	        if (1 - Singleton<GameModel>.Instance.Progress <=0.2f)
	        {
		        Messenger.DispatchEvent<bool>("TacoMakeSaladDrag",false);
		        _dragItem.GetComponent<UGUIDrag>().enabled = false;
		        dragPositionBack();
		        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good);
	        }
        }

		void dragEnd(UGUIDrag g, PointerEventData b)
        {
	        Messenger.DispatchEvent<bool>("TacoMakeSaladDrag",false);
	        _clickItem.GetComponent<Button>().enabled = true;        	
			Canvas canvas = _dragItem.GetComponent<Canvas>();
         	 if (canvas != null)
	         {
		          Destroy(canvas);
	         }
         	// Uses the same threshold as draging: it returns home if progress is enough, otherwise
         	// it goes to the fixed start point.
         	if (1 - Singleton<GameModel>.Instance.Progress <=0.2f)
	        {
		        dragPositionBack();
		        AudioManager.Instance.PlaySoundEffect(SoundConfig.VO_It_smells_sooooo_good);
	        }
	        else
	        {
		        backToStartPosition();
	        }
        }
}
