// Stand-in for the Unity engine's RenderTexture (plain: renders nothing; holds its size only).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public bool autoGenerateMips { get; set; } = true;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture();
            rt.width = width;
            rt.height = height;
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
