using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a UI object with the pointer. While dragged it follows the pointer and tells the
/// DragTrigger on this object which trigger colliders it overlaps (OnHover / OnHoverOut).
/// </summary>
public class UGUIDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// A drag started.
    /// </summary>
    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;

    /// <summary>
    /// The object moved with the pointer.
    /// </summary>
    public event Action<UGUIDrag, PointerEventData> OnDragAction;

    /// <summary>
    /// The pointer that dragged the object was released.
    /// </summary>
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;

    /// <summary>
    /// When the object is released it tweens back to where the drag started.
    /// </summary>
    public bool releaseAutoBack = true;

    /// <summary>
    /// When set, a drag moves the object under this node (keeping its place on screen), and it
    /// stays there afterwards, so the start position and BackPosition are in this node's space.
    /// </summary>
    public Transform dragingParentNode;

    /// <summary>
    /// Z angle the object turns to while dragged; 0 leaves its rotation alone.
    /// </summary>
    public float dragChangeRotate;

    [SerializeField] private bool _canDrag = true;

    private const float BackDuration = 0.4f;

    private Vector3 _grabOffset;
    private bool _pressed;
    private bool _stopped;
    // The DragTrigger was last told OnHover; kept across drags, so it hears OnHoverOut once the
    // object is found clear of the triggers again.
    private bool _hovering;
    private bool _hasStart;
    private Vector3 _startPosition;
    private Vector3 _startEulerAngles;

    /// <summary>
    /// Whether a new drag may start. Turning it off stops the drag in progress where it is; its
    /// OnEndDragAction comes when the pointer is released, unless OnPointerDown resumes it first.
    /// </summary>
    public bool canDrag
    {
        get { return _canDrag; }
        set
        {
            _canDrag = value;
            if (!value && isDragging)
            {
                isDragging = false;
                _stopped = true;
            }
        }
    }

    /// <summary>
    /// True while the object follows the pointer.
    /// </summary>
    public bool isDragging { get; private set; }

    /// <summary>
    /// Takes the grab point. Called by hand during a stopped drag, it resumes the drag from where
    /// the object now is.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!enabled || !canDrag)
        {
            return;
        }
        _grabOffset = transform.position - pointerWorld(eventData.position, eventData);
        _pressed = true;
        if (_stopped)
        {
            _stopped = false;
            isDragging = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        release(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled || !canDrag)
        {
            return;
        }
        if (!_pressed)
        {
            _grabOffset = transform.position - pointerWorld(eventData.pressPosition, eventData);
        }
        if (dragingParentNode != null && transform.parent != dragingParentNode)
        {
            transform.SetParent(dragingParentNode, true);
        }
        _startPosition = transform.localPosition;
        _startEulerAngles = transform.localEulerAngles;
        _hasStart = true;
        _stopped = false;
        isDragging = true;
        if (dragChangeRotate != 0)
        {
            transform.DOLocalRotate(new Vector3(0, 0, dragChangeRotate), 0.2f);
        }
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }
        transform.position = pointerWorld(eventData.position, eventData) + _grabOffset;
        checkTriggers();
        if (isDragging && OnDragAction != null)
        {
            OnDragAction(this, eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        release(eventData);
    }

    /// <summary>
    /// Tweens the object back to where the last drag started (and to its rotation then, when
    /// dragChangeRotate turned it).
    /// </summary>
    public void BackPosition()
    {
        if (!_hasStart)
        {
            return;
        }
        transform.DOLocalMove(_startPosition, BackDuration);
        if (dragChangeRotate != 0)
        {
            transform.DOLocalRotate(_startEulerAngles, BackDuration);
        }
    }

    void OnDisable()
    {
        // A disabled drag ends quietly: no release event, no spring back.
        isDragging = false;
        _stopped = false;
        _pressed = false;
    }

    private void release(PointerEventData eventData)
    {
        _pressed = false;
        if (!enabled || (!isDragging && !_stopped))
        {
            return;
        }
        isDragging = false;
        _stopped = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
        if (releaseAutoBack && this != null)
        {
            BackPosition();
        }
    }

    // The world point under a screen point on this object's plane, through the camera of the
    // canvas pressed on (null for a screen-space overlay canvas: a screen point is a world point).
    private Vector3 pointerWorld(Vector2 screen, PointerEventData eventData)
    {
        Vector3 world;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, screen, eventData.pressEventCamera, out world);
        return world;
    }

    // Sends OnHover with the trigger colliders under this object on every drag move, and
    // OnHoverOut once when it leaves them.
    private void checkTriggers()
    {
        Vector2 center;
        Vector2 size;
        getBox(out center, out size);
        List<Collider2D> hits = new List<Collider2D>();
        foreach (Collider2D col in Physics2D.OverlapBoxAll(center, size, 0))
        {
            if (col.isTrigger && !isOwn(col.transform))
            {
                hits.Add(col);
            }
        }
        // Only an object with a DragTrigger listens, so nothing is sent to others.
        bool listens = GetComponent<DragTrigger>() != null;
        if (hits.Count > 0)
        {
            _hovering = true;
            if (listens)
            {
                gameObject.SendMessage("OnHover", hits.ToArray());
            }
        }
        else if (_hovering)
        {
            _hovering = false;
            if (listens)
            {
                gameObject.SendMessage("OnHoverOut");
            }
        }
    }

    // The world box of this object's own collider, or of its rect when it has none.
    private void getBox(out Vector2 center, out Vector2 size)
    {
        Collider2D own = GetComponent<Collider2D>();
        if (own != null)
        {
            Bounds bounds = own.bounds;
            center = bounds.center;
            size = bounds.size;
            return;
        }
        center = transform.position;
        size = Vector2.zero;
        RectTransform rect = transform as RectTransform;
        if (rect != null)
        {
            Vector3 scale = transform.lossyScale;
            size = new Vector2(rect.rect.width * Mathf.Abs(scale.x), rect.rect.height * Mathf.Abs(scale.y));
        }
    }

    private bool isOwn(Transform other)
    {
        for (Transform t = other; t != null; t = t.parent)
        {
            if (t == transform)
            {
                return true;
            }
        }
        return false;
    }
}
