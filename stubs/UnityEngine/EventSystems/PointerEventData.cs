// Stand-in for the Unity engine's PointerEventData (plain: renders nothing).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public bool dragging;
    }
}
