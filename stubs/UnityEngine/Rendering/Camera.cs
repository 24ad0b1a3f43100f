// Stand-in for the Unity engine's Camera (plain: renders nothing; world units are screen pixels).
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

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public void Render() { }
    }
}
