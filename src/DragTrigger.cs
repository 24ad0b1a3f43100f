/*
 * Turns hover callbacks into messenger events. The first hover after a reset sends UguiDragTrigger
 * and UguiDragTriggers as true, with the first collider's name. Hover-out sends them as false for
 * the last hovered collider.
 */
using UnityEngine;


using UnityEngine;
using UnityEngine.UI;

public class DragTrigger : MonoBehaviour {

    private Collider2D m_Current;
    public bool send;

    // Use this for initialization
    void Start () {

    }

    void OnHover(Collider2D[] cols)
    {
        if (!send) {
            Messenger.DispatchEvent<bool>("UguiDragTrigger", true);
            Messenger.DispatchEvent<bool,string>("UguiDragTriggers", true, cols[0].gameObject.name);
            send = true;
        }


        m_Current = cols[0];
        print("Hover: " + cols[0].gameObject.name);
    }

    void OnHoverOut()
    {
        
        if (m_Current) {
            Messenger.DispatchEvent<bool>("UguiDragTrigger", false);
            Messenger.DispatchEvent<bool, string>("UguiDragTriggers", false, m_Current.gameObject.name);
            print("HoverOut: " + m_Current.gameObject.name);


            m_Current = null;
        }
        // This is cleared even when nothing was hovered, so the next hover reports again.
        send = false;
    }
}
