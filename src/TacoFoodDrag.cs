/*
 * Makes a UI element follow the mouse while it is dragged, and selects it once it comes near
 * point. Each frame of a drag, Update turns the mouse position into parent-local coordinates and
 * moves the element there. Within 1.8 world units of point, it sets DragIndex from the element's
 * name, stops following, turns off raycasts, sends "UguiDragTrigger" and suppresses EndDrag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
public class TacoFoodDrag : MonoBehaviour
{
	[SerializeField] Canvas canvas;
	[SerializeField] RectTransform parent;
	[SerializeField] Transform point;
	bool isDraging;
	RectTransform recTransform;
	public bool canDrag = true;
	public UnityEvent StartDrag = new UnityEvent();
	public UnityEvent EndDrag = new UnityEvent();
    bool enableCallEnd=true;
	private void Awake()
	{
		recTransform = GetComponent<RectTransform>();
	}

	void Start()
	{
		// If they are not set in the Inspector, the parent falls back to the direct parent and the
		// canvas to the view root's Canvas.
		if (parent == null)
		{
			parent = transform.parent.GetComponent<RectTransform>();
	
		}
		if (canvas == null)
		{
			canvas = ViewManager.Instance.ViewParent.GetComponent<Canvas>();
		}
		canDrag = true;
		UGUIEventListener.Get(gameObject).onDragStart = onDragStart;
		UGUIEventListener.Get(gameObject).onDragEnd = onDragEnd;
	}

	void onDragStart(GameObject go)
	{
		isDraging = true;
		enableCallEnd=true;
		StartDrag.Invoke();
	}

	void onDragEnd(GameObject go, PointerEventData eventData)
	{
		isDraging = false;
		if (enableCallEnd)//拖拽暂后释放出去，不回调
		{
			EndDrag.Invoke();	
		}
	}

	void Update()
	{
		Vector2 pos;
		if (isDraging && canDrag && Input.GetMouseButton(0) 
			&& RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, Input.mousePosition, canvas.worldCamera, out pos))
		{
			recTransform.anchoredPosition = pos;
			// Distance is measured in world units, so the 1.8 threshold depends on the canvas
			// scale.
			if (Vector3.Distance(recTransform.transform.position,point.position)<=1.8f)
			{
				Debug.Log("选好了");
				enableCallEnd=false;
				// The GameObject name must parse as an integer.
				Singleton<GameModel>.Instance.DragIndex=int.Parse (transform.name);
				canDrag=false;
				GetComponent<Image>().raycastTarget=false;
				Messenger.DispatchEvent<bool>("UguiDragTrigger",true);
			}
		}
	}
}
