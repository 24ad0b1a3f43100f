/*
 * Lets the user drag this UI element with the pointer while keeping it inside the rectangle of
 * _clickArea. Awake caches the bounds and the canvas. Start hooks drag start and end through
 * UGUIEventListener to set and clear isDraging. Each frame while that flag is set and the left
 * button is held, Update maps the mouse into _clickArea's local space, clamps the point and writes
 * it to anchoredPosition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
public class CakeMakeDressDrag : MonoBehaviour {
    Canvas canvas;
    float min_x;
    float max_x;
    float min_y;
    float max_y;
    [SerializeField]
    private RectTransform _clickArea;
	private bool isDraging = false;
	
    private RectTransform recTransform;
    void Awake(){
        recTransform = GetComponent<RectTransform>();
		canvas = ViewManager.Instance.ViewParent.GetComponent<Canvas>();
        // Bounds are the area's own rect, in the same local space as the pointer point below;
        // resizing _clickArea after Awake leaves them stale.
        min_x = _clickArea.rect.xMin;
        max_x = _clickArea.rect.xMax;
        min_y = _clickArea.rect.yMin;
        max_y = _clickArea.rect.yMax;
    }

    void Start()
    {
        UGUIEventListener.Get(gameObject).onDragStart = onDragStart;
        UGUIEventListener.Get(gameObject).onDragEnd = onDragEnd;
    }

	void onDragStart(GameObject go)
	{
        isDraging = true;
		// Moving to the last sibling makes the element draw above the other children of its parent
		// while it is dragged.
		transform.SetAsLastSibling ();
	}

	void onDragEnd(GameObject go,  PointerEventData eventData)
	{
        isDraging = false;
	}
    void Update()
    {
		if (isDraging && Input.GetMouseButton (0)){	
			Vector2 uiPosition;
			// This returns true whenever the screen point hits the plane of _clickArea, even
			// outside its rectangle, so the clamping below is what keeps the element in bounds.
			bool isInside = RectTransformUtility.ScreenPointToLocalPointInRectangle (
                _clickArea, Input.mousePosition, canvas.worldCamera, out uiPosition);
            if (isInside) {
                // Example: with bounds -200 to 200, a pointer at x 250 is set to 200.
                if(uiPosition.x<min_x){
                    uiPosition.x=min_x;
                }else{
                    if(uiPosition.x>max_x){
                        uiPosition.x=max_x;
                    }
                }
                if(uiPosition.y<min_y){
                    uiPosition.y=min_y;
                }else{
                    if(uiPosition.y>max_y){
                        uiPosition.y=max_y;
                    }
                }

                recTransform.anchoredPosition = uiPosition;
            }
        }    
    }
}
