// Stand-in for the Unity engine's PointerEventData (plain: renders nothing).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public bool dragging;

        /// <summary>The camera of the canvas pressed on (null for a screen-space overlay canvas or no hit).</summary>
        public Camera pressEventCamera { get; internal set; }
    }
}
