// Stand-in for the Unity engine's UI MaskableGraphic (plain: renders nothing).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
