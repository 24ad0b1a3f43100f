/*
 * Converts raw touch input into pan, pinch-zoom and twist-rotate callbacks raised through static
 * delegates. Each frame Update sorts the touch count into a TouchAction state, then runs that
 * state's branch and calls OnMove, OnZoom or OnRotate. Pointer down on this Image resets a timer,
 * and pointer up fires OnSingleTouchUp when the press was short. Pointer up also clears lastPos so
 * the next pan starts from a zero delta. Nearly all state is static, so every instance shares it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GlobalTouch : Image, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,  IDragHandler
{
    /// <summary>
    /// Picks the branch Update runs; the classifier never overwrites SingleRotateAndZoom, which
    /// ends only when the touch count stops being one.
    /// </summary>
    static TouchAction CurrentTouchAction;

    public static System.Func<bool> OnRaycastResult;
    public static System.Action<float> OnZoom;
    public static System.Action<float> OnRotate;
    public static System.Action<Vector2> OnMove;
    public static System.Action OnSingleTouchUp;

    static GlobalTouch mInstance;
    public static Vector2 lastCenterPos;
    /// <summary>
    /// Vector3.zero means no previous position, so the next SingleMove delta is zero instead of a
    /// jump from the origin.
    /// </summary>
    static Vector3 lastPos;
    /// <summary>
    /// Seconds; a press released within this time counts as a tap.
    /// </summary>
    public static float touchTimeThreshold = 0.5f;
    /// <summary>
    /// Static, so SetEnable on any instance gates Update for all of them.
    /// </summary>
    static bool isEnable = true;

    /// <summary>
    /// Per-instance seconds since the last pointer down, advanced only on frames that pass the
    /// Update guard.
    /// </summary>
    float duration = 0;

    /// <summary>
    /// Fraction of screen height; with 0.2 on a 1000 px screen, pointers below y 200 skip the whole
    /// Update.
    /// </summary>
    static float m_Bottom = 0f;


    public static void SetCurrentState(TouchAction newAction)
    {
        if (GlobalTouch.CurrentTouchAction != newAction) {
            GlobalTouch.CurrentTouchAction = newAction;
        }
    }

    #region pinch
    public static float turnAngleDelta = 0;
    public static float turnAngle = 0;
    /// <summary>
    /// Turn deltas are multiplied by about 1.571, and a minimum of zero lets any nonzero change
    /// through.
    /// </summary>
    const float pinchTurnRatio = Mathf.PI/2;
    const float minTurnAngle =0;

    public static float pinchDistanceDelta = 0;
    public static float pinchDistance = 0;
    /// <summary>
    /// Distance changes are scaled down, so fingers spreading by 50 px give a zoom value of 0.5.
    /// </summary>
    const float pinchRatio = 0.01f;
    const float minPinchDistance =0 ;

    #endregion

    #region Public Method
    /// <summary>
    /// Lazily finds the first GlobalTouch in the scene and caches it.
    /// </summary>
    public static GlobalTouch Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = GameObject.FindObjectOfType<GlobalTouch>();
            }
            return mInstance;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Reading Instance here fills the cache early.
        GlobalTouch globalTouch = Instance;
    }

    public void SetEnable(bool enable)
    {
        this.enabled = enable;
        isEnable = enable;
        // Enabling also turns on multi-touch; disabling leaves that setting unchanged.
        if(isEnable)
            Input.multiTouchEnabled = true;
    }
    #endregion

    #region MonoBehaviour functions
    void Update()
    {
        if (!isEnable || Input.mousePosition.y / Screen.height < m_Bottom)
            return;


        duration = duration + Time.deltaTime;
        if (CurrentTouchAction != TouchAction.SingleRotateAndZoom)
        {
            
            // On entering SingleMove, lastPos is set to the current position, so the first pan
            // delta is zero.
            if (Input.touchCount == 2)
            {
                SetCurrentState(TouchAction.DoubleRotateAndZoom);
            }
            else if (Input.touchCount == 1 && CurrentTouchAction != TouchAction.SingleMove)
            {
                SetCurrentState(TouchAction.SingleMove);
                lastPos = Input.mousePosition;
            }
            else if (Input.touchCount == 1)
            {
                SetCurrentState(TouchAction.SingleMove);
            }
            else
            {
                SetCurrentState(TouchAction.None);
            }
        }


        switch (CurrentTouchAction)
        {
            case TouchAction.None:
                break;

            case TouchAction.SingleMove:
                {
					// With lastPos at (100,200) and the pointer at (130,190), OnMove receives
					// (30,-10).
					Vector2 delta = (lastPos== Vector3.zero ? Vector3.zero : Input.mousePosition - lastPos) ;
                    if (OnMove != null)
                    {
                        OnMove(delta);
                    }
                    lastPos = Input.mousePosition;
                }
                break;

            case TouchAction.SingleRotateAndZoom:
                {
					// This state holds while exactly one touch remains; any other count drops back
					// to None.
					if (Input.touchCount ==1 )
    	            {
        	        }
            	    else
                	{
                        SetCurrentState( TouchAction.None);
                	}
				}
                break;

            case TouchAction.DoubleRotateAndZoom:
                // Two touches are present here, because this state is only chosen on a frame where
                // touchCount is 2.
                Touch touch1 = Input.touches[0];
                Touch touch2 = Input.touches[1];
                if(touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
                {
                    DoublePositionToRotateAndZoom(touch1.position, touch2.position, touch1.deltaPosition, touch2.deltaPosition);
                }
                break;
        }
    }
    public void OnPointerDown( PointerEventData eventData)
    {
        duration = 0;
    }

    public static void SetArea(float bottom)
    {
        GlobalTouch.m_Bottom = bottom;
    }

    public void OnPointerUp( PointerEventData eventData)
    {
        // Release within touchTimeThreshold of the press counts as a tap.
        if (OnSingleTouchUp != null && duration <= touchTimeThreshold)
        {
            OnSingleTouchUp();
        }
        lastPos = Vector3.zero;
    }

    public void OnPointerClick( PointerEventData eventData)
    {
    }

    public void OnDrag( PointerEventData eventData)
    {
    }
    #endregion

    #region private static functions
    /// <summary>
    /// Counterclockwise angle of pos1 to pos2 from +x, in 0–360: Vector2.Angle is unsigned, and a
    /// negative from.y makes cross.z positive, so (0,-1) gives 360-90 = 270.
    /// </summary>
    static float Angle(Vector2 pos1, Vector2 pos2)
    {
        Vector2 from = pos2 - pos1;
        Vector2 to = new Vector2(1, 0);
        float result = Vector2.Angle(from, to);
        Vector3 cross = Vector3.Cross(from, to);

        if (cross.z > 0)
        { result = 360f - result; }
        return result;
    }

    static void DoublePositionToRotateAndZoom(Vector2 pos1, Vector2 pos2, Vector2 deltaPos1, Vector2 deltaPos2)
    {
        pinchDistance = Vector2.Distance(pos1, pos2);
        // The previous positions are rebuilt by subtracting each touch's deltaPosition; fingers
        // 100 apart now and 90 before give a delta of 10, which becomes a zoom of 0.1.
        var lastPinchDistance = Vector2.Distance(pos1 - deltaPos1, pos2 - deltaPos2);
        pinchDistanceDelta = pinchDistance - lastPinchDistance;
        if (Mathf.Abs(pinchDistanceDelta) > minPinchDistance)
        {
            pinchDistanceDelta = pinchDistanceDelta * pinchRatio;
            OnZoom(pinchDistanceDelta);
        }
        else
        {
            pinchDistance = pinchDistanceDelta = 0;
        }

        turnAngle = Angle(pos1, pos2);
        var lastTurnAngle = Angle(pos1 - deltaPos1, pos2 - deltaPos2);
        // DeltaAngle gives the shortest signed difference, so going from 359 to 1 yields 2, not
        // -358.
        turnAngleDelta = Mathf.DeltaAngle(lastTurnAngle, turnAngle);        
        if (Mathf.Abs(turnAngleDelta) > minTurnAngle)
        {
            // A 2 degree twist is passed to OnRotate as about 3.14.
            turnAngleDelta = turnAngleDelta * pinchTurnRatio;
            OnRotate(turnAngleDelta);
        }
        else
        {
            turnAngle = turnAngleDelta = 0;
        }
    }

    #endregion
}
