// Stand-in for a host click on a Unity UI Button (part of the engine stand-in's Player; renders nothing).
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        /// <summary>Invokes b.onClick when b is enabled and its object active in the hierarchy; no frame is run.</summary>
        public static bool Click(Button b) { return b != null && b.Press(); }
    }
}
