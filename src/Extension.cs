/*
 * Extension helpers that jitter a point inside a random box and turn a RectTransform's corners
 * into a screen-space rectangle.
 */
using UnityEngine;

public static class Extension {
	public static Vector3 RandomRectArea (this Vector3 center, float xmin, float xmax, float ymin, float ymax)
	{
		// The added offset has z of zero, so only the x and y of center move.
		return center + new Vector3 (Random.Range (xmin, xmax), Random.Range (ymin, ymax));
	}

	public static Rect RectTransformToScreenSpace(this RectTransform transform, Camera camera)
	{
		Vector3[] corners = new Vector3[4];
		transform.GetWorldCorners(corners);
		Vector2 min = new Vector2(Screen.width, Screen.height);
		Vector2 max = Vector2.zero;
		for(int i = 0; i < corners.Length; i++)
		{
			Vector3 temp = camera.WorldToScreenPoint(corners[i]);
			if(temp.x < min.x)
				min.x = temp.x;
			if(temp.y < min.y)
				min.y = temp.y;
			if(temp.x > max.x)
				max.x = temp.x;
			if(temp.y > max.y)
				max.y = temp.y;
		}
		// Clamping keeps the rectangle on screen: corners spanning x from -20 to 100 give x 0 and
		// width 100.
		min.x = Mathf.Max(min.x, 0f);
		min.y = Mathf.Max(min.y, 0f);
		max.x = Mathf.Min(max.x, Screen.width);
		max.y = Mathf.Min(max.y, Screen.height);
		return new Rect(min.x, min.y, (max - min).x, (max - min).y);
	}
}
