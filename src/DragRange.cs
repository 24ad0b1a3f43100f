/*
 * While limitRange is set, keeps a UGUIDrag item inside a local box during dragging. Start hooks
 * the drag callback, which needs a UGUIDrag on the same object. Past x ±194, y 55 or y -157, the
 * item is moved back inside to x ±190, y 50 or y -150, and dragging is toggled off and on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragRange : MonoBehaviour
{

    private UGUIDrag _drag;

    private Vector3 currentPos;

    [SerializeField] private bool limitRange;


    void Start()
    {
        _drag = GetComponent<UGUIDrag>();
        _drag.OnDragAction += draging;
    }

    private void draging(UGUIDrag g, PointerEventData b)
    {
        if (limitRange)
        {
            bool isOuter = false;
            currentPos = _drag.transform.localPosition;

            // Snapping 4 to 7 units inside the limit leaves the item clear of the boundary that
            // triggered the clamp.
            if (currentPos.x < -194)
            {
                isOuter = true;
                currentPos.x = -190f;
            }
            else
            if (currentPos.x > 194)
            {
                isOuter = true;
                currentPos.x = 190;
            }
            if (currentPos.y > 55)
            {
                isOuter = true;
                currentPos.y = 50;
            }
            else
            if (currentPos.y < -157)
            {
                isOuter = true;
                currentPos.y = -150;
            }

            if (isOuter)
            {
                _drag.transform.localPosition = currentPos;
                _drag.canDrag = false;
                _drag.canDrag = true;
                _drag.GetComponent<Image>().raycastTarget = true;
            }

        }
    }

    void Update()
    {

    }
}
