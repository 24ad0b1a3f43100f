// Stand-in for the Unity engine's UnityEventBase (plain: renders nothing).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal readonly List<UnityAction> _calls = new List<UnityAction>();

        public void RemoveAllListeners() { _calls.Clear(); }
    }
}
