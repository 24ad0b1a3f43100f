// Stand-in for the Unity engine's Texture, Texture2D, Sprite and AudioClip: sizes and lengths only, no pixels or samples here.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void Apply() { }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect };
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
