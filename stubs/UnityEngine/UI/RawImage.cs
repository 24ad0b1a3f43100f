// Stand-in for the Unity engine's UI RawImage (plain: renders nothing).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture _texture;

        public Texture texture { get { return _texture; } set { _texture = value; } }
    }
}
