/*
 * Runs one frosting pen in a tray of pens. InitData picks the pen's image by its index. Tapping
 * the click copy hides it and reports the pen to the caller. Dragging the drag copy lifts it above
 * other UI with a temporary Canvas. Once game progress reaches about 0.85 during a drag,
 * dragPositionBack tweens the pen to the position saved by SetBackPosition and restores its parts.
 * The "CookieFrostingPenDrag" event announces when a drag starts and stops.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CookieMakeFrostingPen : MonoBehaviour {
    [SerializeField]
    public DynamicAsset _dragItem;
    [SerializeField]
    private DynamicAsset _clickItem;
    [SerializeField]
    private LockedObj _lockedObj;
    private CallBack<CookieMakeFrostingPen> clickCall;
    /// <summary>
    /// SetBackPosition stores the drag item's local position here. Unless SetBackPosition runs
    /// first, the return tween targets Vector3.zero, which is the default.
    /// </summary>
    private Vector3 backPosition;
    /// <summary>
    /// The callback is held until the return tween completes, then invoked once and cleared.
    /// </summary>
    private CallBack backCall;

    void Start() {
        _clickItem.GetComponent<Button>().onClick.AddListener(saladClickHandler);
        _dragItem.GetComponent<UGUIDrag>().OnBeginDragAction += dragBegin;
        _dragItem.GetComponent<UGUIDrag>().OnEndDragAction += dragEnd;
        _dragItem.GetComponent<UGUIDrag>().OnDragAction += draging;
    }

    /// <summary>
    /// The index picks the image path and becomes every object name. For index 3 the path ends in
    /// frostiong_pen3.png. dragPositionBack later parses the pen's name, so the name must stay
    /// numeric.
    /// </summary>
    public void InitData(int index, CallBack<CookieMakeFrostingPen> _clickCall = null) {
        clickCall = _clickCall;
        _lockedObj.isLocked(index);
        string url = "CCATS1073/UI/cookie/9/pen1/frostiong_pen" + index + ".png";
        this.gameObject.name = index.ToString();
        this._dragItem.url = url;
        this._dragItem.LoadSprite();
        this._dragItem.gameObject.name = index.ToString();
        this._clickItem.url = url;
        this._clickItem.LoadSprite();
        this._clickItem.gameObject.name = index.ToString();
        _dragItem.transform.SetAsFirstSibling();
    }

    public void SetBackPosition() {
        _clickItem.GetComponent<Button>().enabled = true;
        this.backPosition = _dragItem.transform.localPosition;
    }

    public void dragPositionBack(CallBack _call = null) {
        backCall = _call;
        _clickItem.GetComponent<Button>().enabled = false;
        _dragItem.transform.SetParent(this.transform);
        _dragItem.transform.DOLocalRotate(Vector3.zero, 0.3f);
        _dragItem.transform.DOScale(0.65f, 0.2f);
        _dragItem.enabled = false;
        // The move takes the longest of the three tweens, so its completion restores the state
        // after the rotate and scale tweens have finished.
        _dragItem.transform.DOLocalMove(backPosition, 0.5f).OnComplete(() => {
            Canvas canvas = _dragItem.GetComponent<Canvas>();
            if (canvas != null) {
                Destroy(canvas);
            }
            _clickItem.gameObject.SetActive(true);
            _dragItem.transform.localPosition = Vector3.zero;
            _dragItem.transform.SetAsFirstSibling();
            _dragItem.transform.localEulerAngles = Vector3.zero;
            _clickItem.GetComponent<Button>().enabled = true;
            _dragItem.GetComponent<UGUIDrag>().enabled = true;
            _dragItem.GetComponent<Image>().raycastTarget = true;
            // Restores the pen's tray slot from its name. A pen named 3 returns to sibling index
            // 2, so indices start at 1.
            this.transform.SetSiblingIndex(int.Parse(this.gameObject.name)-1);
            if (backCall != null) {
                backCall();
                backCall = null;
            }
        });
    }

    public void SetDragStatus(bool status) {
        _clickItem.GetComponent<Button>().enabled = status;
        _dragItem.enabled = status;

        _clickItem.GetComponent<Image>().raycastTarget = status;
        _dragItem.GetComponent<Image>().raycastTarget = status;
    }

    private void saladClickHandler() {
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_ClickButton, 1f, 0f, true);
        _clickItem.gameObject.SetActive(false);
        _clickItem.GetComponent<Button>().enabled = false;
        if (clickCall != null) {
            clickCall(this);
        }
    }

    private void dragBegin(UGUIDrag g, PointerEventData b) {
        _dragItem.transform.localEulerAngles = Vector3.zero;
        Canvas canvas = _dragItem.GetComponent<Canvas>();
        if (canvas == null) {
            // A Canvas with override sorting at order 3 draws the dragged pen above the other UI.
            // It is removed at drag end or after the return tween.
            canvas = _dragItem.gameObject.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = 3;
        _clickItem.gameObject.SetActive(false);
        Messenger.DispatchEvent<bool>("CookieFrostingPenDrag", true);
    }

    private void draging(UGUIDrag g, PointerEventData b) {
        // At progress 0.9 the difference is 0.1, which is at most 0.15, so the drag ends and the
        // pen returns. At progress 0.8 the difference is 0.2, so dragging continues.
        if (1f - Singleton<GameModel>.Instance.Progress <= 0.15f) {
            Messenger.DispatchEvent<bool>("CookieFrostingPenDrag", false);
            // Disabling UGUIDrag stops further drag callbacks. The return tween's completion
            // enables it again.
            _dragItem.GetComponent<UGUIDrag>().enabled = false;
            dragPositionBack();
        }
    }

    private void dragEnd(UGUIDrag g, PointerEventData b) {
        //改变正确的拖拽ui状态
        _clickItem.GetComponent<Button>().enabled = true;
        // Removing the Canvas added in dragBegin puts the pen back into normal draw order.
        Canvas canvas = _dragItem.GetComponent<Canvas>();
        if (canvas != null) {
            Destroy(canvas);
        }
        Messenger.DispatchEvent<bool>("CookieFrostingPenDrag", false);
    }
}
