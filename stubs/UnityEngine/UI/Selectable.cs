// Stand-in for the Unity engine's UI Selectable (plain: renders nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }
}
