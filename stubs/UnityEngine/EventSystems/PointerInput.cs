// Stand-in for the Unity engine's EventSystem pointer input (plain: hit-tests Graphic rects, renders nothing).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Each frame, sends the host's pointer (Input's mouse state) to the handlers under it.</summary>
    internal static class PointerInput
    {
        /// <summary>
        /// Turns the left mouse button into press, drag, release and click calls. A press stores
        /// the hit object and the nearest drag handler above it. Moving farther than DragThreshold
        /// (5, compared with &gt;) begins a drag on that handler, where Unity's EventSystem
        /// defaults to 10 pixels. Release sends up, then end-drag or click, and clears the state.
        /// Unlike Unity's event system, no other button and no touches are read.
        /// </summary>
        private const float DragThreshold = 5f;
        private static PointerEventData _data;
        private static GameObject _pressHit;
        private static GameObject _dragTarget;

#pragma warning disable CA2255 // the stand-in hooks into Player when the assembly loads
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            Player.PointerStep = Step;
            Player.OnReset += () => { _data = null; _pressHit = null; _dragTarget = null; };
        }

        private static void Step()
        {
            Canvas.DriveRoots();
            Vector3 m = Input.mousePosition;
            Vector2 pos = new Vector2(m.x, m.y);
            Camera cam;
            if (Input.GetMouseButtonDown(0))
            {
                _data = new PointerEventData { position = pos, pressPosition = pos };
                _pressHit = Raycast(pos, out cam);
                _data.pressEventCamera = cam;
                _dragTarget = HandlerObject<IDragHandler>(_pressHit);
                Send<IPointerDownHandler>(_pressHit, h => h.OnPointerDown(_data));
            }
            else if (_data != null && Input.GetMouseButton(0) && pos != _data.position)
            {
                _data.position = pos;
                if (!_data.dragging && _dragTarget != null && Vector2.Distance(pos, _data.pressPosition) > DragThreshold)
                {
                    _data.dragging = true;
                    SendOn<IBeginDragHandler>(_dragTarget, h => h.OnBeginDrag(_data));
                }
                if (_data.dragging) SendOn<IDragHandler>(_dragTarget, h => h.OnDrag(_data));
            }
            if (_data != null && Input.GetMouseButtonUp(0))
            {
                PointerEventData data = _data;
                _data = null;
                data.position = pos;
                GameObject over = Raycast(pos, out cam);
                Send<IPointerUpHandler>(_pressHit, h => h.OnPointerUp(data));
                if (data.dragging) SendOn<IEndDragHandler>(_dragTarget, h => h.OnEndDrag(data));
                else
                {
                    GameObject click = HandlerObject<IPointerClickHandler>(_pressHit);
                    if (click != null && click == HandlerObject<IPointerClickHandler>(over))
                        SendOn<IPointerClickHandler>(click, h => h.OnPointerClick(data));
                }
                _pressHit = _dragTarget = null;
            }
        }

        // The topmost hit: later in depth-first order is on top; an override-sorting Canvas with a higher order is above.
        // Under a Screen Space - Camera canvas the screen point goes through its camera to world space; cam is the hit's
        // canvas camera (null in overlay or when nothing is hit).
        private static GameObject Raycast(Vector2 pos, out Camera cam)
        {
            GameObject best = null;
            int bestOrder = int.MinValue;
            cam = null;
            foreach (GameObject root in Player.Roots)
            {
                GameObject before = best;
                Camera rootCam = Canvas.CameraOf(root.transform);
                Vector2 world = rootCam != null ? (Vector2)rootCam.ScreenToWorldPoint(pos) : pos;
                Visit(root.transform, 0, world, ref best, ref bestOrder);
                if (best != before) cam = rootCam;
            }
            return best;
        }

        private static void Visit(Transform t, int order, Vector2 pos, ref GameObject best, ref int bestOrder)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf) return;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && !group.blocksRaycasts) return;
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && canvas.enabled && canvas.overrideSorting) order = canvas.sortingOrder;
            if (order >= bestOrder && t is RectTransform rt && Hits(go, rt, pos))
            {
                best = go;
                bestOrder = order;
            }
            for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i), order, pos, ref best, ref bestOrder);
        }

        /// <summary>
        /// Tests an axis-aligned box around rt.position, sized by rect and lossyScale, so rotation
        /// is ignored, unlike Unity's GraphicRaycaster.
        /// </summary>
        private static bool Hits(GameObject go, RectTransform rt, Vector2 pos)
        {
            bool target = false;
            foreach (Graphic g in go.GetComponents<Graphic>()) target |= g.isActiveAndEnabled && g.raycastTarget;
            if (!target) return false;
            Vector3 c = rt.position, s = rt.lossyScale;
            float hw = rt.rect.width * System.Math.Abs(s.x) / 2f, hh = rt.rect.height * System.Math.Abs(s.y) / 2f;
            return pos.x >= c.x - hw && pos.x <= c.x + hw && pos.y >= c.y - hh && pos.y <= c.y + hh;
        }

        // The nearest object, from go up its parents, with an enabled component implementing T.
        private static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> list = new List<T>();
            if (go == null) return list;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T h && c != null && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        private static void Send<T>(GameObject go, System.Action<T> call) where T : class
        {
            SendOn(HandlerObject<T>(go), call);
        }

        private static void SendOn<T>(GameObject go, System.Action<T> call) where T : class
        {
            // As Unity's event system does, a handler's exception is logged and the others still run.
            foreach (T h in Handlers<T>(go))
            {
                try { call(h); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }
}
