// Stand-in for the Unity engine's CameraClearFlags (plain: renders nothing).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
    }
}
