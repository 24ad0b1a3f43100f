// Stand-in for the Unity engine's RenderTextureFormat (plain: renders nothing).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }
}
