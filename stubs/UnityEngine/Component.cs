// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (plain: renders nothing).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool deferred;   // queued by Player.Build for Awake/OnEnable

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        // Called by AddComponent right after the component is on its GameObject, before Awake (e.g. to require a RectTransform).
        internal virtual void Attached() { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool awoken, enabledCalled, started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }

        public bool isActiveAndEnabled => enabledCalled;
    }

    // Declares no message methods: subclasses declare their own Awake/Start/Update/...
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public static void print(object message) => Debug.Log(message);
    }
}
