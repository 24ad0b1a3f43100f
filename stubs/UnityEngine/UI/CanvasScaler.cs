// Stand-in for the Unity engine's UI CanvasScaler (plain: renders nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
    }
}
