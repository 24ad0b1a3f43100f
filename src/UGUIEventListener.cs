using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointer events on its object into assignable callbacks. Each assignment replaces the
/// previous handler.
/// </summary>
public class UGUIEventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Pressed and released on this object without dragging.
    /// </summary>
    public CallBack<GameObject> onClick;

    /// <summary>
    /// Released after a press on this object, dragged or not.
    /// </summary>
    public CallBack<GameObject> onUp;

    /// <summary>
    /// A drag started from this object.
    /// </summary>
    public CallBack<GameObject> onDragStart;

    /// <summary>
    /// The pointer moved during a drag started from this object.
    /// </summary>
    public Action<GameObject, PointerEventData> onDrag;

    /// <summary>
    /// A drag started from this object ended.
    /// </summary>
    public Action<GameObject, PointerEventData> onDragEnd;

    /// <summary>
    /// The listener on go, added when there is none.
    /// </summary>
    public static UGUIEventListener Get(GameObject go)
    {
        UGUIEventListener listener = go.GetComponent<UGUIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UGUIEventListener>();
        }
        return listener;
    }

    /// <summary>
    /// Takes the press, so that the release comes back to this object.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (onDragStart != null)
        {
            onDragStart(gameObject);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onDragEnd != null)
        {
            onDragEnd(gameObject, eventData);
        }
    }
}
