/*
 * Sets up one meat or vegetable slot that has two images: _materials shows the slot's own sprite,
 * and _materialsDrag is a transparent drag copy whose sprite folder depends on GameModel.TacoType.
 * The drag copy starts disabled, and EnableDrag or dragEnableStatus switch it on. On drag begin
 * the copy turns opaque, moves last among its siblings and gets its own override Canvas, and
 * GameModel.DragIndex is set to this slot's number while a previous nonzero value is kept in
 * ChooseIndex. Drag end, and the finish of the DragMoveToPosition tween, put the copy back under
 * this transform at a fixed size and position. Handlers are added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TacoAddFoodItem : MonoBehaviour
{
	/// <summary>
	/// Its GameObject name is set to the slot index, so the visible image also carries the slot
	/// number.
	/// </summary>
	[SerializeField]
	DynamicAsset _materials;//salad

	[SerializeField]
	public UGUIDrag _materialsDrag;//salad拖拽

	[SerializeField]
	LockedObj _lockedObj;

	/// <summary>
	/// Holds the caller's callback from the last Init call until the next onInited fires; a second
	/// Init before the load finishes replaces it.
	/// </summary>
	CallBack loadCall = null;
	/// <summary>
	/// Holds the DragMoveToPosition callback until its position tween finishes.
	/// </summary>
	CallBack call=null;
	/// <summary>
	/// Last nonzero DragIndex seen at drag start; it stays 0 until a drag begins while DragIndex is
	/// nonzero, and dragEnd only restores DragIndex from it when it is nonzero.
	/// </summary>
	int ChooseIndex;
	void OnEnable()
        {
		        //salad拖拽开始的事件
		        _materialsDrag.OnBeginDragAction+=dragBegin;
		        //salad拖拽结束事件
                _materialsDrag.OnEndDragAction+=dragEnd;
                Messenger.AddListener<int>("TacoMakeDisposeAssets", dragDisPoseAssets);
		}

	//对外接口，初始化
	public void InitMeatDrag(int index,CallBack _loadCall = null)
	{
		loadCall = _loadCall;
		_lockedObj.isLocked(index);
        _materials.url = "CCATS1073/UI/taco/5-6/meat/" + index + ".png";
        // The listener clears every onInited listener and nulls loadCall, so the callback runs at
        // most once per Init.
        _materials.onInited.AddListener(() => {
			                  _materials.onInited.RemoveAllListeners();
			                   if (loadCall != null)
        			           {
        				              loadCall();
        				              loadCall = null;
        			           }
        		});
        _materials.LoadSprite();
        _materials.name = index.ToString();
		// TacoType 1 and 2 pick different folders; any other value leaves the previous url in
		// place for the LoadSprite call below.
		if (Singleton<GameModel>.Instance.TacoType==1)
		{
			 //拖拽脱离的那个阴影
		    _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco/meat/" + index + ".png";
		}
		else if(Singleton<GameModel>.Instance.TacoType==2)
		{
			//拖拽脱离的那个阴影
		    _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco2/meat/" + index + ".png";       
		}
        // Alpha 0 hides the copy until dragBegin makes it opaque, and being first sibling draws it
        // under the slot's other children.
        _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 0);
	     _materialsDrag.transform.SetAsFirstSibling();
        _materialsDrag.GetComponent<DynamicAsset>().LoadSprite();
        // dragBegin parses this name with int.Parse, and dragDisPoseAssets and dragEnableStatus
        // compare it with a number, so it must stay a plain integer string.
        _materialsDrag.name = index.ToString();
        _materialsDrag.enabled = false;
	}
	//对外接口，初始化
	public void InitVegetablesDrag(int index,CallBack _loadCall = null)
    {
    	loadCall = _loadCall;
    	_lockedObj.isLocked(index);
        _materials.url = "CCATS1073/UI/taco/5-6/vegetables/" + index + ".png";
        _materials.onInited.AddListener(() => {
			_materials.onInited.RemoveAllListeners();
			if (loadCall != null)
			{
				loadCall();
				loadCall = null;
			}
		});
        _materials.LoadSprite();
        _materials.name = index.ToString();
		if (Singleton<GameModel>.Instance.TacoType==1)
		{
			_materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco/vegetables/" + index + ".png";
		}
		else if(Singleton<GameModel>.Instance.TacoType==2)
		{
			 _materialsDrag.GetComponent<DynamicAsset>().url = "CCATS1073/UI/taco/5-6/taco2/vegetables/" + index + ".png";       
		}
        _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 0);
	    _materialsDrag.transform.SetAsFirstSibling();
        _materialsDrag.GetComponent<DynamicAsset>().LoadSprite();
        _materialsDrag.name = index.ToString();
        _materialsDrag.enabled = false;
	}

	//对外接口，能否拖拽
	public void EnableDrag()
	{
		_materialsDrag.enabled = true;
		// Raycasts are switched on together with the component so that pointer events can reach
		// the copy.
		_materialsDrag.GetComponent<Image>().raycastTarget = true;
	}
	

	//拖完之后，代替拖拽原型回到这里
	public void DragMoveToPosition(Vector3 position,RectTransform parent,CallBack _call = null)
	{
		call = _call;
		// The copy is disabled during the tween so it cannot be grabbed while it moves.
		_materialsDrag.enabled = false;
		// SetParent keeps the world position, so the start point recorded below is in the new
		// parent's local space, and position must be given in that space too.
		_materialsDrag.transform.SetParent(parent);
		PositionAnimation posAni = _materialsDrag.GetComponent<PositionAnimation>();
		if (posAni == null)
        {
	        posAni = _materialsDrag.gameObject.AddComponent<PositionAnimation>();
        }
        // A reused PositionAnimation is reset to a single non-looping run over two points: the
        // current position and the target, for 0.9 s.
        posAni.isAutoPlay = false;
        posAni.isLoop = false;
        posAni.isStop = false;
        posAni.isPingPong = false;
        posAni.positionList.Clear();
        posAni.positionList.Add(_materialsDrag.transform.localPosition);
        posAni.positionList.Add(position);
        posAni.DurationTime = 0.9f;
        // When the tween finishes, the copy is reset exactly as dragEnd does it, DragTrigger.send
        // is cleared, and the stored callback runs once.
        posAni.OnFinish = () => {
	        Debug.LogWarning("BackToStart");
			RemoveCanvas();
	        _materialsDrag.GetComponent<Image>().raycastTarget = true;
            _materialsDrag.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _materialsDrag.transform.SetParent(transform);
            _materialsDrag.transform.SetAsFirstSibling();
            _materialsDrag.GetComponent<RectTransform>().sizeDelta = new Vector2(206, 138);
            _materialsDrag.transform.localPosition = new Vector3(12.329f, 78.98f, 0);
	       _materialsDrag.GetComponent<DragTrigger>().send = false;
            //作为参数传过来的回调
            if (call != null)
			{
				call();
				call=null;
				Debug.LogWarning("回调已经调用");
			}
        };
        posAni.Play();
	}

	//拖拽开始时改变
	void dragBegin(UGUIDrag g, PointerEventData b)
        {
	        // During a drag the copy uses the sprite's native size; the reset code later sets it
	        // back to 206 by 138.
	        _materialsDrag.GetComponent<Image>().SetNativeSize();
	        _materialsDrag.transform.SetAsLastSibling();
	        _materialsDrag.GetComponent<Image>().color = new Color(1,1,1,1);
	        _materialsDrag.gameObject.SetActive(true);
	        AudioManager.Instance.PlaySoundEffect(SoundConfig.tacoFoodChoose());
	        // The override Canvas at sorting order 2 draws the copy above the other UI;
	        // RemoveCanvas takes it off again.
	        Canvas canvas = _materialsDrag.GetComponent<Canvas>();
	        if (canvas == null)
	        {
		        canvas = _materialsDrag.gameObject.AddComponent<Canvas>();
	        }
            canvas.overrideSorting = true;
            canvas.sortingOrder = 2;
            // Example: if DragIndex is 3 and slot 5 is dragged, ChooseIndex becomes 3 and
            // DragIndex 5, and dragEnd sets it back to 3; if DragIndex was 0, it stays 5 after the
            // drag.
            if (Singleton<GameModel>.Instance.DragIndex!=0)
            {
	            ChooseIndex=Singleton<GameModel>.Instance.DragIndex;
            }
            Singleton<GameModel>.Instance.DragIndex =int.Parse(_materialsDrag.name);
        }

		//拖拽结束
	void dragEnd(UGUIDrag g,PointerEventData b)
        {
        	_materialsDrag.transform.SetAsFirstSibling();
	        RemoveCanvas();
	       _materialsDrag.canDrag = true;
	        _materialsDrag.GetComponent<Image>().raycastTarget=true;
            _materialsDrag.GetComponent<Image>().color = new Color(1,1,1,0);
            _materialsDrag.transform.SetParent(transform);
            _materialsDrag.transform.SetAsFirstSibling();
            _materialsDrag.GetComponent<RectTransform>().sizeDelta = new Vector2(206, 138);
	        _materialsDrag.transform.localPosition = new Vector3(12.329f, 78.98f, 0);
	        // OnFinish is cleared before Destroy, which Unity delays until the end of the frame,
	        // so the reset set up by DragMoveToPosition is detached from this component.
	        if (  _materialsDrag.GetComponent<PositionAnimation>() != null)
	        {
				  _materialsDrag.GetComponent<PositionAnimation>().OnFinish = null;
		          Destroy(_materialsDrag.GetComponent<PositionAnimation>());
	        }
            if (ChooseIndex!=0)
            {
	            Singleton<GameModel>.Instance.DragIndex = ChooseIndex;
            }
        }

	//销毁原始内容
	void dragDisPoseAssets(int _index)
	{
		Debug.LogWarning("手动调用资源销毁");
		// Index 0 does nothing. Otherwise every slot except the one named by the index releases
		// its drag sprite; for example, with index 4, slots 1, 2, 3 and 5 release theirs.
		if (_index!=0)
		{
			if (_materialsDrag.name != _index.ToString())
			{
				 _materialsDrag.GetComponent<DynamicAsset>().RemoveSprite(true);				
			}
		}
	}
	public void dragEnableStatus(bool status)
	{
		Debug.LogWarning("是否能够拖转");
		// While DragIndex is nonzero, the slot that matches it stays disabled whatever status is
		// passed, and every other slot takes status; while it is 0, every slot takes status.
		if (Singleton<GameModel>.Instance.DragIndex!=0)
		{
			if (_materialsDrag.name != Singleton<GameModel>.Instance.DragIndex.ToString())
			{
				 _materialsDrag.enabled = status;
                _materialsDrag.GetComponent<Image>().raycastTarget = status;
			}
			else
			{
				 _materialsDrag.enabled = false;
                _materialsDrag.GetComponent<Image>().raycastTarget = false;		
			}
		}
		else
		{
			 _materialsDrag.enabled = status;
             _materialsDrag.GetComponent<Image>().raycastTarget = status;		
		}
	}
	//组件销毁
	public void RemoveCanvas()
	{
		  // Removing the Canvas puts the copy back into its parent's sorting; this runs at drag
		  // end and at the end of the tween.
		  Canvas canvas = _materialsDrag.GetComponent<Canvas>();
	        if (canvas != null)
	        {
		        Destroy(canvas);
	        }
	}
	/// <summary>
	/// Handlers are removed on disable and added again in OnEnable, so a re-enabled slot hears its
	/// drags and messages again.
	/// </summary>
	void OnDisable()
	{
		Debug.LogWarning("清除销毁");
		_materialsDrag.OnBeginDragAction-=dragBegin;
        _materialsDrag.OnEndDragAction-=dragEnd;
        Messenger.RemoveListener<int>("TacoMakeDisposeAssets", dragDisPoseAssets);
	}
}
