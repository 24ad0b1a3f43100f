// Stand-in for the Unity engine's UnityEvent (plain: renders nothing).
namespace UnityEngine.Events
{
    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { _calls.Add(call); }

        public void RemoveListener(UnityAction call) { _calls.RemoveAll(c => c == call); }

        // Iterates a snapshot: listeners may add or remove listeners while it runs.
        public void Invoke()
        {
            foreach (UnityAction call in _calls.ToArray()) call?.Invoke();
        }
    }
}
