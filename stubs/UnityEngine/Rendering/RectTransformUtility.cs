// Stand-in for the Unity engine's RectTransformUtility (plain: the screen point goes through cam, or is a world point when
// cam is null as for a screen-space overlay canvas; rect rotation out of the screen plane is ignored).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The world point under the screen point on the rect's plane; true whether or not it lies inside the rect.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 p = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (cam != null) p = cam.ScreenToWorldPoint(p);
            worldPoint = new Vector3(p.x, p.y, rect.position.z);
            return true;
        }

        /// <summary>The screen point in the rect's local space; true whether or not it lies inside the rect.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            Vector3 p = rect.InverseTransformPoint(world);
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
