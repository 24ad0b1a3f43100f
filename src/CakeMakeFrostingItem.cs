/*
 * Drives one selectable frosting pen in a cake-making UI. The pen is made of a clickable image and
 * a draggable copy that share one sprite. InitData loads the sprite for an index and stores a
 * callback. Clicking hides the click image, reports the item through that callback and, half a
 * second later, lets the drag image take drags. While the image is dragged it gets its own sorting
 * canvas, and a "CakeFrostingDrag" message announces when the drag starts and ends.
 * SetBackPosition records the resting spot that dragPositionBack later tweens the drag image back
 * to before it restores the click image.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CakeMakeFrostingItem : MonoBehaviour
{
    [SerializeField]
    public DynamicAsset _dragItem;
    [SerializeField]
    private DynamicAsset _clickItem;
    [SerializeField]
    private LockedObj _lockedObj;


    /// <summary>
    /// Invoked with this item from frostingClickHandler; when it is null, a click only changes this
    /// item's own state.
    /// </summary>
    private CallBack<CakeMakeFrostingItem> clickCall;

    /// <summary>
    /// Stays Vector3.zero until SetBackPosition runs, so calling dragPositionBack first would
    /// return the pen to the local origin.
    /// </summary>
    private Vector3 backPosition;

    void Start ()
	{
	    _clickItem.GetComponent<Button>().onClick.AddListener(frostingClickHandler);
	    _dragItem.GetComponent<UGUIDrag>().OnBeginDragAction += dragBegin;
	    _dragItem.GetComponent<UGUIDrag>().OnEndDragAction += dragEnd;
        _dragItem.GetComponent<UGUIDrag>().OnDragAction += draging;
    }

    public void InitData(int index, CallBack<CakeMakeFrostingItem> _clickCall = null)
    {
        clickCall = _clickCall;
        _lockedObj.isLocked(index);
        // Both images load the same path and get the same name; for example, index 2 gives a path
        // ending in frosting_pen2.png and names both objects "2".
        var url = "CCATS1073/UI/cake/5/frosting_pen"+index+".png"; 
        _dragItem.url = url;
        _dragItem.LoadSprite();
	    _dragItem.gameObject.name = index.ToString();
        _clickItem.url = url;
        _clickItem.LoadSprite();
	    _clickItem.gameObject.name = index.ToString();
	}

    public void SetBackPosition()
    {
        backPosition = _dragItem.transform.localPosition;
        _clickItem.GetComponent<Button>().enabled = true;
        _dragItem.GetComponent<UGUIDrag>().enabled = false;
        _dragItem.GetComponent<Image>().raycastTarget = true;
    }

    /// <summary>
    /// Set by dragPositionBack so that the next Update repeats the same detach steps once and then
    /// clears the flag.
    /// </summary>
    private bool back;
    void Update()
    {
        if (back)
        {
            _dragItem.GetComponent<UGUIDrag>().enabled = false;
            _dragItem.GetComponent<Image>().raycastTarget = false;
            _dragItem.transform.SetParent(transform);
            _dragItem.transform.SetAsFirstSibling();
            back = false;
        }
    }
    public void dragPositionBack()
    {
        back = true;
        _dragItem.GetComponent<UGUIDrag>().enabled = false;
        _dragItem.GetComponent<Image>().raycastTarget = false;
        _dragItem.transform.SetParent(transform);
        _dragItem.transform.SetAsFirstSibling();
        _dragItem.transform.DOLocalRotate(Vector3.zero, 0.3f);
        // After the half-second return tween, the pen snaps exactly to backPosition with zero
        // rotation, and only the click button is left interactive.
        _dragItem.transform.DOLocalMove(backPosition, 0.5f).OnComplete(() =>
        {
            var canvas = _dragItem.GetComponent<Canvas>();
            if (canvas != null)
            {
                Destroy(canvas);
            }
            _clickItem.gameObject.SetActive(true);
            _dragItem.transform.localPosition = backPosition;
            _dragItem.transform.localEulerAngles = Vector3.zero;
            _clickItem.GetComponent<Button>().enabled = true;
            _dragItem.GetComponent<UGUIDrag>().enabled = false;
            _dragItem.GetComponent<Image>().raycastTarget = false;
            // Needs this item's own GameObject name to parse as an integer; a name of "3" puts it
            // at sibling index 2, and a non-numeric name makes int.Parse throw.
            transform.SetSiblingIndex(int.Parse(gameObject.name) - 1);
        });
    }

    private void frostingClickHandler()
    {
        _clickItem.gameObject.SetActive(false);
        _clickItem.GetComponent<Button>().enabled = false;
        if (clickCall != null)
            clickCall(this);
        // Dragging stays disabled for the first 0.5 seconds after a click.
        SetTimeout.add(0.5f, () =>
        {
            _dragItem.GetComponent<UGUIDrag>().enabled = true;
            _dragItem.GetComponent<Image>().raycastTarget = true;
        });
        
    }

    private void dragBegin(UGUIDrag g, PointerEventData b)
    {
        var canvas = _dragItem.GetComponent<Canvas>();
        if (canvas == null)
            canvas = _dragItem.gameObject.AddComponent<Canvas>();
        // A nested canvas with override sorting at order 8 lets the dragged image draw over UI on
        // lower sorting orders.
        canvas.overrideSorting = true;
        canvas.sortingOrder = 8;
        _clickItem.gameObject.SetActive(false);
        Messenger.DispatchEvent("CakeFrostingDrag", true);
    }
    private void draging(UGUIDrag g, PointerEventData b)
    {
        if (1- GameModel.Instance.Progress < 0.01f)
        {
        }
    }
    private void dragEnd(UGUIDrag g, PointerEventData b)
    {
        _clickItem.GetComponent<Button>().enabled = true;
        var canvas = _dragItem.GetComponent<Canvas>();
        Destroy(canvas);
        Messenger.DispatchEvent("CakeFrostingDrag", false);
    }

}
