// Stand-in for the Unity engine's Camera (plain: renders nothing).
// Projection rule: an orthographic camera projects as Unity's does (rotation ignored, looking along +z):
//   screen.xy = (world - position).xy * (Screen.height / 2 / orthographicSize) + screen centre, screen.z = world.z - position.z,
// and ScreenToWorldPoint is its inverse. A perspective camera (orthographic false, the default of a new Camera, as in
// Unity) is not modelled: it keeps the overlay convention world units == screen pixels (the identity), so overlay
// canvases, whose objects are in screen space, project to themselves. A Screen Space - Camera canvas names an
// orthographic camera (see Canvas).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        [field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        [field: SerializeField] public Color backgroundColor { get; set; }
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled Camera on an active object, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        // Screen pixels per world unit.
        private float PixelsPerUnit => Screen.height / 2f / orthographicSize;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            if (!orthographic) return position;
            Vector3 d = position - transform.position;
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            if (!orthographic) return position;
            Vector3 c = transform.position;
            return new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit + c.x, (position.y - Screen.height / 2f) / PixelsPerUnit + c.y,
                position.z + c.z);
        }

        public void Render() { }
    }
}
