// Stand-in for the Unity engine's Canvas (plain: renders nothing). A root Canvas with no worldCamera is Screen Space -
// Overlay (world units are screen pixels; its rect is left as set); with a worldCamera it is Screen Space - Camera.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private const float PlaneDistance = 100f;   // Unity's default planeDistance

        [SerializeField] private Camera _worldCamera;

        public Camera worldCamera
        {
            get => _worldCamera;
            set { _worldCamera = value; Drive(); }
        }

        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }

        // A Canvas lives on a RectTransform, as in Unity.
        internal override void Attached() { gameObject.AddComponent<RectTransform>(); }

        // The camera a screen point goes through for objects under t: its root Canvas's worldCamera (null in overlay).
        internal static Camera CameraOf(Transform t)
        {
            Canvas canvas = t != null ? t.root.GetComponent<Canvas>() : null;
            return canvas != null ? canvas.worldCamera : null;
        }

        // Each frame before the pointer step (PointerInput), as Unity lays canvases out before events and rendering.
        internal static void DriveRoots()
        {
            foreach (GameObject root in Player.Roots) root.GetComponent<Canvas>()?.Drive();
        }

        // Screen Space - Camera: Unity drives a root canvas's RectTransform to fill the camera's view at the plane
        // distance: centred on the camera, one world unit per 1/scale screen pixels, the size of the screen.
        private void Drive()
        {
            Camera cam = _worldCamera;
            if (cam == null || transform.parent != null || !(transform is RectTransform rect)) return;
            float scale = cam.orthographic ? 2f * cam.orthographicSize / Screen.height : 1f;   // perspective: world == screen (see Camera)
            rect._localPosition = cam.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, PlaneDistance));
            rect._localScale = new Vector3(scale, scale, scale);
            rect._sizeDelta = new Vector2(Screen.width, Screen.height);
            rect.stretch = false;
        }
    }
}
