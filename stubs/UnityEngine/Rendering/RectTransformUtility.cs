// Stand-in for the Unity engine's RectTransformUtility (plain: screen-space overlay, so screen pixels are world units).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rect's local space; true whether or not it lies inside the rect.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
